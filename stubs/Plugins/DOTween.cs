// Stand-in of DOTween (store asset, not available here): each tween moves its target linearly over its duration in game
// time, then runs its OnComplete callback; DOKill stops a target's tweens, DOComplete finishes them at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal Component target;
        internal float duration;
        internal float elapsed;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        internal void Complete()
        {
            TweenRunner.Running.Remove(this);
            apply(1f);
            TweenCallback callback = onComplete;
            onComplete = null;
            callback?.Invoke();
        }
    }

    public class Tweener : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return Start(target, duration, s => target.localScale = Vector3.Lerp(start, endValue, s));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localPosition;
            return Start(target, duration, s => target.localPosition = Vector3.Lerp(start, endValue, s));
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            Tween[] tweens = TweenRunner.Running.Where(t => t.target == target).ToArray();
            foreach (Tween tween in tweens)
            {
                if (complete)
                {
                    tween.Complete();
                }
                else
                {
                    TweenRunner.Running.Remove(tween);
                }
            }
            return tweens.Length;
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOKill(target, true);
        }

        /// <summary>
        /// Each tween here moves its target linearly from start to end, while DOTween eases tweens
        /// with OutQuad by default unless SetEase picks another ease.
        /// </summary>
        private static Tweener Start(Component target, float duration, Action<float> apply)
        {
            var tweener = new Tweener { target = target, duration = duration, apply = apply };
            TweenRunner.Running.Add(tweener);
            TweenRunner.EnsureRunning();
            return tweener;
        }
    }

    // Steps the running tweens once a frame.
    internal class TweenRunner : MonoBehaviour
    {
        internal static readonly List<Tween> Running = new List<Tween>();
        private static TweenRunner _instance;

        internal static void EnsureRunning()
        {
            if (_instance == null)
            {
                var go = new GameObject("DOTween");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TweenRunner>();
            }
        }

        private void Update()
        {
            foreach (Tween tween in Running.ToArray())
            {
                if (tween.target == null)
                {
                    Running.Remove(tween);
                    continue;
                }
                tween.elapsed += Time.deltaTime;
                if (tween.elapsed >= tween.duration)
                {
                    tween.Complete();
                }
                else
                {
                    tween.apply(tween.elapsed / tween.duration);
                }
            }
        }
    }
}

namespace DG.Tweening.Core.Easing
{
    /// <summary>
    /// This class is empty here, while DOTween's EaseManager holds the methods that evaluate ease
    /// curves.
    /// </summary>
    internal static class EaseManager
    {
    }
}
