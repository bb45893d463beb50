// Stand-in of DOTween (store asset, not available here): each tween sets its end value at once and runs its OnComplete callback immediately.
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal bool isComplete;
        internal TweenCallback onComplete;

        internal void Complete()
        {
            isComplete = true;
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
            if (t.isComplete)
            {
                t.Complete();
            }
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            target.localScale = endValue;
            return Finished();
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            target.localPosition = endValue;
            return Finished();
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return 0;
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return 0;
        }

        private static Tweener Finished()
        {
            Tweener tweener = new Tweener();
            tweener.Complete();
            return tweener;
        }
    }
}

namespace DG.Tweening.Core.Easing
{
    internal static class EaseManager
    {
    }
}
