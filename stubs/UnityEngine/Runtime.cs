// Stand-in for UnityEngine's runtime statics (Time, Debug, Application, Screen, PlayerPrefs, SystemInfo, Resources, Physics, LayerMask, AudioListener) and enums.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Clear()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
        }
    }

    /// <summary>Log lines go to standard output, one line each.</summary>
    public static class Debug
    {
        /// <summary>A release player build.</summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(null, message);
        public static void LogWarning(object message) => Write("[warning] ", message);
        public static void LogError(object message) => Write("[error] ", message);

        public static void LogException(Exception exception)
        {
            // Only the method of the first stack frame is printed, whereas Unity logs the
            // exception's whole stack trace.
            var trace = new StackTrace(exception, false);
            System.Reflection.MethodBase where = trace.FrameCount > 0 ? trace.GetFrame(0).GetMethod() : null;
            string at = where == null ? "" : " (at " + where.DeclaringType?.FullName + "." + where.Name + ")";
            Write("[exception] ", exception.GetType().Name + ": " + exception.Message + at);
        }

        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + Engine.OneLine(text));
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; } = -1;

        /// <summary>This machine's own kind of player.</summary>
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        /// <summary>Loads the registered scene at the end of the current frame.</summary>
        public static void LoadLevel(string name) => Engine.RequestLevel(name, null);

        public static AsyncOperation LoadLevelAsync(string name)
        {
            var operation = new AsyncOperation();
            Engine.RequestLevel(name, operation);
            return operation;
        }

        /// <summary>There is no browser: the address is printed for the person at the console.</summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[open url] " + url);

        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be assigned here; in Unity these properties are read-only and the
        /// resolution changes through Screen.SetResolution.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Key/value settings kept as a JSON file in the data folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly object Lock = new object();
        private static Store _store;
        private static string _path;

        private static Store Data
        {
            get
            {
                string path = Path.Combine(Engine.DataFolder, "playerprefs.json");
                if (_store == null || path != _path)
                {
                    _path = path;
                    _store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return _store;
            }
        }

        /// <summary>Drops the loaded settings so the next use reads the file again.</summary>
        internal static void Forget()
        {
            lock (Lock)
            {
                _store = null;
            }
        }

        public static bool HasKey(string key)
        {
            lock (Lock)
            {
                Store s = Data;
                return s.Ints.ContainsKey(key) || s.Floats.ContainsKey(key) || s.Strings.ContainsKey(key);
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue)
        {
            lock (Lock)
            {
                return Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;
            }
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (Lock)
            {
                return Data.Floats.TryGetValue(key, out float v) ? v : defaultValue;
            }
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            lock (Lock)
            {
                return Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;
            }
        }

        public static void SetInt(string key, int value) => Set(key, s => s.Ints[key] = value);

        public static void SetFloat(string key, float value) => Set(key, s => s.Floats[key] = value);

        public static void SetString(string key, string value) => Set(key, s => s.Strings[key] = value ?? "");

        public static void DeleteAll()
        {
            lock (Lock)
            {
                Data.Ints.Clear();
                Data.Floats.Clear();
                Data.Strings.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (Lock)
            {
                Write();
            }
        }

        private static void Set(string key, Action<Store> set)
        {
            lock (Lock)
            {
                Store s = Data;
                s.Ints.Remove(key);
                s.Floats.Remove(key);
                s.Strings.Remove(key);
                set(s);
                // Unity keeps changes in memory until Save or the application quits; here each set
                // rewrites the whole file at once.
                Write();
            }
        }

        private static void Write()
        {
            Store s = Data;
            File.WriteAllText(_path, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class SystemInfo
    {
        private static string _id;
        private static string _idFolder;

        /// <summary>Made once per data folder and kept there, so two data folders are two devices.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string folder = Engine.DataFolder;
                if (_id == null || folder != _idFolder)
                {
                    string path = Path.Combine(folder, "device-id.txt");
                    if (!File.Exists(path))
                    {
                        File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                    }
                    _id = File.ReadAllText(path).Trim();
                    _idFolder = folder;
                }
                return _id;
            }
        }

        internal static void Forget() => _id = null;

    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Images = new Dictionary<string, Object>();

        private static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>
        /// A registered prefab (GameObject or a component of its root), or a Texture/Sprite from
        /// Resources/&lt;path&gt;.png next to the game; else null.
        /// </summary>
        private static Object Load(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Engine.LoadPrefab(path);
                if (prefab != null)
                {
                    return type == typeof(GameObject) || type == typeof(Object) ? prefab : prefab.GetComponent(type);
                }
            }
            if (type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(Sprite))
            {
                return LoadImage(path, type == typeof(Sprite));
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        private static Object[] LoadAll(string path, Type type)
        {
            var list = new List<Object>();
            foreach (string prefabPath in Engine.PrefabPathsUnder(path))
            {
                Object o = Load(prefabPath, type);
                if (o != null)
                {
                    list.Add(o);
                }
            }
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir) && (type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(Sprite)))
            {
                foreach (string file in Directory.GetFiles(dir, "*.png"))
                {
                    list.Add(LoadImage(Path.Combine(path, Path.GetFileNameWithoutExtension(file)), type == typeof(Sprite)));
                }
            }
            return list.ToArray();
        }

        private static Object LoadImage(string path, bool sprite)
        {
            string key = (sprite ? "sprite:" : "texture:") + path;
            if (Images.TryGetValue(key, out Object cached) && cached != null)
            {
                return cached;
            }
            string file = Path.Combine(Folder, path + ".png");
            if (!File.Exists(file))
            {
                return null;
            }
            var texture = new Texture2D(0, 0) { name = Path.GetFileName(path) };
            // Only the width and height are read from the PNG header and the pixels are never
            // loaded, unlike Unity, which loads the image data itself.
            byte[] head = new byte[24];
            using (FileStream stream = File.OpenRead(file))
            {
                if (stream.Read(head, 0, 24) == 24)
                {
                    // PNG: the IHDR chunk holds width and height, big-endian, at bytes 16 and 20.
                    texture.width = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
                    texture.height = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
                }
            }
            Object result = texture;
            if (sprite)
            {
                result = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                result.name = texture.name;
            }
            Images[key] = result;
            return result;
        }

        /// <summary>
        /// Nothing is unloaded: the operation is already complete on return, while Unity frees
        /// unreferenced assets over the following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
    }

    public static class Physics
    {
        /// <summary>No physics solver here: cars do not collide, so there is nothing to switch.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
        }
    }

    public static class LayerMask
    {
        private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        /// <summary>Unity's built-in layers; a project layer that is not defined here answers -1.</summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);
    }

    public enum FontStyle
    {
        Normal = 0,
        Italic = 2,
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>A running coroutine; yield it to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal bool done;
        internal int readyFrame;
        internal float resumeTime;
        internal object waitFor;

        internal Coroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
