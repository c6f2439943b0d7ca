/*
 * Wraps Unity's Debug logging in static methods, with a shared instance made lazily for
 * debugModeLog. The generic overloads prefix the message with a type name through Tag, so the
 * lines about one class can be filtered by it.
 */
using UnityEngine;

namespace BelderaLogger
{
    /// <summary>
    /// The game's logger: every message goes through Debug. The generic forms tag the message with
    /// the name of the class it is about.
    /// </summary>
    public class CLogger
    {
        private static CLogger instance;
        public static CLogger Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CLogger();
                }
                return instance;
            }
        }

        /// <summary>Error details are logged in debug builds.</summary>
        public bool debugModeLog()
        {
            // Debug.isDebugBuild is true in the editor and in development builds.
            return Debug.isDebugBuild;
        }

        private static string Tag<T>(string message)
        {
            // For example, Tag<MoneyManager>("saved") gives "#MoneyManager# saved".
            return string.Format("#{0}# {1}", typeof(T).Name, message);
        }

        public static void Log(string message) { Debug.Log(message); }
        public static void Log<T>(string message) { Debug.Log(Tag<T>(message)); }
        public static void LogFormat(string format, params object[] args) { Debug.LogFormat(format, args); }
        /// <summary>
        /// The arguments are formatted before the tag is added, so the tag never passes through
        /// string.Format; a format with more placeholders than arguments throws FormatException.
        /// </summary>
        public static void LogFormat<T>(string format, params object[] args) { Debug.Log(Tag<T>(string.Format(format, args))); }
        public static void LogWarning(string message) { Debug.LogWarning(message); }
        public static void LogWarning<T>(string message) { Debug.LogWarning(Tag<T>(message)); }
        public static void LogWarningFormat(string format, params object[] args) { Debug.LogWarningFormat(format, args); }
        public static void LogWarningFormat<T>(string format, params object[] args) { Debug.LogWarning(Tag<T>(string.Format(format, args))); }
        public static void LogError(string message) { Debug.LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { Debug.LogErrorFormat(format, args); }
    }
}
