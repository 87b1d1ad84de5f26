// Replacement for HOTween (tween engine): the tween components, Tweener (one target's members) and Sequence (tweeners in a row, looped).
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent callbackData);
    }

    public abstract class ABSTweenComponent
    {
        internal bool m_killed;
        internal bool m_playing = true;
        internal bool m_external;   // started by another library's replacement (iTween): HOTween.Kill/Complete(target) leave it

        public void Play() { m_playing = true; }
        public void PlayForward() { m_playing = true; }

        public void Kill()
        {
            m_killed = true;
            HOTween.Remove(this);
        }

        internal virtual bool IsInfinite { get { return false; } }
        internal abstract bool IsTweenObject(object target);
        internal abstract bool HasDestroyedTarget();

        /// <summary>Advances by dt; true once the component has finished.</summary>
        internal abstract bool Update(float dt);

        /// <summary>Jumps to the end, firing the callbacks not yet fired.</summary>
        internal abstract void Complete();
    }
}

namespace Holoville.HOTween
{
    public class Tweener : ABSTweenComponent
    {
        private readonly object m_target;
        private readonly float m_duration;
        private readonly float m_delay;
        private readonly EaseType m_ease;
        private readonly List<ABSTweenPlugin> m_plugins = new List<ABSTweenPlugin>();
        private readonly TweenDelegate.TweenCallback m_onComplete;
        private readonly TweenDelegate.TweenCallbackWParms m_onCompleteWParms;
        private readonly object[] m_onCompleteParms;
        private readonly TweenDelegate.TweenCallback m_onStepComplete;
        private float m_elapsed;
        private bool m_started;
        internal bool m_complete;

        // The parms are copied, as HOTween does: the caller may change and reuse them afterwards.
        internal Tweener(object target, float duration, TweenParms parms)
        {
            m_target = target;
            m_duration = Math.Max(0f, duration);
            m_delay = Math.Max(0f, parms.m_delay);
            m_ease = parms.m_ease;
            m_onComplete = parms.m_onComplete;
            m_onCompleteWParms = parms.m_onCompleteWParms;
            m_onCompleteParms = parms.m_onCompleteParms;
            m_onStepComplete = parms.m_onStepComplete;
            foreach (TweenParms.PropData prop in parms.m_props)
            {
                ABSTweenPlugin plugin = ABSTweenPlugin.Create(target, prop.Name, prop.EndValue, prop.IsRelative);
                if (plugin != null) m_plugins.Add(plugin);
            }
        }

        public object target { get { return m_target; } }

        internal float FullDuration { get { return m_delay + m_duration; } }

        internal override bool IsTweenObject(object target) { return ReferenceEquals(m_target, target); }

        internal override bool HasDestroyedTarget()
        {
            UnityEngine.Object o = m_target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && !o;
        }

        internal override bool Update(float dt)
        {
            if (m_playing) GoTo(m_elapsed + dt);
            return m_complete;
        }

        internal override void Complete() { GoTo(FullDuration); }

        /// <summary>Sets the members for the given time since the tween began (delay included); the start values are read
        /// when the delay is over.</summary>
        internal void GoTo(float time)
        {
            if (m_complete) return;
            m_elapsed = time;
            float t = time - m_delay;
            if (t < 0f) return;
            if (!m_started)
            {
                m_started = true;
                foreach (ABSTweenPlugin plugin in m_plugins) plugin.Startup();
            }
            bool end = t >= m_duration;
            float eased = end ? 1f : Easing.Evaluate(m_ease, t / m_duration);
            foreach (ABSTweenPlugin plugin in m_plugins) plugin.Apply(eased);
            if (!end) return;
            m_complete = true;
            if (m_onStepComplete != null) m_onStepComplete();
            if (m_onComplete != null) m_onComplete();
            if (m_onCompleteWParms != null) m_onCompleteWParms(new TweenEvent(this, m_onCompleteParms));
        }

        /// <summary>Back to the beginning for a sequence's next loop; the start values read the first time are kept.</summary>
        internal void Rewind()
        {
            m_elapsed = 0f;
            m_complete = false;
        }
    }

    public class Sequence : ABSTweenComponent
    {
        private readonly List<Tweener> m_items = new List<Tweener>();
        private float m_loopTime;
        private int m_completedLoops;

        /// <summary>A sequence is created paused: Play or PlayForward starts it.</summary>
        public Sequence()
        {
            loops = 1;
            m_playing = false;
            HOTween.Add(this);
        }

        /// <summary>How many times the sequence plays; -1 forever.</summary>
        public int loops { get; set; }

        /// <summary>Adds the tweener after the last one; the sequence drives it from now on. Returns the sequence's length.</summary>
        public float Append(Tweener tween)
        {
            HOTween.Remove(tween);
            m_items.Add(tween);
            float length = 0f;
            foreach (Tweener item in m_items) length += item.FullDuration;
            return length;
        }

        internal override bool IsInfinite { get { return loops < 0; } }

        internal override bool IsTweenObject(object target) { return m_items.Exists(t => t.IsTweenObject(target)); }

        internal override bool HasDestroyedTarget() { return m_items.Exists(t => t.HasDestroyedTarget()); }

        internal override bool Update(float dt)
        {
            if (!m_playing) return false;
            m_loopTime += dt;
            while (true)
            {
                float offset = 0f;
                foreach (Tweener item in m_items)
                {
                    if (!item.m_complete && m_loopTime >= offset) item.GoTo(Math.Min(m_loopTime - offset, item.FullDuration));
                    if (m_killed) return true;
                    offset += item.FullDuration;
                }
                if (m_loopTime < offset) return false;
                m_completedLoops++;
                if (loops >= 0 && m_completedLoops >= Math.Max(1, loops)) return true;
                if (offset <= 0f) return true;
                m_loopTime -= offset;
                foreach (Tweener item in m_items) item.Rewind();
            }
        }

        internal override void Complete()
        {
            foreach (Tweener item in m_items) item.Complete();
        }
    }
}
