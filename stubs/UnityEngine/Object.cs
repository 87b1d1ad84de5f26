// Stand-in for the Unity engine (UnityEngine): objects, GameObject and components, plain, so the game's scripts run without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Plain imitation of Unity's Object, GameObject, Component, Behaviour, MonoBehaviour and
    /// Coroutine classes, so the game's scripts can run without the engine. GameObject holds its
    /// components in a list with its Transform first. Destruction, activation, messages and
    /// coroutines are passed on to the Engine class.
    /// </summary>
    public class Object
    {
        private string m_name = string.Empty;
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && !this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// The type appears by its short name here (for example "Player (GameObject)"), while Unity
        /// uses the full name with the namespace ("Player (UnityEngine.GameObject)").
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) Engine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (obj) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go) go.transform.root.gameObject.m_keepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject) return Engine.Clone((GameObject)original);
            if (original is Component)
            {
                Component c = (Component)original;
                GameObject copy = Engine.Clone(c.gameObject);
                return copy.GetComponents<Component>()[Array.IndexOf(c.gameObject.GetComponents<Component>(), c)];
            }
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            Object o = (Object)Engine.MemberwiseCopy(original);
            o.name = original.name + "(Clone)";
            return o;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.LiveComponents().OfType<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_keepOnLoad;
        internal bool m_isAsset;
        private Transform m_transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// A new object's tag is null in this stub, unlike Unity, where it starts as "Untagged".
        /// </summary>
        public string tag { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return m_activeSelf && !m_destroyed && (m_transform.parent == null ? !m_isAsset : m_transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (!wasActive && activeInHierarchy) Engine.Activate(this);
            else if (wasActive && !activeInHierarchy) Engine.Deactivate(this);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (t != null && GetComponent(t) == null) AddComponent(t);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray(); }

        /// <summary>
        /// This stub also searches inactive children and returns components on inactive objects,
        /// unlike Unity, which returns a component only from an active GameObject.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            T t = GetComponent<T>();
            if (t) return t;
            foreach (Transform child in m_transform)
            {
                t = child.gameObject.GetComponentInChildren<T>();
                if (t) return t;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            List<T> list = new List<T>();
            Engine.Walk(this, go => { if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents<T>()); });
            return list.ToArray();
        }

        // As Unity: an inactive object gets no message (a hidden button can't be clicked).
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                Engine.CallMessage(mb, methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name != path[0] || !go.activeInHierarchy) continue;
                if (name.StartsWith("/") && go.transform.parent != null) continue;
                Transform t = go.transform;
                for (int i = 1; i < path.Length && t != null; i++)
                {
                    t = t.FindChild(path[i]);
                    if (t != null && !t.gameObject.activeInHierarchy) t = null;
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null) { m_gameObject.SendMessage(methodName, value); }

        public Renderer renderer { get { return m_gameObject.renderer; } }
        public Collider collider { get { return m_gameObject.collider; } }
        public Animation animation { get { return m_gameObject.animation; } }
        public ParticleSystem particleSystem { get { return m_gameObject.particleSystem; } }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour && gameObject.activeInHierarchy && ((MonoBehaviour)this).m_awoken)
                {
                    Engine.CallMessage((MonoBehaviour)this, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && gameObject.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal object m_waitFor;
        internal bool m_done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal List<Coroutine> m_coroutines = new List<Coroutine>();
        internal List<Engine.Invocation> m_invokes = new List<Engine.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_owner = this };
            co.m_stack.Push(routine);
            m_coroutines.Add(co);
            Engine.StepCoroutine(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null) throw new MissingMethodException(GetType().Name, methodName);
            IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            Coroutine co = StartCoroutine(routine);
            co.m_methodName = methodName;
            return co;
        }

        public void StopAllCoroutines() { foreach (Coroutine co in m_coroutines) co.m_done = true; }

        public void Invoke(string methodName, float time) { m_invokes.Add(new Engine.Invocation(methodName, Time.time + time, -1f)); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_invokes.Add(new Engine.Invocation(methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke() { foreach (Engine.Invocation i in m_invokes) i.Cancelled = true; }

        public void CancelInvoke(string methodName)
        {
            foreach (Engine.Invocation i in m_invokes.Where(i => i.Method == methodName)) i.Cancelled = true;
        }
    }
}
