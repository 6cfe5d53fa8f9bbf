// Stand-in for Unity's runtime services: Time, Debug, Application, PlayerPrefs, SystemInfo, Resources, Input, scenes and Android calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's static services for a host that steps frames itself. Time, Input and
    /// Resources have internal Advance, EndFrame, Clear and ResetClock hooks. Paths, network state
    /// and settings come from environment variables and a playerprefs.json file. URLs, Java calls
    /// and scene loads are recorded or handed to registered builders instead of leaving the
    /// process.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void ResetClock()
        {
            deltaTime = time = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// The context object is dropped here, whereas Unity uses it to highlight that object in
        /// the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>URLs the game asked to open, in order; a device would open them in a browser or store.</summary>
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>Setting GAME_DATA_PATH; by default a per-user folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "IdleGunGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Setting GAME_NETWORK: "none" for no connection, "carrier" for mobile data, anything else for Wi-Fi.</summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                string value = (Environment.GetEnvironmentVariable("GAME_NETWORK") ?? "").ToLowerInvariant();
                return value == "none" ? NetworkReachability.NotReachable
                    : value == "carrier" ? NetworkReachability.ReachableViaCarrierDataNetwork
                    : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        /// <summary>
        /// Always false in this stub, whereas Unity gives true when running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool runInBackground { get; set; }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }
    }

    /// <summary>Key-value settings persisted as JSON in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (loadedFrom != path)
                {
                    loadedFrom = path;
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Every Set rewrites the whole file at once, unlike Unity, which keeps changes in
            // memory until PlayerPrefs.Save or quit.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
    }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";

        /// <summary>A hash of the machine id, stable for this machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" }.Where(File.Exists).Select(File.ReadAllText).FirstOrDefault() ?? Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id.Trim()))).ToLowerInvariant();
            }
        }
    }

    /// <summary>Assets the host registers by path; missing art comes back as a blank placeholder.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) { assets[path] = asset; }
        internal static void Clear() { assets.Clear(); }

        public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }

        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out Object o) && o is T found)
                return found;
            if (typeof(T) == typeof(Sprite))
                return (T)(Object)Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            if (typeof(T) == typeof(Texture) || typeof(T) == typeof(Texture2D))
                return (T)(Object)new Texture2D(1, 1);
            return null;
        }
    }

    public enum KeyCode
    {
        None, Space, Return, Escape, Backspace, Tab,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>Host input: the key counts as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { down.Add(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        internal static void EndFrame() { down.Clear(); }
        internal static void Clear() { down.Clear(); mousePosition = Vector3.zero; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            // Takes the first enabled Camera on any active object, with no check of the MainCamera
            // tag that Unity requires.
            get { return EngineLoop.LiveObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }
    }

    public class AndroidJavaObject
    {
        /// <summary>Every call made on any Java object, as "Class.method"; there is no Java runtime here.</summary>
        public static readonly List<string> calls = new List<string>();
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { calls.Add(className + "." + methodName); }

        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add(className + "." + methodName);
            // Always gives default(T), where Unity would return the Java method's result.
            return default(T);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Host side: the code that builds the objects of a build index, as a scene file would.</summary>
        public static void RegisterBuilder(int buildIndex, Action build) { EngineLoop.sceneBuilders[buildIndex] = build; }

        /// <summary>The scene is built at the start of the next frame; the operation is done then.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation();
            EngineLoop.pendingLoad = (sceneBuildIndex, op);
            return op;
        }

        public static void LoadScene(int sceneBuildIndex) { EngineLoop.LoadScene(sceneBuildIndex); }

        public static Scene GetActiveScene() { return new Scene { buildIndex = EngineLoop.activeScene }; }
    }

    public struct Scene
    {
        public int buildIndex;
    }
}
