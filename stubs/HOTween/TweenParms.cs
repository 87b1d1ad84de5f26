// Replacement for HOTween (tween engine): TweenParms, the chainable description of a tween (properties, ease, delay, callbacks).
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class TweenParms
    {
        internal class PropData
        {
            public string Name;
            public object EndValue;
            public bool IsRelative;
        }

        internal readonly List<PropData> m_props = new List<PropData>();
        internal EaseType m_ease = EaseType.EaseOutQuad;
        internal float m_delay;
        internal TweenDelegate.TweenCallback m_onComplete;
        internal TweenDelegate.TweenCallbackWParms m_onCompleteWParms;
        internal object[] m_onCompleteParms;
        internal TweenDelegate.TweenCallback m_onStepComplete;

        public TweenParms Prop(string propName, object endValue) { return Prop(propName, endValue, false); }

        public TweenParms Prop(string propName, object endValue, bool isRelative)
        {
            m_props.Add(new PropData { Name = propName, EndValue = endValue, IsRelative = isRelative });
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            m_ease = easeType;
            return this;
        }

        public TweenParms Delay(float delay)
        {
            m_delay = delay;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback function)
        {
            m_onComplete = function;
            m_onCompleteWParms = null;
            return this;
        }

        // HOTween declares (function, params object[] funcParms); with C#'s overload rules that makes OnComplete(delegate { })
        // ambiguous, and MainClass and WJAction write it. Asking for at least one parm keeps every call the game makes working.
        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms function, object funcParm, params object[] moreParms)
        {
            m_onCompleteWParms = function;
            m_onCompleteParms = moreParms.Length == 0 && funcParm is object[] ? (object[])funcParm : Prepend(funcParm, moreParms);
            m_onComplete = null;
            return this;
        }

        private static object[] Prepend(object first, object[] rest)
        {
            object[] all = new object[rest.Length + 1];
            all[0] = first;
            rest.CopyTo(all, 1);
            return all;
        }

        public TweenParms OnStepComplete(TweenDelegate.TweenCallback function)
        {
            m_onStepComplete = function;
            return this;
        }
    }
}
