// Stand-in for Unity's runtime services: Time, Input, Application, PlayerPrefs, Debug, Screen,
// Cursor, QualitySettings, ScreenCapture, SceneManager and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime;
        public static float timeScale = 1, fixedDeltaTime = 0.02f;
        public static int frameCount;
        public static float fixedUnscaledDeltaTime => timeScale > 0 ? fixedDeltaTime / timeScale : fixedDeltaTime;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public enum KeyCode { None, Space, Escape, JoystickButton1 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Input state that the host sets; a key or button counts as down in the first frame it is held.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, int> heldSince = new Dictionary<string, int>();
        static readonly HashSet<string> released = new HashSet<string>();
        public static Vector3 mousePosition;
        public static string[] joystickNames = new string[0];
        public static List<Touch> touches = new List<Touch>();

        internal static void Reset()
        {
            axes.Clear();
            heldSince.Clear();
            released.Clear();
            mousePosition = Vector3.zero;
            joystickNames = new string[0];
            touches.Clear();
        }

        /// <summary>Host call: holds an axis at a value, or a key or mouse button ("mouse0") when non-zero.</summary>
        public static void Set(string name, float value)
        {
            axes[name] = value;
            if (value != 0 && !heldSince.ContainsKey(name))
                heldSince[name] = Time.frameCount + 1;
            else if (value == 0 && heldSince.Remove(name))
                released.Add(name);
        }

        internal static void EndFrame() => released.Clear();

        /// <summary>
        /// GetAxis returns the raw value with no smoothing. Unity's GetAxis applies sensitivity and
        /// gravity to keyboard and button axes.
        /// </summary>
        public static float GetAxis(string name) => GetAxisRaw(name);
        public static float GetAxisRaw(string name) => axes.TryGetValue(name, out var value) ? value : 0;
        public static bool GetKeyDown(KeyCode key) => IsDown(key.ToString());
        public static bool GetMouseButton(int button) => heldSince.ContainsKey("mouse" + button);
        public static bool GetMouseButtonDown(int button) => IsDown("mouse" + button);
        public static bool GetMouseButtonUp(int button) => released.Contains("mouse" + button);
        public static string[] GetJoystickNames() => joystickNames;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        static bool IsDown(string name) => heldSince.TryGetValue(name, out var frame) && frame == Time.frameCount;
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, IPhonePlayer, Android }
    public enum SystemLanguage { English, Polish, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage =>
            System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName switch
            {
                "en" => SystemLanguage.English,
                "pl" => SystemLanguage.Polish,
                _ => SystemLanguage.Unknown
            };

        /// <summary>From the environment variable UNITY_PERSISTENT_DATA_PATH, else ./PersistentData.</summary>
        public static string persistentDataPath =>
            Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? "PersistentData");

        /// <summary>
        /// The URL is only logged here. Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public static void Quit()
        {
            PlayerLoop.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            PlayerLoop.quitRequested = true;
        }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load() =>
            values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        static void Set(string key, string value)
        {
            values[key] = value;
            Save();
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) { if (values.Remove(key)) Save(); }
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        /// <summary>
        /// Values are stored as text, so GetInt also reads a key set by SetString when that text is
        /// a whole number. Unity keeps the types apart and returns the default in that case.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine($"{e.GetType().Name}: {e.Message}\n{e.StackTrace}");
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes here. Unity reports the actual screen or window size.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class QualitySettings
    {
        public static int level;
        public static float resolutionScalingFixedDPIFactor = 1;
        public static void SetQualityLevel(int index) => level = index;
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank 1x1 PNG: nothing is rendered.</summary>
        public static void CaptureScreenshot(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg=="));
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class CreateAssetMenuAttribute : Attribute { public string menuName; }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The instance is built with new and gets no Awake or OnEnable. Unity's CreateInstance
        /// calls both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>Builds the scenes that the host registered, at the start of the next frame, as Unity does.</summary>
    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<(string name, Action build)> named = new List<(string, Action)>();

        /// <summary>Host call: the builder of the next build index.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Host call: a scene that only loads by name.</summary>
        public static void AddNamedScene(string name, Action build) => named.Add((name, build));

        /// <summary>Build indices count from 0; scenes loaded only by name get -2, -3 and so on.</summary>
        internal static Action Builder(int index) => index >= 0 ? scenes[index].build : named[-index - 2].build;

        public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) => PlayerLoop.RequestLoad(index, mode);

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = scenes.FindIndex(s => s.name == name);
            PlayerLoop.RequestLoad(index >= 0 ? index : -named.FindIndex(s => s.name == name) - 2, mode);
        }
    }
}
