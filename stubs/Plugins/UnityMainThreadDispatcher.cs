// Stand-in of UnityMainThreadDispatcher (store asset, not available here): queues actions from any thread and runs them on the next Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static readonly object _lock = new object();
    private static readonly Queue<Action> _executionQueue = new Queue<Action>();
    private static UnityMainThreadDispatcher _instance;

    public static UnityMainThreadDispatcher Instance()
    {
        lock (_lock)
        {
            if (_instance == null)
            {
                // Creates the dispatcher object when none exists, whereas the store asset's
                // Instance throws unless a dispatcher was already placed in the scene.
                _instance = new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
            }
            return _instance;
        }
    }

    public void Enqueue(Action action)
    {
        lock (_lock)
        {
            _executionQueue.Enqueue(action);
        }
    }

    private void Awake()
    {
        lock (_lock)
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        Action[] actions;
        lock (_lock)
        {
            actions = _executionQueue.ToArray();
            _executionQueue.Clear();
        }
        foreach (Action action in actions)
        {
            action();
        }
    }

    private void OnDestroy()
    {
        lock (_lock)
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
