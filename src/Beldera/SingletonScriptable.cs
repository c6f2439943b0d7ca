/*
 * Gives each ScriptableObject subclass one shared, lazily loaded instance. The first read of
 * Instance builds a resource path from the type name and loads that asset from Resources, then
 * caches it in a static field that is separate for each closed generic type.
 */
using UnityEngine;

namespace Beldera
{
    public abstract class SingletonScriptable<T> : ScriptableObject, ISingletonScriptable
    where T : ScriptableObject
    {
        /// <summary>
        /// Returns game config scriptable object directory path
        /// </summary>
        /// <typeparam name="V"></typeparam>
        /// <returns></returns>
        public static string GetPath<V>()
        {
            var type = typeof(V);
            // Puts an underscore before every capital letter, so a type named GameConfig becomes
            // _Game_Config and the returned path is CONFIG_GAME_CONFIG.
            var snakeCaseTypeName = System.Text.RegularExpressions.Regex.Replace(type.Name, @"([A-Z])", "_$0");
            return string.Concat("CONFIG", snakeCaseTypeName.ToUpper());
        }

        private static T _instance;
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    var path = GetPath<T>();
                    _instance = Resources.Load<T>(path);
                    // When no asset exists at that path, an empty in-memory instance is created
                    // and cached, so later reads return it without logging again.
                    if (_instance == null)
                    {
                        _instance = CreateInstance<T>();
                        Debug.LogError("Missing Singleton scriptable object");
                    }
                }
                return _instance;
            }
        }
        protected SingletonScriptable()
        {
        }
    }
}
