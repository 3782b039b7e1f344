// Part of the headless Unity engine stand-in: Time, Input, Screen, SystemInfo, Application, Debug, PlayerPrefs, Android bridge, Analytics.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.Headless;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// realtimeSinceStartup is not a wall clock in this stub: it only adds up the dt handed to
        /// BeginFrame, unclamped and unscaled. Unity reads real elapsed time.
        /// </summary>
        static float s_Delta, s_Time, s_FixedTime, s_Realtime;
        static bool s_InFixed;
        static int s_Frame;
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
        public static float time => s_InFixed ? s_FixedTime : s_Time;
        public static float realtimeSinceStartup => s_Realtime;
        public static int frameCount => s_Frame;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static float maximumDeltaTime = 1f / 3f;

        internal static void BeginFrame(float dt)
        {
            s_Frame++;
            s_Delta = Math.Min(dt, maximumDeltaTime) * timeScale;
            s_Time += s_Delta;
            s_Realtime += dt;
        }
        internal static void BeginFixed() { s_InFixed = true; s_FixedTime += fixedDeltaTime; }
        internal static void EndFixed() { s_InFixed = false; }
        internal static void Reset()
        {
            s_Delta = s_Time = s_FixedTime = s_Realtime = 0;
            s_Frame = 0; s_InFixed = false;
            timeScale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public static class Input
    {
        public static Vector3 mousePosition => HeadlessInput.s_Mouse;
        public static bool GetMouseButton(int button) => HeadlessInput.s_Held.Contains(button);
        public static bool GetMouseButtonDown(int button) => HeadlessInput.s_Down.Contains(button);
        public static bool GetMouseButtonUp(int button) => HeadlessInput.s_Up.Contains(button);
        public static bool GetKeyDown(KeyCode key) => HeadlessInput.s_KeysDown.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 720x1280 until Engine.SetScreenSize changes it. Unity reports the
        /// device's actual resolution.
        /// </summary>
        internal static int s_Width = 720, s_Height = 1280;
        public static int width => s_Width;
        public static int height => s_Height;
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }
    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

    /// <summary>
    /// Every value here is a constant or comes from the host process, not from the device Unity
    /// would query. One example: processorCount is the host's core count, while the model, GPU and
    /// memory figures are fixed.
    /// </summary>
    public static class SystemInfo
    {
        public static Rendering.CopyTextureSupport copyTextureSupport => Rendering.CopyTextureSupport.Basic;
        public static string deviceModel => "Headless Phone";
        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string deviceUniqueIdentifier
        {
            get
            {
                using var sha = System.Security.Cryptography.SHA1.Create();
                // The id is a SHA-1 of the host machine name and persistentDataPath. It changes
                // when GAME_DATA_DIR points elsewhere. Unity takes it from an identifier the
                // operating system provides.
                var h = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Application.persistentDataPath));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceName => "Null Device";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static string graphicsDeviceVendor => "None";
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "NULL 1.0";
        public static int graphicsMemorySize => 512;
        public static bool graphicsMultiThreaded => false;
        public static int graphicsShaderLevel => 30;
        public static int maxTextureSize => 4096;
        public static NPOTSupport npotSupport => NPOTSupport.Full;
        public static string operatingSystem => "Android OS 8.0.0 / API-26 (headless)";
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Other;
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 2000;
        public static string processorType => "ARMv7 VFPv3 NEON";
        public static int supportedRenderTargetCount => 1;
        public static bool supports2DArrayTextures => false;
        public static bool supports3DTextures => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsAudio => true;
        public static bool supportsComputeShaders => false;
        public static bool supportsCubemapArrayTextures => false;
        public static bool supportsGyroscope => false;
        public static bool supportsImageEffects => false;
        public static bool supportsInstancing => false;
        public static bool supportsLocationService => false;
        public static bool supportsMotionVectors => false;
        public static bool supportsRawShadowDepthSampling => false;
        public static bool supportsRenderToCubemap => false;
        public static bool supportsShadows => false;
        public static bool supportsSparseTextures => false;
        public static bool supportsVibration => true;
        public static int systemMemorySize => 2048;
        public static bool usesReversedZBuffer => false;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Unknown = 42, Hungarian = 18,
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // The folder comes from GAME_DATA_DIR, or falls back to .garden-game in the user
                // profile, and it is created on every read. Unity gives the app's own sandbox
                // folder.
                string d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".garden-game");
                Directory.CreateDirectory(d);
                return d;
            }
        }
        /// <summary>
        /// The platform is Android whatever the host OS is.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string identifier => "com.example.garden";
        public static string version => "1.0.0";
        public static string productName => "Garden";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability
        {
            get
            {
                string n = (Environment.GetEnvironmentVariable("GAME_NETWORK") ?? "").Trim().ToLowerInvariant();
                // Unity reports the device's live connection. Here GAME_NETWORK decides: "none"
                // gives NotReachable, "carrier" gives carrier data, and anything else, including
                // unset, gives the local area network.
                return n == "none" ? NetworkReachability.NotReachable : n == "carrier" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }
        public static bool isPlaying => true;
        public static void Quit() => Engine.RaiseQuit();
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static void Write(LogType type, string msg)
        {
            Engine.RaiseLog(type, msg);
            // Only Error, Exception and Assert reach stderr, unless GAME_LOG is set. The context
            // object is ignored by every overload.
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_LOG")))
                Console.Error.WriteLine("[" + type + "] " + msg);
        }
        static string Str(object o) => o == null ? "Null" : o.ToString();
        public static void Log(object message) => Write(LogType.Log, Str(message));
        public static void Log(object message, Object context) => Write(LogType.Log, Str(message));
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message));
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Str(message));
        public static void LogError(object message) => Write(LogType.Error, Str(message));
        public static void LogError(object message, Object context) => Write(LogType.Error, Str(message));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString());
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception?.ToString());
    }

    /// <summary>Key/value store kept in a file under Application.persistentDataPath (written on every Set and on Save).</summary>
    public static class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static Dictionary<string, (char type, string value)> s_Data;
        static string s_File;

        static Dictionary<string, (char, string)> Data()
        {
            string file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
            if (s_Data != null && s_File == file) return s_Data;
            s_File = file;
            s_Data = new Dictionary<string, (char, string)>();
            if (File.Exists(file))
                foreach (var line in File.ReadAllLines(file))
                {
                    var p = line.Split('\t');
                    if (p.Length == 3 && p[0].Length == 1) s_Data[Uri.UnescapeDataString(p[1])] = (p[0][0], Uri.UnescapeDataString(p[2]));
                }
            return s_Data;
        }
        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in s_Data) sb.Append(kv.Value.type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(kv.Value.value)).Append('\n');
            string tmp = s_File + ".tmp";
            File.WriteAllText(tmp, sb.ToString());
            File.Move(tmp, s_File, true);
        }
        static void Set(string key, char type, string value) { lock (s_Lock) { Data()[key] = (type, value); Write(); } }
        static bool TryGet(string key, char type, out string value)
        {
            lock (s_Lock)
            {
                value = null;
                if (key == null || !Data().TryGetValue(key, out var e) || e.Item1 != type) return false;
                value = e.Item2;
                return true;
            }
        }
        internal static void Unload() { lock (s_Lock) { s_Data = null; s_File = null; } }

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => TryGet(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => TryGet(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => TryGet(key, 's', out var v) ? v : defaultValue;
        public static bool HasKey(string key) { lock (s_Lock) return key != null && Data().ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) { if (key != null && Data().Remove(key)) Write(); } }
        public static void DeleteAll() { lock (s_Lock) { Data().Clear(); Write(); } }
        public static void Save() { lock (s_Lock) { Data(); Write(); } }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_ClassName;
        /// <summary>
        /// The constructor arguments are ignored and no Java object is made. Unity would construct
        /// the Java object through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }
        public void Call(string methodName, params object[] args) => AndroidBridge.Invoke(m_ClassName, methodName, args);
        public T Call<T>(string methodName, params object[] args) => AndroidBridge.Cast<T>(AndroidBridge.Invoke(m_ClassName, methodName, args));
        /// <summary>
        /// Static and instance calls reach the same handler, so a handler cannot tell them apart.
        /// </summary>
        public void CallStatic(string methodName, params object[] args) => AndroidBridge.Invoke(m_ClassName, methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => AndroidBridge.Cast<T>(AndroidBridge.Invoke(m_ClassName, methodName, args));
        /// <summary>
        /// Dispose does nothing, whereas Unity releases the JNI reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNIHelper
    {
        public static bool debug { get; set; }
    }

    namespace Rendering
    {
        public enum GraphicsDeviceType { OpenGLES2 = 8, OpenGLES3 = 11, Null = 4 }
        public enum CopyTextureSupport { None = 0, Basic = 1 }
    }

    namespace Analytics
    {
        public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }
        public static class Analytics
        {
            /// <summary>
            /// Both overloads send nothing and always return Ok, even for a null name or data.
            /// </summary>
            public static AnalyticsResult CustomEvent(string customEventName) => AnalyticsResult.Ok;
            public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Headless
{
    /// <summary>Routes AndroidJavaClass/AndroidJavaObject calls to handlers by Java class name.</summary>
    public static class AndroidBridge
    {
        static readonly ConcurrentDictionary<string, Func<string, object[], object>> s_Handlers = new ConcurrentDictionary<string, Func<string, object[], object>>();
        /// <summary>handler(methodName, args) answers Call/CallStatic on objects of className; unregistered classes are no-ops.</summary>
        public static void Register(string className, Func<string, object[], object> handler) => s_Handlers[className] = handler;
        public static void Unregister(string className) => s_Handlers.TryRemove(className, out _);
        public static object Invoke(string className, string method, object[] args)
        {
            if (className != null && s_Handlers.TryGetValue(className, out var h)) return h(method, args ?? new object[0]);
            Debug.Log("AndroidJava " + className + "." + method + " (no handler)");
            return null;
        }
        internal static T Cast<T>(object r)
        {
            if (r is T t) return t;
            if (r == null) return default;
            return (T)Convert.ChangeType(r, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Host input: mouse position/buttons and key presses, applied at the start of the next Tick(s).</summary>
    public static class HeadlessInput
    {
        internal static Vector3 s_Mouse;
        internal static readonly HashSet<int> s_Held = new HashSet<int>(), s_Down = new HashSet<int>(), s_Up = new HashSet<int>();
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly List<List<Action>> s_Frames = new List<List<Action>>();

        static void At(int frame, Action a)
        {
            lock (s_Frames)
            {
                while (s_Frames.Count <= frame) s_Frames.Add(new List<Action>());
                s_Frames[frame].Add(a);
            }
        }
        /// <summary>Moves the mouse now (Input.mousePosition).</summary>
        public static void SetMousePosition(float x, float y) => s_Mouse = new Vector3(x, y, 0);
        /// <summary>Button goes down during the next Tick and stays held.</summary>
        public static void PressMouse(int button = 0) => At(0, () => { s_Held.Add(button); s_Down.Add(button); });
        /// <summary>Button goes up during the next Tick.</summary>
        public static void ReleaseMouse(int button = 0) => At(0, () => { s_Held.Remove(button); s_Up.Add(button); });
        /// <summary>Click at a screen point: down during the next Tick, up during the one after (pointer handlers,
        /// Button.onClick, Input.GetMouseButtonDown/Up all see it).</summary>
        public static void Click(float x, float y, int button = 0)
        {
            At(0, () => { s_Mouse = new Vector3(x, y, 0); s_Held.Add(button); s_Down.Add(button); });
            At(1, () => { s_Mouse = new Vector3(x, y, 0); s_Held.Remove(button); s_Up.Add(button); });
        }
        /// <summary>Drag with the button held from one point to another over `frames` Ticks (down, moves, up).</summary>
        public static void Drag(Vector2 from, Vector2 to, int frames = 10, int button = 0)
        {
            frames = Math.Max(1, frames);
            At(0, () => { s_Mouse = from; s_Held.Add(button); s_Down.Add(button); });
            for (int i = 1; i <= frames; i++) { Vector2 p = Vector2.Lerp(from, to, i / (float)frames); At(i, () => s_Mouse = p); }
            At(frames + 1, () => { s_Mouse = to; s_Held.Remove(button); s_Up.Add(button); });
        }
        /// <summary>Key is down (GetKeyDown) during the next Tick only.</summary>
        public static void PressKey(KeyCode key) => At(0, () => s_KeysDown.Add(key));
        /// <summary>True while queued input events are still waiting for Ticks.</summary>
        public static bool Pending { get { lock (s_Frames) return s_Frames.Count > 0; } }

        internal static void BeginFrame()
        {
            List<Action> now = null;
            lock (s_Frames) { if (s_Frames.Count > 0) { now = s_Frames[0]; s_Frames.RemoveAt(0); } }
            if (now != null) foreach (var a in now) a();
        }
        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); s_KeysDown.Clear(); }
        internal static void Reset() { lock (s_Frames) s_Frames.Clear(); s_Held.Clear(); EndFrame(); s_Mouse = Vector3.zero; }
    }

    public static partial class Engine
    {
        /// <summary>Every Debug.Log*/LogException (type, message), before it is printed.</summary>
        public static event Action<LogType, string> LogReceived;
        internal static void RaiseLog(LogType type, string msg) => LogReceived?.Invoke(type, msg);
        /// <summary>Screen.width/height (default 720x1280).</summary>
        public static void SetScreenSize(int width, int height) { Screen.s_Width = width; Screen.s_Height = height; }
    }
}
