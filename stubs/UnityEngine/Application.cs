// Stand-in for the Unity engine (UnityEngine): Application with level loads, Time, Screen, Input, Debug, PlayerPrefs kept in a file,
// Resources placeholders, WWW over HttpClient, yield instructions and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Application
    {
        private static string s_persistentDataPath;
        private static string s_streamingAssetsPath;

        /// <summary>What a level holds: the host may give a builder for a level, run after the load clears the old one.</summary>
        public static readonly Dictionary<string, Action> Levels = new Dictionary<string, Action>();

        public static string loadedLevelName { get; private set; }

        /// <summary>
        /// The path comes from an environment variable or the local application data folder, and it
        /// can be set, which drops the cached PlayerPrefs; in Unity it is a read-only path fixed by
        /// the platform.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    string home = Environment.GetEnvironmentVariable("PETFOODCARNIVAL_DATA");
                    if (string.IsNullOrEmpty(home))
                    {
                        home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PetFoodCarnival");
                    }
                    Directory.CreateDirectory(home);
                    s_persistentDataPath = home;
                }
                return s_persistentDataPath;
            }
            set
            {
                Directory.CreateDirectory(value);
                s_persistentDataPath = value;
                PlayerPrefs.Reload();
            }
        }

        public static string streamingAssetsPath
        {
            get { return s_streamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
            set { s_streamingAssetsPath = value; }
        }

        public static void LoadLevel(string name)
        {
            Engine.s_pendingLevel = () => DoLoad(name);
        }

        public static void LoadLevelAdditive(string name)
        {
            Debug.Log("Application.LoadLevelAdditive: " + name);
            Action build;
            if (Levels.TryGetValue(name, out build)) build();
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            // Progress stays 0 until the deferred load runs and then jumps to 1, unlike Unity,
            // where it rises while the level loads.
            Engine.s_pendingLevel = () => { DoLoad(name); op.isDone = true; op.progress = 1f; };
            return op;
        }

        private static void DoLoad(string name)
        {
            Engine.UnloadScene();
            loadedLevelName = name;
            Debug.Log("Application.LoadLevel: " + name);
            Action build;
            if (Levels.TryGetValue(name, out build)) build();
        }

        internal static void Reset()
        {
            loadedLevelName = null;
            Levels.Clear();
            Resources.Clear();
        }
    }


    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        internal float m_until;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public static class Time
    {
        public static float time { get { return Engine.Time; } }
        public static float deltaTime { get { return Engine.DeltaTime; } }
        /// <summary>
        /// Returns the same game time as Time.time, unlike Unity, where this is real elapsed time
        /// that time scaling does not affect.
        /// </summary>
        public static float realtimeSinceStartup { get { return Engine.Time; } }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, settable fields, unlike Unity's read-only properties, which give the
        /// real screen size.
        /// </summary>
        public static int width = 2048;
        public static int height = 1536;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        /// <summary>The keys released this frame: the host sets them.</summary>
        public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();

        public static bool GetKeyUp(KeyCode key) { return KeysUp.Contains(key); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        /// <summary>
        /// Draws nothing here, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) s_values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                    }
                }
                return s_values;
            }
        }

        internal static void Reload() { s_values = null; }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        private static string Unescape(string s)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string s;
            int v;
            // Any stored text that parses as an integer is returned, so a key written by SetString
            // can be read here; Unity keeps the type and gives the default for it.
            return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string s;
            return Values.TryGetValue(key, out s) ? s : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            // Prefs go to a tab-separated text file under persistentDataPath, unlike Unity, which
            // uses platform stores such as the Windows registry or a plist file.
            File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        /// <summary>Puts an asset (a prefab that the host built) where Load finds it; a GameObject leaves the scene, and what is
        /// added under it later wakes only in its copies.</summary>
        public static void Add(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                bool wasActive = go.activeInHierarchy;
                go.m_isAsset = true;
                if (wasActive) Engine.Deactivate(go);
            }
            s_assets[path] = asset;
        }

        /// <summary>Where the host builds an asset on demand (e.g. blank particle prefabs by folder); null for none.</summary>
        public static Func<string, Object> Provider;

        internal static void Clear()
        {
            s_assets.Clear();
            Provider = null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // Art comes back as a blank placeholder of the asked type, or of the type its folder names when the call names none
        // (UI/Base/Animation/Button is an AnimationClip); a prefab this build does not hold is null, as a missing asset.
        public static Object Load(string path, Type type)
        {
            Object asset;
            if (!s_assets.ContainsKey(path) && Provider != null && (asset = Provider(path)) != null) Add(path, asset);
            if (s_assets.TryGetValue(path, out asset)) return type.IsInstanceOfType(asset) ? asset : null;
            if (type == typeof(Object) && path.Split('/').Contains("Animation")) type = typeof(AnimationClip);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        /// <summary>
        /// Unloads nothing and is already done, unlike Unity, which frees unreferenced assets over
        /// later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }

    public class WWW
    {
        private readonly Task<string> m_task;

        // A real GET through HttpClient, so that the machine's proxy setting decides where it goes.
        public WWW(string url)
        {
            m_task = Task.Run(async () =>
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            });
        }

        public bool isDone { get { return m_task.IsCompleted; } }
        public string error { get { return !m_task.IsCompleted ? null : m_task.IsFaulted ? m_task.Exception.GetBaseException().Message : null; } }
        public string text { get { return m_task.IsCompleted && !m_task.IsFaulted ? m_task.Result : string.Empty; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type type) { m_Type0 = type; }
        public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
    }
}
