using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Work on a worker thread whose outcome comes back to the main thread, from coroutines on a
    /// hidden runner object that survives scene loads.
    /// </summary>
    public static class ThreadingUtilities
    {
        private static readonly object _lock = new object();
        private static readonly ConcurrentQueue<IEnumerator> _pending = new ConcurrentQueue<IEnumerator>();
        private static MainThreadRunner _runner;
        private static int _mainThreadId;

        /// <summary>
        /// Runs work on a worker thread. When it ends, onDone, or onError with what it threw, runs
        /// on the main thread on a later frame.
        /// </summary>
        public static void Run(Action work, Action onDone, Action<Exception> onError)
        {
            Task task = Task.Run(work);
            StartOnMainThread(Finish(task, onDone, onError, Time.frameCount));
        }

        /// <summary>
        /// Starts the coroutine on the runner; from another thread it starts at the runner's next
        /// Update. The first caller after the runner is gone (at start, or after the engine was
        /// reset) makes a new runner, and its thread is taken as the main thread.
        /// </summary>
        internal static void StartOnMainThread(IEnumerator routine)
        {
            lock (_lock)
            {
                if (_runner == null)
                {
                    var runnerObject = new GameObject(nameof(MainThreadRunner));
                    GameObject.DontDestroyOnLoad(runnerObject);
                    _runner = runnerObject.AddComponent<MainThreadRunner>();
                    _mainThreadId = Thread.CurrentThread.ManagedThreadId;
                    // Work queued for a runner that is gone belongs to the run that ended.
                    while (_pending.TryDequeue(out _))
                    {
                    }
                }
            }
            if (Thread.CurrentThread.ManagedThreadId == _mainThreadId)
            {
                _runner.StartCoroutine(routine);
            }
            else
            {
                _pending.Enqueue(routine);
            }
        }

        /// <summary>
        /// Waits in a WaitUntil (the player waits for such outside work before the next typed
        /// command) until the work is done, the coroutines it queued have started and the call's
        /// frame has passed.
        /// </summary>
        private static IEnumerator Finish(Task task, Action onDone, Action<Exception> onError, int callFrame)
        {
            yield return new WaitUntil(() => task.IsCompleted && _pending.IsEmpty && Time.frameCount > callFrame);
            if (task.IsFaulted)
            {
                onError?.Invoke(task.Exception.InnerException);
            }
            else
            {
                onDone?.Invoke();
            }
        }

        private class MainThreadRunner : MonoBehaviour
        {
            private void Update()
            {
                while (_pending.TryDequeue(out IEnumerator routine))
                {
                    StartCoroutine(routine);
                }
            }
        }
    }
}
