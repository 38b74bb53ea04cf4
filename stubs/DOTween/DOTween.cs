// Stand-in for DOTween (DG.Tweening) and DOTween Pro's DOTweenAnimation: decoration only; a tween is complete at once (absolute tweens apply their end value).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutBack }

    public abstract class Tween
    {
        internal object target;
        internal int loops = 1;
        public bool active { get; internal set; } = true;
        public bool playedOnce { get; internal set; } = true;
        public float position { get; internal set; }
    }

    public abstract class Tweener : Tween { }
    sealed class TweenerCore : Tweener { }

    public static class DOTween
    {
        static readonly List<Tween> live = new List<Tween>();

        internal static Tweener Make(object target, float duration)
        {
            live.RemoveAll(t => !t.active || (t.target is Object o && o == null));
            var t = new TweenerCore { target = target, position = duration };
            live.Add(t);
            return t;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in live) if (t.active && ReferenceEquals(t.target, targetOrId)) { t.active = false; n++; }
            live.RemoveAll(t => !t.active);
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (t != null) t.loops = loops; return t; }
        /// <summary>
        /// The ease is ignored here; DOTween applies it to the tween's interpolation.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.active = false; }
        /// <summary>
        /// Any non-null tween counts as complete in this stub; in DOTween it is true only once the
        /// tween has actually finished.
        /// </summary>
        public static bool IsComplete(this Tween t) => t != null;
        /// <summary>
        /// Reports the set loop count (1 for infinite loops) rather than, as in DOTween, the loops
        /// actually completed so far.
        /// </summary>
        public static int CompletedLoops(this Tween t) => t == null ? 0 : t.loops < 0 ? 1 : t.loops;
    }

    // Relative tweens and punches (yoyo/looping decoration) leave the target at its start value.
    public static class ShortcutExtensions
    {
        public static Tweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration) => DOTween.Make(target, duration);
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false) => DOTween.Make(target, duration);
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) => DOTween.Make(target, duration);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            target.localEulerAngles = endValue;
            return DOTween.Make(target, duration);
        }
        public static int DOKill(this Component target, bool complete = false) => target == null ? 0 : DOTween.Kill(target, complete);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            var c = target.color; c.a = endValue; target.color = c;
            return DOTween.Make(target, duration);
        }
    }

    public class DOTweenAnimation : DG.Tweening.Core.ABSAnimationComponent
    {
        /// <summary>
        /// Empty here; in DOTween Pro it plays the component's tweens.
        /// </summary>
        public override void DOPlay() { }
    }
}

namespace DG.Tweening.Core
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public abstract void DOPlay();
    }
}
