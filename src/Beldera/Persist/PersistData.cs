using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Beldera.Persist
{
    /// <summary>
    /// Where a change of a persisted value came from.
    /// </summary>
    public enum Source
    {
        UserChange,
        Server
    }

    /// <summary>
    /// The player's persisted values (kept in PlayerPrefs as JSON); subscribers of a key hear each
    /// change with its Source.
    /// </summary>
    public class PersistData : Singleton<PersistData, DontDestroyOnLoad>
    {
        private const string Prefix = "persist_";

        private static readonly Dictionary<string, List<Action<Source>>> subscribers = new Dictionary<string, List<Action<Source>>>();

        public T Get<T>(string key, T def = default(T))
        {
            if (!PlayerPrefs.HasKey(Prefix + key))
            {
                return def;
            }
            return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(Prefix + key));
        }

        /// <summary>
        /// Stores the value; with notify the key's subscribers hear of it with the given source.
        /// </summary>
        public void Set<T>(string key, T value, bool save = true, Source source = Source.UserChange, bool notify = true)
        {
            PlayerPrefs.SetString(Prefix + key, JsonConvert.SerializeObject(value));
            if (save)
            {
                PlayerPrefs.Save();
            }
            List<Action<Source>> list;
            if (notify && subscribers.TryGetValue(key, out list))
            {
                foreach (Action<Source> action in list.ToArray())
                {
                    action(source);
                }
            }
        }

        public void Subscribe(Action<Source> action, params string[] keys)
        {
            foreach (string key in keys)
            {
                List<Action<Source>> list;
                if (!subscribers.TryGetValue(key, out list))
                {
                    list = new List<Action<Source>>();
                    subscribers[key] = list;
                }
                list.Add(action);
            }
        }

        public static void Unsubscribe(string key, Action<Source> action)
        {
            List<Action<Source>> list;
            if (subscribers.TryGetValue(key, out list))
            {
                list.Remove(action);
            }
        }
    }
}
