/*
 * Stand-in for the Unity engine's Application, Screen, Time, Debug and Android bridge (plain, no
 * rendering). The player is an Android phone: persistentDataPath is a folder (environment
 * variable PERSISTENT_DATA_PATH, else ./data), OpenURL and Android Java calls are printed, Quit
 * ends the host's loop, and the time is the loop's virtual time.
 */
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34
    }

    public class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        private const string AdvertisingIdFile = "advertising_id";

        /// <summary>PERSISTENT_DATA_PATH (read at each access), else "data" under the current
        /// directory; the folder is created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string version
        {
            get { return "1.0.0"; }
        }

        public static string productName
        {
            get { return "Tower"; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>Sets EngineLoop.QuitRequested and broadcasts OnApplicationQuit.</summary>
        public static void Quit()
        {
            EngineLoop.RequestQuit();
        }

        /// <summary>Answers on the next frame with an id made once per data folder, tracking
        /// enabled and no error.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            EngineLoop.InvokeNextFrame(() =>
            {
                string file = Path.Combine(persistentDataPath, AdvertisingIdFile);
                string id = File.Exists(file) ? File.ReadAllText(file).Trim() : string.Empty;
                if (id.Length == 0)
                {
                    id = Guid.NewGuid().ToString();
                    File.WriteAllText(file, id);
                }
                if (delegateMethod != null)
                {
                    delegateMethod(id, true, string.Empty);
                }
            });
            return true;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public class Screen
    {
        public static float dpi
        {
            get { return 320f; }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>The loop's virtual time: every frame lasts EngineLoop.FrameTime.</summary>
    public class Time
    {
        public static float deltaTime
        {
            get { return EngineLoop.FrameTime; }
        }
    }

    /// <summary>Prints to standard output; the context object is ignored.</summary>
    public class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        internal static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        internal static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public class AndroidJavaClass : IDisposable
    {
        private readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        /// <summary>Prints "AndroidJavaClass class.method(args)".</summary>
        public void CallStatic(string methodName, params object[] args)
        {
            string arguments = args == null ? string.Empty : string.Join(", ", args);
            Console.WriteLine("AndroidJavaClass " + className + "." + methodName + "(" + arguments + ")");
        }

        /// <summary>Holds no Java reference, so there is nothing to release.</summary>
        public void Dispose()
        {
        }
    }
}
