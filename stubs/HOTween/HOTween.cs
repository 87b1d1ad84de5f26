// Replacement for HOTween (tween engine): real tweening of the members the game calls, driven by the engine's frame loop.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        private static readonly List<ABSTweenComponent> s_tweens = new List<ABSTweenComponent>();

        static HOTween()
        {
            Engine.AddHooks(Update, Clear);
        }

        /// <summary>Tweens the properties or fields named in the parms from their current values; starts at once.</summary>
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            Tweener tweener = new Tweener(target, duration, parms);
            Add(tweener);
            return tweener;
        }

        public static Tweener To(object target, float duration, string propName, object endValue)
        {
            return To(target, duration, new TweenParms().Prop(propName, endValue));
        }

        public static Tweener To(object target, float duration, string propName, object endValue, bool isRelative, EaseType easeType, float delay)
        {
            return To(target, duration, new TweenParms().Prop(propName, endValue, isRelative).Ease(easeType).Delay(delay));
        }

        /// <summary>Drops the tweens (and the sequences holding tweens) of the target without completing them.</summary>
        public static int Kill(object target)
        {
            int count = 0;
            foreach (ABSTweenComponent tween in Live())
            {
                if (tween.m_external || !tween.IsTweenObject(target)) continue;
                tween.m_killed = true;
                count++;
            }
            s_tweens.RemoveAll(t => t.m_killed);
            return count;
        }

        /// <summary>Jumps the target's tweens to their end and fires their callbacks; endless loops are left running.</summary>
        public static int Complete(object target)
        {
            int count = 0;
            foreach (ABSTweenComponent tween in Live())
            {
                if (tween.m_killed || tween.m_external || !tween.IsTweenObject(target) || tween.IsInfinite) continue;
                tween.m_killed = true;
                tween.Complete();
                count++;
            }
            s_tweens.RemoveAll(t => t.m_killed);
            return count;
        }

        internal static void Add(ABSTweenComponent tween)
        {
            s_tweens.Add(tween);
        }

        internal static void Remove(ABSTweenComponent tween) { s_tweens.Remove(tween); }

        private static void Update(float dt)
        {
            foreach (ABSTweenComponent tween in Live())
            {
                if (tween.m_killed) continue;
                if (tween.HasDestroyedTarget() || tween.Update(dt)) tween.m_killed = true;
            }
            s_tweens.RemoveAll(t => t.m_killed);
        }

        // A snapshot, so that callbacks may start or kill tweens while the list is walked.
        private static ABSTweenComponent[] Live()
        {
            return s_tweens.ToArray();
        }

        // Engine.Reset starts a new world: the tweens of the previous one go with it.
        private static void Clear()
        {
            foreach (ABSTweenComponent tween in s_tweens) tween.m_killed = true;
            s_tweens.Clear();
        }
    }

    public enum EaseType
    {
        Linear,
        EaseOutQuad,
        EaseOutCubic,
        EaseOutBack,
        EaseInOutBack
    }

    public class TweenEvent
    {
        internal TweenEvent(ABSTweenComponent tween, object[] parms)
        {
            this.tween = tween;
            this.parms = parms;
        }

        public ABSTweenComponent tween { get; private set; }
        public object[] parms { get; private set; }
    }

    internal static class Easing
    {
        private const float Back = 1.70158f;

        /// <summary>Robert Penner's curves, as HOTween uses them: t in 0..1 gives the eased fraction.</summary>
        public static float Evaluate(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.Linear:
                    return t;
                case EaseType.EaseOutQuad:
                    return -t * (t - 2f);
                case EaseType.EaseOutCubic:
                    t -= 1f;
                    return t * t * t + 1f;
                case EaseType.EaseOutBack:
                    t -= 1f;
                    return t * t * ((Back + 1f) * t + Back) + 1f;
                case EaseType.EaseInOutBack:
                    const float s = Back * 1.525f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                default:
                    throw new ArgumentOutOfRangeException("ease");
            }
        }
    }
}
