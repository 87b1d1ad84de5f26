// Stand-in for the Unity engine (UnityEngine): the frame loop that the example and the tests drive, with the objects' life cycle,
// messages, invokes, coroutines, pending destroys and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DefaultStep = 1f / 30f;

        private static List<GameObject> s_objects = new List<GameObject>();
        private static List<KeyValuePair<Object, float>> s_pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        internal static Action<float> s_updateHooks;
        private static Action s_resetHooks;
        internal static Action s_pendingLevel;

        public static float Time { get; private set; }
        public static float DeltaTime { get; private set; }

        /// <summary>Runs the frame loop for the given simulated seconds.</summary>
        public static void Run(float seconds, float step = DefaultStep)
        {
            int frames = Mathf.CeilToInt(seconds / step - 0.0001f);
            for (int i = 0; i < frames; i++) Step(step);
        }

        /// <summary>One frame: Start, Update, invokes, coroutines, tweens, LateUpdate, destroys, a pending level load.</summary>
        public static void Step(float dt = DefaultStep)
        {
            DeltaTime = dt;
            Time += dt;
            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb && !mb.m_started && mb.isActiveAndEnabled && mb.m_awoken)
                {
                    mb.m_started = true;
                    CallMessage(mb, "Start", null);
                }
            }
            foreach (MonoBehaviour mb in behaviours) if (mb && mb.m_started && mb.isActiveAndEnabled) CallMessage(mb, "Update", null);
            foreach (MonoBehaviour mb in behaviours) if (mb) RunInvokes(mb);
            foreach (MonoBehaviour mb in behaviours) if (mb) RunCoroutines(mb);
            foreach (Animation a in LiveComponents().OfType<Animation>().ToList()) if (a.enabled) a.Tick(dt);
            if (s_updateHooks != null) s_updateHooks(dt);
            foreach (MonoBehaviour mb in LiveBehaviours()) if (mb.m_started && mb.isActiveAndEnabled) CallMessage(mb, "LateUpdate", null);
            RunDestroys();
            if (s_pendingLevel != null)
            {
                Action load = s_pendingLevel;
                s_pendingLevel = null;
                load();
            }
        }

        /// <summary>Forgets every object and resets time: a fresh engine for the next test.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.Where(g => g.transform.parent == null).ToList())
            {
                try
                {
                    DestroyNow(go);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Engine.Reset: " + e.Message);
                }
            }
            if (s_resetHooks != null) s_resetHooks();
            s_objects = new List<GameObject>();
            s_pendingDestroys.Clear();
            s_pendingLevel = null;
            Time = 0f;
            DeltaTime = 0f;
            Application.Reset();
            Input.KeysUp.Clear();
        }

        /// <summary>Registers a part that the loop drives after the coroutines (a tween engine) or that Reset clears (either may be null).</summary>
        public static void AddHooks(Action<float> update, Action reset)
        {
            s_updateHooks += update;
            s_resetHooks += reset;
        }

        internal static void Register(GameObject go) { s_objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return s_objects.Where(go => !go.m_destroyed && !go.transform.root.gameObject.m_isAsset).ToList();
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            return SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.m_components).Where(c => !c.m_destroyed);
        }

        private static List<MonoBehaviour> LiveBehaviours() { return LiveComponents().OfType<MonoBehaviour>().ToList(); }

        internal static void Walk(GameObject go, Action<GameObject> action)
        {
            action(go);
            foreach (Transform child in go.transform) Walk(child.gameObject, action);
        }

        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            // Play is called here without looking at any play on awake setting. In Unity, a system
            // with play on awake switched off stays stopped when its object wakes.
            if (c is ParticleSystem) ((ParticleSystem)c).Play();   // play on awake: a system starts when its object wakes, a prefab's copy too
            if (mb == null || mb.m_destroyed) return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                CallMessage(mb, "Awake", null);
            }
            if (mb.m_enabled && !mb.m_destroyed && mb.gameObject.activeInHierarchy) CallMessage(mb, "OnEnable", null);
        }

        internal static void Activate(GameObject go)
        {
            Walk(go, g =>
            {
                if (!g.activeInHierarchy) return;
                foreach (Component c in g.m_components.ToList()) Awaken(c);
            });
        }

        internal static void Deactivate(GameObject go)
        {
            Walk(go, g =>
            {
                foreach (MonoBehaviour mb in g.m_components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.m_awoken && mb.m_enabled) CallMessage(mb, "OnDisable", null);
                    mb.StopAllCoroutines();
                }
            });
        }

        public static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo m;
            if (s_methods.TryGetValue(key, out m)) return m;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethods(flags).Where(x => x.Name == name && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            }
            s_methods[key] = m;
            return m;
        }

        internal static void CallMessage(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            object ret;
            try
            {
                ret = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                // An exception from a message is rethrown with its own stack trace and leaves the
                // loop, so the later behaviours miss that phase. Unity logs such an exception and
                // goes on calling the other scripts.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            // Any message that returns an enumerator runs here as a coroutine, Update and Awake
            // included. Unity runs Start that way but gives an error for Update or Awake written
            // as a coroutine.
            if (ret is IEnumerator && name != "GetEnumerator") mb.StartCoroutine((IEnumerator)ret);
        }

        public class Invocation
        {
            public readonly string Method;
            public float At;
            public readonly float Repeat;
            public bool Cancelled;

            public Invocation(string method, float at, float repeat) { Method = method; At = at; Repeat = repeat; }
        }

        private static void RunInvokes(MonoBehaviour mb)
        {
            if (!mb.gameObject.activeInHierarchy) return;
            foreach (Invocation inv in mb.m_invokes.ToList())
            {
                if (inv.Cancelled || inv.At > Time + 0.00001f) continue;
                if (inv.Repeat > 0f) inv.At += inv.Repeat;
                else inv.Cancelled = true;
                CallMessage(mb, inv.Method, null);
                if (!mb) return;
            }
            mb.m_invokes.RemoveAll(i => i.Cancelled);
        }

        private static void RunCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.m_coroutines.ToList())
            {
                if (!co.m_done && IsReady(co.m_waitFor)) StepCoroutine(co);
                if (!mb) return;
            }
            mb.m_coroutines.RemoveAll(c => c.m_done);
        }

        private static bool IsReady(object wait)
        {
            if (wait is WaitForSeconds) return ((WaitForSeconds)wait).m_until <= Time + 0.00001f;
            if (wait is WWW) return ((WWW)wait).isDone;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (wait is Coroutine) return ((Coroutine)wait).m_done;
            // Any other yielded value, such as null or a WaitForEndOfFrame, resumes in the
            // coroutine phase of the next Step. In Unity, WaitForEndOfFrame resumes at the end of
            // the same frame.
            return true;
        }

        internal static void StepCoroutine(Coroutine co)
        {
            while (co.m_stack.Count > 0 && !co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                if (!top.MoveNext())
                {
                    co.m_stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    co.m_stack.Push((IEnumerator)y);
                    continue;
                }
                // The deadline is stored on the yielded object itself. If two coroutines yield one
                // shared WaitForSeconds at different times, both wait for the later deadline. In
                // Unity, a cached WaitForSeconds can be yielded by several coroutines, each timing
                // from its own yield.
                if (y is WaitForSeconds) ((WaitForSeconds)y).m_until = Time + ((WaitForSeconds)y).m_seconds;
                co.m_waitFor = y;
                return;
            }
            co.m_done = true;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time + t));
        }

        private static void RunDestroys()
        {
            // Destroys asked for while destroying (e.g. in OnDestroy) are done in the same pass, before the next frame, as in Unity.
            List<KeyValuePair<Object, float>> due;
            while ((due = s_pendingDestroys.Where(p => p.Value <= Time + 0.00001f).ToList()).Count > 0)
            {
                s_pendingDestroys.RemoveAll(p => p.Value <= Time + 0.00001f);
                foreach (KeyValuePair<Object, float> p in due) if (p.Key) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject)
            {
                GameObject go = (GameObject)obj;
                if (go.activeInHierarchy) Deactivate(go);
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.m_components.ToList()) DestroyComponent(c);
                go.transform.parent = null;
                go.m_destroyed = true;
                s_objects.Remove(go);
            }
            else if (obj is Transform)
            {
                DestroyNow(((Transform)obj).gameObject);
            }
            else if (obj is Component)
            {
                Component c = (Component)obj;
                if (c is MonoBehaviour && c.gameObject.activeInHierarchy && ((MonoBehaviour)c).m_enabled && ((MonoBehaviour)c).m_awoken)
                {
                    CallMessage((MonoBehaviour)c, "OnDisable", null);
                }
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.m_awoken && !mb.m_destroyed) CallMessage(mb, "OnDestroy", null);
            c.m_destroyed = true;
        }

        /// <summary>Clears the objects not kept with DontDestroyOnLoad, as a level load does.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.m_keepOnLoad).ToList())
            {
                DestroyNow(go);
            }
        }

        internal static object MemberwiseCopy(object source)
        {
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            return clone.Invoke(source, null);
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CloneTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (object o in map.Values) if (o is Component) Remap(o, map);
            if (copy.activeInHierarchy) Activate(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.m_activeSelf = original.m_activeSelf;
            copy.layer = original.layer;
            copy.tag = original.tag;
            map[original] = copy;
            Transform t = copy.transform;
            t.localPosition = original.transform.localPosition;
            t.localRotation = original.transform.localRotation;
            t.localScale = original.transform.localScale;
            if (parent != null) t.SetParent(parent, false);
            map[original.transform] = t;
            foreach (Component c in original.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                // Every field is copied, private unserialized ones too, and Remap then redirects
                // their references. Unity's Instantiate copies only serialized fields, so there a
                // private field without SerializeField starts with its initial value in the copy.
                Component cc = (Component)MemberwiseCopy(c);
                cc.m_gameObject = copy;
                MonoBehaviour mb = cc as MonoBehaviour;
                if (mb != null)
                {
                    mb.m_awoken = false;
                    mb.m_started = false;
                    mb.m_coroutines = new List<Coroutine>();
                    mb.m_invokes = new List<Invocation>();
                }
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform) CloneTree(child.gameObject, t, map);
            return copy;
        }

        private static void Remap(object target, Dictionary<object, object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = target.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(flags))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(target, null);
                    else if (!f.FieldType.IsValueType && f.FieldType != typeof(string)) f.SetValue(target, MapValue(f.GetValue(target), map));
                }
            }
        }

        // Unity copies a prefab's serialized data: references inside the copied tree point to the copy, lists are new; events
        // and delegates are not serialized, so the copy starts with none.
        private static object MapValue(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value == null) return null;
            if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
            if (value is Array)
            {
                Array a = (Array)((Array)value).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(MapValue(a.GetValue(i), map), i);
                return a;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value) list.Add(MapValue(item, map));
                return list;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && !value.GetType().IsValueType)
            {
                object copy = MemberwiseCopy(value);
                Remap(copy, map);
                return copy;
            }
            return value;
        }
    }
}
