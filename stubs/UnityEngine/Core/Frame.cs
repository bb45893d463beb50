// Stand-in of the Unity engine: frame clock, keyboard input, yield instructions and scene loading.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => Engine.Clock;

        public static float deltaTime => Engine.DeltaTime;

        public static float smoothDeltaTime => Engine.DeltaTime;

        public static float unscaledDeltaTime => Engine.DeltaTime;

        /// <summary>
        /// In this stub this gives the same clock as Time.time, unlike Unity, where it counts real
        /// time since startup and does not follow timeScale.
        /// </summary>
        public static float realtimeSinceStartup => Engine.Clock;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount => Engine.FrameCount;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        // Whether the pointer is held down, as during a typed drag; the stand-in has no touch screen.
        internal static bool Held;

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        /// <summary>
        /// In this stub only button 0 can read as held and any other button is always false, unlike
        /// Unity, which reports the right and middle mouse buttons as well.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Held;

        /// <summary>
        /// This stub always returns zero, unlike Unity, where this is the number of touches
        /// currently on the screen.
        /// </summary>
        public static int touchCount => 0;
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly System.Func<bool> predicate;

        public WaitUntil(System.Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly System.Func<bool> predicate;

        public WaitWhile(System.Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal int framesLeft = 1;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public int buildIndex { get; internal set; }

        public bool isLoaded => name != null;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene, buildIndex = Engine.SceneIndex(Engine.ActiveScene) };

        public static void LoadScene(string sceneName) => Engine.PendingScene = sceneName;

        public static void LoadScene(int sceneBuildIndex) => Engine.PendingScene = Engine.SceneName(sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation { sceneName = sceneName };
            Engine.Loading.Add(operation);
            return operation;
        }
    }
}
