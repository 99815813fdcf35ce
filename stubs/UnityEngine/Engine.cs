// Stand-in for the Unity engine (UnityEngine), written for this build: time, log, application,
// player prefs, device, screen, input, camera and resources, as an Android player.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Russian = 30, Spanish = 34, Unknown = 42 }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        /// <summary>
        /// Both unscaledTime and realtimeSinceStartup return time, which moves only when the host
        /// advances a frame. In Unity, they ignore timeScale and follow the real clock.
        /// </summary>
        public static float unscaledTime { get { return time; } }
        public static float realtimeSinceStartup { get { return time; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;
        }

        internal static void Reset()
        {
            frameCount = 0;
            deltaTime = 0;
            time = 0;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Always false in this stub, unlike Unity, where it is true in the editor and in
            // development builds.
            get { return false; }
        }

        public static void Log(object message)
        {
            Runtime.Print("Log: " + message);
        }

        public static void LogWarning(object message)
        {
            Runtime.Print("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Runtime.Print("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Runtime.Print("Exception: " + exception.ToString().Replace(Environment.NewLine, " | "));
        }
    }

    public static class Application
    {
        internal static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>This build is not installed from a store.</summary>
        public static ApplicationInstallMode installMode
        {
            get { return ApplicationInstallMode.Unknown; }
        }

        public static string version { get; internal set; } = "1.0";

        public static string persistentDataPath
        {
            get { return s_persistentDataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(s_persistentDataPath, "StreamingAssets"); }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static void Quit()
        {
            // Only sets Runtime.QuitRequested and returns. Nothing here stops the game, unlike
            // Unity, which closes the player.
            Runtime.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Runtime.Print("OpenURL: " + url);
        }
    }

    /// <summary>Kept in a file in Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static Store s_store;
        private static string s_loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        private static Store Data
        {
            get
            {
                if (s_store == null || s_loadedFrom != FilePath)
                {
                    s_loadedFrom = FilePath;
                    s_store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return s_store;
            }
        }

        internal static void Reset()
        {
            s_store = null;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
        }

        private static T Get<T>(Dictionary<string, T> d, string key, T defaultValue)
        {
            T v;
            return d.TryGetValue(key, out v) ? v : defaultValue;
        }

        private static void Set<T>(Dictionary<string, T> d, string key, T value)
        {
            // Each Set writes the whole file at once through Save, unlike Unity, which keeps
            // changes in memory until Save or quit.
            DeleteKey(key);
            d[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(Data.Ints, key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(Data.Floats, key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(Data.Strings, key, defaultValue); }
        public static void SetInt(string key, int value) { Set(Data.Ints, key, value); }
        public static void SetFloat(string key, float value) { Set(Data.Floats, key, value); }
        public static void SetString(string key, string value) { Set(Data.Strings, key, value); }

        public static bool HasKey(string key)
        {
            return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }
    }

    public static class SystemInfo
    {
        /// <summary>Made once per data folder and kept there, so two data folders are two devices.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
    }

    /// <summary>No pointer is ever pressed here.</summary>
    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }
    }

    /// <summary>Screen and world coordinates are the same here.</summary>
    public class Camera : Behaviour
    {
        private static Camera s_main;

        public static Camera main
        {
            get
            {
                // Without a camera, the stub builds one outside the scene. In Unity, main is null
                // when no camera is tagged MainCamera.
                if (s_main == null)
                {
                    var g = new GameObject("Main Camera");
                    Runtime.Roots.Remove(g);
                    g.m_asset = true;
                    s_main = g.AddComponent<Camera>();
                }
                return s_main;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The cam argument is ignored. The test uses the rect moved by the object's position, with
        /// no scale or rotation, unlike Unity, which projects the point through the camera.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var r = rect.rect;
            var p = rect.position;
            return new Rect(p.x + r.x, p.y + r.y, r.width, r.height).Contains(screenPoint);
        }
    }

    /// <summary>Returns the asset that the host registered under the path.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            Object o;
            return Runtime.Resources.TryGetValue(path, out o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }

        public byte[] bytes
        {
            get { return System.Text.Encoding.UTF8.GetBytes(text); }
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Playing logs the sound.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;

        public void Play()
        {
            Runtime.Print("Sound: " + (clip != null ? clip.name : "(none)") + " from " + Runtime.PathOf(gameObject));
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Empty in this stub: no particles appear, unlike Unity.
        /// </summary>
        public void Emit(int count)
        {
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public sealed class CanvasGroup : Component
    {
        private float m_alpha = 1f;

        public float alpha
        {
            get { return m_alpha; }
            set { m_alpha = Mathf.Clamp01(value); }
        }

        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }

    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    /// <summary>Reads a local file at once.</summary>
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            bytes = File.Exists(url) ? File.ReadAllBytes(url) : new byte[0];
        }

        public bool isDone
        {
            get { return true; }
        }

        public byte[] bytes { get; private set; }

        public void Dispose()
        {
        }
    }

    /// <summary>A device with no on-screen keyboard: the view's visible frame is the whole screen.</summary>
    public class AndroidJavaObject : IDisposable
    {
        private int m_height;

        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public T Get<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject(fieldName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Get<T>(fieldName);
        }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "getWindowVisibleDisplayFrame")
                ((AndroidJavaObject)args[0]).m_height = Screen.height;
        }

        /// <summary>
        /// Any call typed int returns the height that getWindowVisibleDisplayFrame set on this
        /// object, or 0 before that. Any other typed call returns a new empty object, unlike Unity,
        /// which calls the Java method.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            if (typeof(T) == typeof(int))
                return (T)(object)m_height;
            return (T)(object)new AndroidJavaObject(methodName);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type;

        public RequireComponent(Type requiredComponent)
        {
            m_Type = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
