// Stand-in for DOTween (DG.Tweening): Transform.DOScale with SetEase and OnComplete. Tweens advance
// with the frame loop (Time.deltaTime), end on their end values and then call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InBack, OutBack, InOutBack }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        /// <summary>
        /// An ease that is never set stays Linear, the enum's first value, whereas DOTween's
        /// default ease is OutQuad.
        /// </summary>
        internal Ease ease;
        internal TweenCallback onComplete;
        internal Action startup;
        internal Action<float> apply;
        bool _started;

        // One frame; true once the tween is over.
        internal bool Step(float dt)
        {
            if (target is UnityEngine.Object o && o == null) return true;
            if (!_started) { _started = true; startup(); }
            elapsed += dt;
            float p = duration > 0f ? elapsed / duration : 1f;
            apply(p >= 1f ? 1f : Eval(ease, p));
            if (p < 1f) return false;
            if (onComplete != null) onComplete();
            return true;
        }

        static float Eval(Ease e, float t)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (e)
            {
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    t *= 2f;
                    if (t < 1f) return 0.5f * t * t * ((s2 + 1f) * t - s2);
                    t -= 2f; return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
                default: return t;
            }
        }
    }

    public class Tweener : Tween { }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            var t = new Tweener { target = target, duration = duration };
            Vector3 from = Vector3.zero, to = new Vector3(endValue, endValue, endValue);
            t.startup = () => from = target.localScale;
            t.apply = k => target.localScale = from + (to - from) * k;
            DOTweenRunner.Add(t);
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    // Hidden object kept across scenes; the engine's Update moves every live tween.
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        static DOTweenRunner _instance;
        static readonly List<Tween> Tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (_instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<DOTweenRunner>();
            }
            Tweens.Add(t);
        }

        void Update()
        {
            foreach (var t in Tweens.ToArray())
                if (t.Step(Time.deltaTime)) Tweens.Remove(t);
        }
    }
}
