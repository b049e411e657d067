// Stand-in for Unity's small engine-core services (engine core): MissingReferenceException, Debug (to standard output), Gizmos (inert), Random, LayerMask, Application, Caching, Screen, SystemInfo, QualitySettings, Cursor, Input (+KeyCode), AndroidJava* (inert).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates small Unity engine services so game code can run outside Unity. Log calls print to
    /// standard output, drawing calls do nothing, and most device, screen and application values
    /// are fixed. Random, Input and Application keep static state that their Reset methods and Quit
    /// change. Input compares stored frame numbers with Time.frameCount, so a key or button set
    /// during one frame shows only from the next frame on.
    /// </summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    /// <summary>
    /// Unlike Unity, the context arguments are ignored and isDebugBuild is always true. The
    /// DrawLine and DrawRay methods draw nothing.
    /// </summary>
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Console.WriteLine(Str(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Str(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Str(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        static string Str(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Random
    {
        static System.Random s_Rng = new System.Random(1);

        // Seeds the generator (a fixed seed is used at start and after Engine.Reset).
        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        /// <summary>
        /// NextDouble stays below 1, so value and the float Range never return the upper bound.
        /// Unity's versions can return it.
        /// </summary>
        public static float value { get { return (float)s_Rng.NextDouble(); } }

        public static float Range(float min, float max) { return min + (max - min) * (float)s_Rng.NextDouble(); }

        public static int Range(int min, int max) { return min >= max ? min : s_Rng.Next(min, max); }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float a = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }

        public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }

        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }

        internal static void Reset() { s_Rng = new System.Random(1); }
    }

    public struct LayerMask
    {
        // Fixed layer table: Unity's built-in layers plus the project's own.
        static readonly string[] s_Layers =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Wall", "Floor", "Player", "Enemy", "", "", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
        };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Layers, layerName); }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_Layers[layer] : ""; }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        // Non-Unity: set by Quit(); the host stops its loop on it.
        public static bool isQuitRequested;

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string identifier { get { return "com.example.actiongame"; } }
        public static string version { get { return "1.0.0"; } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return "Example"; } }
        public static string unityVersion { get { return "2017.4.0f1"; } }
        public static string buildGUID { get { return "0a1b2c3d4e5f60718293a4b5c6d7e8f9"; } }
        // The device's language: the machine's UI culture (on Linux, .NET takes it from LANG), by its
        // neutral culture's English name ("French", "Chinese (Traditional)"); Unknown when none matches.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                while (!c.IsNeutralCulture && !c.Equals(CultureInfo.InvariantCulture))
                {
                    c = c.Parent;
                }
                SystemLanguage language;
                string name = new string(c.EnglishName.Where(char.IsLetter).ToArray());
                return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
            }
        }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            get
            {
                string p = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string p = Path.Combine(Path.GetTempPath(), "unity-standin-cache");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// Unlike Unity, nothing is closed. Every call logs, but only the first sets
        /// isQuitRequested and sends OnApplicationQuit through Engine.Broadcast.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit()");
            if (isQuitRequested) return;
            isQuitRequested = true;
            Engine.Broadcast("OnApplicationQuit");
        }

        /// <summary>
        /// Only logs the URL, where Unity would open it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL(" + url + ")"); }
    }

    public static class Caching
    {
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
        /// <summary>
        /// Removes nothing and always reports success.
        /// </summary>
        public static bool ClearCache() { return true; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;
        public static float dpi { get { return 96f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// If DEVICE_ID is unset, every machine gets the same fixed identifier, unlike Unity's
        /// per-device value.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("DEVICE_ID") ?? "0123456789abcdef0123456789abcdef"; } }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return 4096; } }
    }

    public static class QualitySettings
    {
        static int s_Level = 3;

        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { s_Level = index; }
        /// <summary>
        /// applyExpensiveChanges is ignored, and the index is stored as given without a range
        /// check.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
    }

    // Nothing is pressed unless the non-Unity PressKey sets a key down for the next frame.
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> s_PressFrame = new Dictionary<KeyCode, int>();

        // Non-Unity: the key is down (GetKeyDown and GetKey) during the next frame, up (GetKeyUp) the frame after.
        public static void PressKey(KeyCode key) { s_PressFrame[key] = Time.frameCount + 1; }

        // Non-Unity: the gamepad's Input Manager buttons (held from the next frame until released) and axes.
        static readonly Dictionary<string, int> s_ButtonDown = new Dictionary<string, int>();
        static readonly Dictionary<string, int> s_ButtonUp = new Dictionary<string, int>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static void SetButton(string buttonName, bool pressed)
        {
            // A call that repeats the current held state is ignored. So pressing an already held
            // button keeps its first frame, and GetButtonDown does not fire again.
            if (pressed == GetButton(buttonName)) return;
            if (pressed) { s_ButtonDown[buttonName] = Time.frameCount + 1; s_ButtonUp.Remove(buttonName); }
            else { s_ButtonUp[buttonName] = Time.frameCount + 1; s_ButtonDown.Remove(buttonName); }
        }

        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        internal static void Reset() { s_PressFrame.Clear(); s_ButtonDown.Clear(); s_ButtonUp.Clear(); s_Axes.Clear(); }

        static bool PressedAt(KeyCode key, int frame) { return s_PressFrame.TryGetValue(key, out int f) && f == frame; }

        public static bool GetKey(KeyCode key) { return PressedAt(key, Time.frameCount); }
        public static bool GetKeyDown(KeyCode key) { return PressedAt(key, Time.frameCount); }
        public static bool GetKeyUp(KeyCode key) { return PressedAt(key, Time.frameCount - 1); }

        // A key pressed this frame, or a gamepad button held: a joystick's buttons are keys.
        public static bool anyKey
        {
            get
            {
                foreach (KeyValuePair<KeyCode, int> kv in s_PressFrame)
                {
                    if (kv.Value == Time.frameCount) return true;
                }
                foreach (KeyValuePair<string, int> kv in s_ButtonDown)
                {
                    if (kv.Value <= Time.frameCount) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This is the same as anyKey, so a held gamepad button counts on every frame. In Unity,
        /// anyKeyDown is true only in the frame a press begins.
        /// </summary>
        public static bool anyKeyDown { get { return anyKey; } }

        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static bool GetButton(string buttonName) { return s_ButtonDown.TryGetValue(buttonName, out int f) && f <= Time.frameCount; }
        public static bool GetButtonDown(string buttonName) { return s_ButtonDown.TryGetValue(buttonName, out int f) && f == Time.frameCount; }
        public static bool GetButtonUp(string buttonName) { return s_ButtonUp.TryGetValue(buttonName, out int f) && f == Time.frameCount; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>
        /// The mouse never moves here, there are never touches, and no joystick names are reported.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static string[] GetJoystickNames() { return new string[0]; }
    }

    // Android bridge: inert here (no Java runtime); calls return default values.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Set<T>(string fieldName, T val) { }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
