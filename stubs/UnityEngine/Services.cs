// Stand-in for the Unity engine (UnityEngine): time, input, screen, application, saved
// preferences, resources, physics parts, rendering parts, sound and particles. What a player
// would see or hear is printed.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = Host.FrameTime;
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float time { get; internal set; }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Host.keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && Host.touchHeld;
        }

        public static Vector3 mousePosition { get { return Host.touchPosition; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at a portrait 1080 by 1920 in this stub, while Unity reports the real screen or
        /// window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer }

    public enum SystemLanguage
    {
        Chinese, Czech, Danish, Dutch, English, Finnish, French, German, Hungarian, Indonesian, Italian,
        Japanese, Korean, Norwegian, Polish, Portuguese, Romanian, Russian, Spanish, Swedish, Thai,
        Turkish, Vietnamese, ChineseSimplified
    }

    public enum TextAnchor { UpperLeft, UpperCenter, MiddleCenter, LowerCenter }

    /// <summary>Plays an English-speaking Android phone.</summary>
    public static class Application
    {
        public static int targetFrameRate { get; set; }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[open] " + url);
        }

        public static void Quit()
        {
            // Here Quit prints and sets Host.QuitRequested, so the process keeps running; Unity
            // closes the player.
            Console.WriteLine("[quit]");
            Host.QuitRequested = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    /// <summary>Kept in a file, one "key, tab, value" line each, so it lasts between starts.</summary>
    public static class PlayerPrefs
    {
        private static string filePath = "playerprefs.txt";
        private static Dictionary<string, string> values;

        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; values = null; }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(filePath))
                    {
                        foreach (string line in File.ReadAllLines(filePath))
                        {
                            string[] parts = line.Split('\t', 2);
                            values[parts[0]] = parts[1];
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            // Every set rewrites the whole file at once, whereas Unity writes its preferences only
            // on PlayerPrefs.Save or when the application quits.
            File.WriteAllLines(filePath, lines);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Loads the file under Resources/ in the program's folder, whatever its extension.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : TextAsset
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                {
                    return (T)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
                }
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("[log] " + message);
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        /// <summary>The upper bound is left out.</summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return offsets.TryGetValue(propertyName, out Vector2 v) ? v : new Vector2(); }
    }

    public class Renderer : Component
    {
        private Material instance;

        public Material sharedMaterial { get; set; }

        /// <summary>The renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = new Material(sharedMaterial);
                    sharedMaterial = instance;
                }
                return instance;
            }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Only a looping clip counts as playing here, and a one-shot reads false at once; in
            // Unity, isPlaying stays true until the clip ends.
            isPlaying = loop;
            Console.WriteLine("[sound] " + (clip != null ? clip.name : "?") + (loop ? " (loop)" : ""));
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine("[sound] " + oneShot.name);
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine("[sound] " + (clip != null ? clip.name : "?") + " stopped");
        }
    }

    /// <summary>Alive for duration seconds after its object is activated.</summary>
    public class ParticleSystem : Component
    {
        private float startTime;

        public float duration { get; set; } = 1f;

        internal override void OnActivated()
        {
            startTime = Time.time;
        }

        public bool IsAlive()
        {
            return Time.time - startTime < duration;
        }
    }
}
