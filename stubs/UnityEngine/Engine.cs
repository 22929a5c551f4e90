// Stand-in for Unity's engine services (Debug, Application, Screen, attributes, value types): only
// the members that CoreKit calls, settable where a host plays Unity's part. It is not Unity.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        /// <summary>
        /// This is always true here; Unity gives false in a release player build.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(LogType.Log, message);

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

        /// <summary>Prints the line and raises Application.logMessageReceivedThreaded, as Unity does.</summary>
        static void Write(LogType type, object message, string stackTrace = null)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
            Application.RaiseLog(text, stackTrace ?? (type == LogType.Log ? "" : new System.Diagnostics.StackTrace(2).ToString()), type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        public static string persistentDataPath { get; set; }

        public static string streamingAssetsPath { get; set; }

        public static bool isEditor => false;

        /// <summary>Set once the program asked to quit; the host decides what follows.</summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>
        /// This only records the request; Unity closes the player, and ignores the call in the
        /// editor.
        /// </summary>
        public static void Quit() => quitRequested = true;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) =>
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's Screen.width and height are read-only and come from the display; here they are
        /// settable and start at 1920 by 1080.
        /// </summary>
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad,
        BeforeSceneLoad
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        /// <summary>
        /// The load type is dropped here; Unity keeps it in the attribute's loadType property.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Canvas : Behaviour
    {
    }

    public class Texture2D : Object
    {
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
    }
}
