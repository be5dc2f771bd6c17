// Stand-in for Unity's core statics and attributes: Time (the engine's game clock), Debug (prints to
// the console and never fails a run), Application, Screen, SleepTimeout, and the inspector attributes.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Here this follows the game clock, which moves a fixed step each frame, so unlike Unity's
        /// it never shows the real time that has passed since startup.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string text, string stackTrace = "")
        {
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Report(text, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString());

        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString());

        public static void LogError(object message) => Write(LogType.Error, message?.ToString());

        /// <summary>Prints the exception with the place it was thrown.</summary>
        public static void LogException(Exception exception)
        {
            string where = exception.StackTrace?.Split('\n')[0].Trim();
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (where != null ? " (" + where + ")" : ""), exception.StackTrace);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Report(string text, string stackTrace, LogType type) => logMessageReceived?.Invoke(text, stackTrace, type);

        /// <summary>The first commit's Assets folder: STANDIN_DATA_PATH, else found above the running program.</summary>
        public static string dataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("STANDIN_DATA_PATH");
                if (!string.IsNullOrEmpty(path)) return path;
                for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    string assets = Path.Combine(dir.FullName, "src", "Zaltanix", "Assets");
                    if (Directory.Exists(assets)) return assets;
                }
                return Path.Combine(Directory.GetCurrentDirectory(), "src", "Zaltanix", "Assets");
            }
        }

        /// <summary>STANDIN_PERSISTENT_DATA_PATH, else a folder under the user's local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("STANDIN_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "standin-player");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Sends OnApplicationQuit to the active behaviours, then ends the program's run.</summary>
        public static void Quit() => Engine.Quit();

        /// <summary>The system the player runs on.</summary>
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>The project's version is in its settings, which the first commit lacks.</summary>
        public static string version => "1.0";

        /// <summary>Opens nothing: the URL is recorded and printed (UnityEngine.StandIn.Device).</summary>
        public static void OpenURL(string url) => Device.Record("OpenURL " + url);
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>A phone held upright, 1080 by 1920 pixels, unless the program sets another size (the engine's reset brings this one back).</summary>
        public static int width { get; private set; } = 1080;

        public static int height { get; private set; } = 1920;

        /// <summary>
        /// The fullscreen argument is ignored in this stub, unlike Unity, where it sets the window
        /// mode; only the reported width and height change.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This stub gives a fixed text built from the operating system, where Unity reports the
        /// model of the device.
        /// </summary>
        public static string deviceModel => "Stand-in player (" + Environment.OSVersion.Platform + ")";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
