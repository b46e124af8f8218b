// Stands in for DOTween (DG.Tweening): a tween sets its end value once its delay plus duration have passed in the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutSine,
        OutCirc,
        OutBounce
    }

    public enum RotateMode
    {
        Fast
    }

    public enum PathType
    {
        Linear
    }

    public enum PathMode
    {
        Full3D
    }

    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Nothing moves in between: when its delay has passed it fires OnStart, and when delay plus duration have passed
    /// (time scaled by timeScale) it applies the end value and fires OnComplete. Killed tweens fire nothing.
    /// </summary>
    public class Tweener
    {
        public float timeScale = 1f;

        internal UnityEngine.Object target;
        private bool hasTarget;
        private readonly float duration;
        private readonly Action apply;
        private float delay;
        private float elapsed;
        private bool started;
        private TweenCallback onStart;
        private TweenCallback onComplete;

        internal bool active = true;

        internal Tweener(UnityEngine.Object target, float duration, Action apply)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            this.duration = duration;
            this.apply = apply;
            DOTween.Add(this);
        }

        /// <summary>
        /// The ease is ignored here, since the end value is set in one step; in DOTween the ease
        /// shapes the value along the way.
        /// </summary>
        public Tweener SetEase(Ease ease)
        {
            return this;
        }

        public Tweener SetTarget(UnityEngine.Object target)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener OnStart(TweenCallback action)
        {
            onStart = action;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public void Kill()
        {
            active = false;
        }

        /// <summary>Advances the tween; false once it has finished, was killed or lost its target.</summary>
        internal bool Step(float deltaTime)
        {
            if (!active || (hasTarget && target == null)) return false;
            elapsed += deltaTime * timeScale;
            if (!started && elapsed >= delay)
            {
                started = true;
                if (onStart != null) onStart();
                if (!active || (hasTarget && target == null)) return false;
            }
            if (elapsed < delay + duration) return true;
            active = false;
            apply();
            if (onComplete != null) onComplete();
            return false;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();
        private static TweenRunner runner;

        /// <summary>
        /// The getter is never called here; DOTween reads the start value through it, while this
        /// stub only hands the end value to the setter once.
        /// </summary>
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new Tweener(null, duration, () => setter(endValue));
        }

        internal static void Add(Tweener tween)
        {
            tweens.Add(tween);
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                runner = go.AddComponent<TweenRunner>();
            }
        }

        internal static void KillTarget(UnityEngine.Object target)
        {
            foreach (Tweener tween in tweens)
            {
                if (ReferenceEquals(tween.target, target)) tween.Kill();
            }
        }

        /// <summary>Steps the tweens alive at the start of the call; ones created meanwhile start next frame.</summary>
        internal static void Update(float deltaTime)
        {
            Tweener[] current = tweens.ToArray();
            foreach (Tweener tween in current)
            {
                bool alive;
                try
                {
                    alive = tween.Step(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    alive = false;
                }
                if (!alive) tweens.Remove(tween);
            }
        }
    }

    /// <summary>Hidden driver created on demand; its Update advances every live tween.</summary>
    internal class TweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () => target.position = endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () => target.localScale = endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, endValue, p.z);
            });
        }

        /// <summary>
        /// The mode is ignored and the end angles are set as given, where DOTween uses it to pick
        /// the rotation route.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return new Tweener(target, duration, () => target.localEulerAngles = endValue);
        }

        /// <summary>
        /// Only the last path point is applied, and an empty path moves nothing; DOTween moves
        /// along every point, shaped by path type, mode and resolution.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            Vector3[] points = (Vector3[])path.Clone();
            return new Tweener(target, duration, () =>
            {
                if (points.Length > 0) target.position = points[points.Length - 1];
            });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener(target, duration, () => target.anchoredPosition = endValue);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener(target, duration, () => target.sizeDelta = endValue);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () => target.color = endValue);
        }

        /// <summary>Kills, without callbacks, the tweens whose target is this component.</summary>
        public static void DOKill(this Component target)
        {
            DOTween.KillTarget(target);
        }
    }
}
