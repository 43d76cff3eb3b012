// Stand-in for the Unity engine's Time, Debug, Application, coroutine yields and AsyncOperation, read from the engine loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Time
    {
        // Inside FixedUpdate, deltaTime is the fixed step, as in the engine.
        public static float deltaTime { get { return Engine.inFixedStep ? Engine.fixedDeltaTime : Engine.deltaTime; } }
        public static float fixedDeltaTime { get { return Engine.fixedDeltaTime; } set { Engine.fixedDeltaTime = value; } }
        public static float time { get { return Engine.inFixedStep ? Engine.fixedTime : Engine.time; } }
        public static float fixedTime { get { return Engine.fixedTime; } }
        public static float unscaledDeltaTime { get { return Engine.unscaledDeltaTime; } }
        public static float unscaledTime { get { return Engine.unscaledTime; } }
        /// <summary>
        /// This reads the same value as unscaledTime. In Unity, realtimeSinceStartup is the real
        /// clock and moves on within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return Engine.unscaledTime; } }
        public static float timeSinceLevelLoad { get { return Engine.time - Engine.levelLoadTime; } }
        public static int frameCount { get { return Engine.frameCount; } }
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace)
        {
            Console.WriteLine(type == LogType.Log ? message : type == LogType.Exception ? type + ": " + message + "\n" + stackTrace : type + ": " + message);
            Application.Raise(message, stackTrace, type);
        }

        public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null", ""); }
        /// <summary>
        /// The context argument is ignored. Unity uses it to highlight the object in the editor
        /// when the message is selected.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null", ""); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null", Environment.StackTrace); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        /// <summary>
        /// The empty body draws nothing. Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Raise(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying { get { return true; } }

        /// <summary>Where PlayerPrefs are kept; the host may point it elsewhere before the first read.</summary>
        public static string persistentDataPath { get; set; } =
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d");

        public static void Quit() { Engine.Quit(); }

        // Nothing is opened on this host: the address is logged.
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        // The player settings' default, as no build settings exist here.
        public static string bundleIdentifier { get; set; } = "com.Company.ProductName";

        /// <summary>
        /// This is always false here, because platform gives only the Windows, macOS or Linux
        /// player.
        /// </summary>
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        // The machine's language, as the engine reads it from the system.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                while (!c.IsNeutralCulture && !Equals(c.Parent, CultureInfo.InvariantCulture) && c.Parent != c) c = c.Parent;
                SystemLanguage lang;
                return Enum.TryParse(c.EnglishName, out lang) ? lang : SystemLanguage.Unknown;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float waitStart;
        internal int lastFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Runs inside a coroutine as a nested routine: it waits a frame at a time while keepWaiting holds.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    // Real time, so it runs on while timeScale is 0.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress only jumps from 0 to 1. Unity reports values in between while the operation
        /// runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}
