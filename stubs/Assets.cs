// Stand-in for the Unity engine's assets, clock, screen, camera, audio, renderer, log and saved
// preferences. Devices and the renderer are not rebuilt: they report through Debug.Log what they
// were asked to do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Material : Object
    {
    }

    public class RenderTexture : Object
    {
        public RenderTexture(int width, int height, int depth)
        {
            name = width + "x" + height;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;

        public void Play()
        {
            // Only logs the clip, volume and pitch; Unity's AudioSource.Play plays the sound.
            Debug.Log(FormattableString.Invariant($"Audio: {clip.name} volume {volume:0.000} pitch {pitch:0.000}"));
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public RenderTexture targetTexture { get; set; }

        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public void Render()
        {
            // Only logs the camera and target; Unity's Camera.Render draws the camera's view into
            // targetTexture or onto the screen.
            Debug.Log("Render: camera " + name + " into " + (targetTexture ? targetTexture.name : "the screen"));
        }
    }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
            // Only logs the material and ignores source and dest; Unity's Graphics.Blit copies
            // source into dest through the material.
            Debug.Log("Render: blit through material " + mat.name);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Report(string message) => logMessageReceived?.Invoke(message, string.Empty, LogType.Log);
    }

    /// <summary>Messages go to Application.logMessageReceived; the start prints them.</summary>
    public static class Debug
    {
        /// <summary>
        /// Only raises Application.logMessageReceived, always as LogType.Log with an empty stack
        /// trace; Unity's Debug.Log also writes the message to its console.
        /// </summary>
        public static void Log(object message) => Application.Report(message.ToString());
    }

    /// <summary>
    /// Assets are files under Resources/ beside the program (100 pixels of a .png make one unit),
    /// or prefabs that the start registers.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>Stand-in only: makes an object the prefab at path. As an asset it is in no hierarchy and gets no messages.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            Engine.objects.Remove(prefab);
            prefab.isAsset = true;
            prefabs[path] = prefab;
        }

        public static Object Load(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject prefab)) return prefab;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".wav"))
            {
                byte[] wav = File.ReadAllBytes(file + ".wav");
                return new AudioClip { name = path, length = BitConverter.ToInt32(wav, 40) / (float)BitConverter.ToInt32(wav, 28) };
            }
            Vector2? size = PngSize(path);
            return size == null ? null : new Sprite { name = path, bounds = new Bounds(Vector3.zero, size.Value / 100f) };
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>A sheet's frames are squares side by side.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            Vector2? size = PngSize(path);
            if (size == null) return new T[0];
            int frames = Math.Max(1, (int)(size.Value.x / size.Value.y));
            return Enumerable.Range(0, frames)
                .Select(i => new Sprite { name = path, bounds = new Bounds(Vector3.zero, new Vector2(size.Value.x / frames, size.Value.y) / 100f) })
                .OfType<T>().ToArray();
        }

        private static Vector2? PngSize(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file)) return null;
            byte[] png = File.ReadAllBytes(file);
            return new Vector2(png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19], png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
        }
    }

    /// <summary>Layer names come from ProjectSettings/TagManager.asset beside the program.</summary>
    public static class LayerMask
    {
        private static List<string> layers;

        public static int NameToLayer(string layerName)
        {
            layers ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
                .SkipWhile(l => l.Trim() != "layers:").Skip(1)
                .TakeWhile(l => l.Trim().StartsWith("-")).Select(l => l.Trim().Substring(1).Trim()).ToList();
            return layers.IndexOf(layerName);
        }
    }

    /// <summary>Keys are kept in PlayerPrefs.txt in the working folder, written on Save.</summary>
    public static class PlayerPrefs
    {
        private static readonly string file = Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt");
        private static Dictionary<string, string> keys;

        private static Dictionary<string, string> Keys => keys ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Keys.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Keys.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Keys[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Keys[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static void Save() => File.WriteAllLines(file, Keys.Select(k => k.Key + "\t" + k.Value));

        public static void DeleteAll()
        {
            Keys.Clear();
            File.Delete(file);
        }
    }

    public class PropertyAttribute : Attribute
    {
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
