// Stand-in for the Unity engine (UnityEngine): the components the game touches, plain: renderers, colliders and raycasts,
// cameras with an orthographic mapping, audio, legacy animation with clip time, particles, textures.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }


    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public int renderQueue = 3000;
        public Texture mainTexture;

        public void SetColor(string name, Color value) { m_colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : Color.white; }
    }

    public class Renderer : Component
    {
        private Material m_material;

        public bool enabled = true;
        /// <summary>
        /// A blank material is made on first read, unlike Unity, which returns a copy of the shared
        /// material.
        /// </summary>
        public Material material { get { return m_material ?? (m_material = new Material()); } set { m_material = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>
        /// These are zero-size bounds at the position, which a MeshCollider keeps here, unlike
        /// Unity, where a mesh collider's bounds enclose its mesh.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, Abs(transform.lossyScale))); }
        }

        private static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class MeshCollider : Collider { }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity); }

        public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
        {
            RaycastHit[] all = RaycastAll(ray, distance);
            hit = all.Length > 0 ? all[0] : new RaycastHit();
            return all.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity); }

        public static RaycastHit[] RaycastAll(Ray ray, float distance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                float d;
                // Each enabled collider is hit through its axis-aligned bounds, unlike Unity,
                // which tests the real shape and takes a layer mask.
                if (c.enabled && c.bounds.IntersectRay(ray, out d) && d <= distance)
                {
                    hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
                }
            }
            // Hits are sorted nearest first, unlike Unity's RaycastAll, whose order is not
            // guaranteed.
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 1f;

        public static Camera main
        {
            get
            {
                Camera[] all = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                // Falls back to any enabled camera when none is tagged MainCamera, unlike Unity,
                // which then returns null.
                return all.FirstOrDefault(c => c.tag == "MainCamera") ?? all.FirstOrDefault();
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // Plain orthographic mapping: the camera's view of height 2 * orthographicSize fills the screen; its scale is ignored, as in Unity.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = Screen.height * 0.5f, halfW = Screen.width * 0.5f;
            return new Vector3(halfW + local.x / (orthographicSize * aspect) * halfW, halfH + local.y / orthographicSize * halfH, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = Screen.height * 0.5f, halfW = Screen.width * 0.5f;
            Vector3 local = new Vector3((position.x - halfW) / halfW * orthographicSize * aspect, (position.y - halfH) / halfH * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
        }
    }

    public class GUILayer : Behaviour { }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public bool mute;
        public float volume = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only sets the flag, so isPlaying stays true until Stop; in Unity it turns false when a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        /// <summary>
        /// Starts at once and ignores the delay, unlike Unity, which waits that many seconds.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { isPlaying = false; }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode = WrapMode.Default;
    }

    [System.Serializable]
    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float time;
        public bool enabled;
        public WrapMode wrapMode;
        public float length { get { return clip.length; } }
    }

    // Legacy animation: playing a clip advances its time each frame; a WrapMode.Once clip stops at its end.
    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        private List<AnimationState> m_states = new List<AnimationState>();
        private AnimationClip m_clip;

        public WrapMode wrapMode = WrapMode.Default;

        public AnimationClip clip
        {
            get { return m_clip; }
            set { m_clip = value; if (value != null) AddClip(value, value.name); }
        }

        public AnimationState this[string name]
        {
            get { return m_states.FirstOrDefault(s => s.name == name); }
        }

        public System.Collections.IEnumerator GetEnumerator() { return m_states.ToList().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_states.RemoveAll(s => s.name == newName);
            m_states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
        }

        public bool Play() { return m_clip != null && Play(m_clip.name); }

        public bool Play(string name)
        {
            AnimationState s = this[name];
            if (s == null) return false;
            foreach (AnimationState other in m_states) other.enabled = false;
            s.enabled = true;
            s.time = 0f;
            return true;
        }

        public void CrossFade(string name) { Play(name); }
        /// <summary>
        /// fadeLength is ignored and the switch is instant, unlike Unity, which blends over that
        /// time.
        /// </summary>
        public void CrossFade(string name, float fadeLength) { Play(name); }

        public bool isPlaying { get { return m_states.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public void Stop() { foreach (AnimationState s in m_states) s.enabled = false; }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.enabled = false; }

        internal void Tick(float dt)
        {
            foreach (AnimationState s in m_states.Where(s => s.enabled))
            {
                s.time += dt * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (s.time < s.length) continue;
                if (mode == WrapMode.Default || mode == WrapMode.Once)
                {
                    s.time = 0f;
                    s.enabled = false;
                }
                else if (mode == WrapMode.Loop)
                {
                    s.time -= s.length;
                }
            }
        }
    }

    public class ParticleSystem : Component
    {
        private float m_startedAt;

        public Color startColor = Color.white;
        public float duration = 1f;
        public bool loop;

        public ParticleSystem() { m_startedAt = Time.time; }

        public void Play() { m_startedAt = Time.time; }
        /// <summary>
        /// Aliveness is judged by duration or loop alone, and withChildren is ignored; Unity also
        /// counts live particles and child systems.
        /// </summary>
        public bool IsAlive() { return loop || Time.time - m_startedAt < duration; }
        public bool IsAlive(bool withChildren) { return IsAlive(); }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }

    public class ParticleRenderer : Renderer { }
}
