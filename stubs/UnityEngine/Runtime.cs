// Stand-in for the Unity engine's runtime services: Time, Debug, Application, PlayerPrefs, Random,
// Input, Resources, ScriptableObject, assets (Sprite, clips), Screen, SystemInfo, JsonUtility, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's runtime services for a headless run. Time advances only when Engine steps
    /// it, and log calls write to standard output. PlayerPrefs persist as a JSON file, Resources
    /// reads JSON and text from the project folder or builds blank placeholders, and scene loads
    /// are handed to Engine.
    /// </summary>
    public static class Time
    {
        private static float _time, _unscaled;
        public static float timeScale { get; set; } = 1f;
        public static float time { get { return _time; } }
        public static float unscaledTime { get { return _unscaled; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            _unscaled += step;
            _time += deltaTime;
        }

        internal static void ResetClock()
        {
            _time = _unscaled = 0f; frameCount = 0; timeScale = 1f; deltaTime = unscaledDeltaTime = 0f;
        }
    }

    /// <summary>Each log call writes one line to standard output; errors are also kept in Engine.Errors.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Engine.Errors.Add(message + ""); Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Engine.LogException(e); }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>The folder that holds the project's Resources/ and StreamingAssets/: GAME_ROOT, else the first folder up from the program that holds Game.csproj.</summary>
        public static string ProjectRoot
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_ROOT");
                if (!string.IsNullOrEmpty(env)) return env;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return d.FullName;
                return Directory.GetCurrentDirectory();
            }
        }

        /// <summary>GAME_DATA_DIR, else a folder "persistent" beside the program.</summary>
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                string dir = !string.IsNullOrEmpty(env) ? env : Path.Combine(AppContext.BaseDirectory, "persistent");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(ProjectRoot, "StreamingAssets"); } }
        public static string dataPath { get { return ProjectRoot; } }
        /// <summary>
        /// Always Android, whatever machine runs the program.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0.0"; } }
        public static string identifier { get { return "com.game.cards"; } }
        /// <summary>
        /// Starts at 30 here, where Unity's default is -1.
        /// </summary>
        public static int targetFrameRate { get; set; } = 30;
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
        /// <summary>
        /// Only logs the address; no browser opens.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    /// <summary>Kept in a JSON file under Application.persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JToken> values;
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, JToken> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, JToken>()
                        : new Dictionary<string, JToken>();
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        private static void Put(string key, JToken v) { Values[key] = v; Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out JToken v) && (v.Type == JTokenType.Float || v.Type == JTokenType.Integer) ? v.Value<float>() : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue; }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    /// <summary>Seeded from GAME_SEED (default 1) so that runs repeat.</summary>
    public static class Random
    {
        private static System.Random rng = new System.Random(Seed());
        private static int Seed()
        {
            return int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int s) ? s : 1;
        }
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static float value { get { return (float)rng.NextDouble(); } }
        public static Vector2 insideUnitCircle
        {
            get { double a = rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(rng.NextDouble()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); }
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, F1 = 282, F2 = 283, F3 = 284 }

    /// <summary>Reads the input that the host gives for the current frame.</summary>
    public static class Input
    {
        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.MouseUp; }
        public static bool GetKeyDown(KeyCode key) { return Engine.KeysDown.Contains(key); }
        public static int touchCount { get { return Engine.MouseDown || Engine.MouseUp ? 1 : 0; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 in this stub, while Unity reports the real display.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "headless-device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace, ContractResolver = new EngineContracts() };

        /// <summary>As the engine's serializer: a class without a parameterless constructor is made without calling one.</summary>
        private class EngineContracts : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override Newtonsoft.Json.Serialization.JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                return contract;
            }
        }

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
        public static string ToJson(object obj, bool prettyPrint) { return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
        public static object FromJson(string json, Type type) { return JsonConvert.DeserializeObject(json, type, settings); }
        public static void FromJsonOverwrite(string json, object target) { JsonConvert.PopulateObject(json, target, settings); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }

    /// <summary>A blank placeholder named after its path.</summary>
    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// ReadPixels, Apply and LoadImage do nothing here. LoadImage returns true without decoding
        /// the data or resizing, unlike Unity, which replaces the size and contents with the
        /// decoded image.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public bool LoadImage(byte[] data) { return true; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    /// <summary>A blank placeholder named after its path.</summary>
    public class Sprite : Object
    {
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
        public Rect textureRect { get { return rect; } }
        public Texture2D texture { get; set; } = new Texture2D(100, 100);
        public Vector2 pivot { get { return new Vector2(rect.width / 2, rect.height / 2); } }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0)); } }
        /// <summary>
        /// The pivot argument is ignored, and the pivot property always reports the rect's centre.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "sprite" };
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    /// <summary>A blank placeholder named after its path.</summary>
    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip reports a length of one second.
        /// </summary>
        public float length { get { return 1f; } }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); } }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public void SetFloat(string name, float value) { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader, where Unity returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    /// <summary>
    /// Loads what Resources/ would hold: a ScriptableObject from the JSON file Resources/PATH.json
    /// (null when there is none), a TextAsset from a text file, and otherwise a blank placeholder
    /// named after the path's last part (prefabs are blank GameObjects, cached per path).
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static string Root { get { return Path.Combine(Application.ProjectRoot, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out Object cached) && cached) return cached;
            Object result = Create(path, type);
            if (result != null) cache[key] = result;
            return result;
        }

        private static Object Create(string path, Type type)
        {
            string last = path.Substring(path.LastIndexOf('/') + 1);
            string file = Path.Combine(Root, path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file + ".json")) return null;
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
                so.name = last;
                return so;
            }
            if (type == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".txt", ".json", ".bytes", ".csv", "" })
                    if (File.Exists(file + ext)) return new TextAsset { name = last, text = File.ReadAllText(file + ext) };
                return null;
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                var prefab = new GameObject(last, true);
                Engine.PrefabBuilder?.Invoke(path, prefab);
                return prefab;
            }
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            Object asset = (Object)Activator.CreateInstance(type);
            asset.name = last;
            return asset;
        }

        /// <summary>
        /// Always empty here, while Unity loads every matching asset under the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    /// <summary>LoadScene takes effect at the end of the frame: the host builds the named scene.</summary>
    public static class SceneManager
    {
        internal static string active = "";
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() { return new Scene { name = active }; }
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        /// <summary>
        /// The mode is not passed on, and sceneLoaded always reports LoadSceneMode.Single.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(sceneName); }
        internal static void RaiseLoaded(string name) { sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single); }
    }
}
