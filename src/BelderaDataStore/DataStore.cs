/*
 * Wraps PlayerPrefs with a lazily made shared instance and a static list of per-key listeners.
 * SetFloat and SetString write the value, then call Updated, which runs each listener registered
 * for that exact key. Reads notify nobody. AddListenerUpdated returns the UpdateAction that
 * RemoveListenerUpdated needs to detach it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelderaDataStore
{
    /// <summary>
    /// A listener of one key, as returned by AddListenerUpdated.
    /// </summary>
    public class UpdateAction
    {
        public Action action;
        public string key;
    }

    /// <summary>
    /// Settings values kept in PlayerPrefs; listeners of a key hear each change.
    /// </summary>
    public class DataStore
    {
        private static DataStore instance;
        public static DataStore Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataStore();
                }
                return instance;
            }
        }

        private static readonly List<UpdateAction> listeners = new List<UpdateAction>();

        public static UpdateAction AddListenerUpdated(Action action, string key)
        {
            var listener = new UpdateAction { action = action, key = key };
            listeners.Add(listener);
            return listener;
        }

        public static void RemoveListenerUpdated(UpdateAction listener)
        {
            // Removes by reference, so the UpdateAction that AddListenerUpdated returned must be
            // passed; removing it a second time does nothing.
            listeners.Remove(listener);
        }

        public float GetFloat(string key)
        {
            // A missing key reads as 0, as PlayerPrefs.GetFloat gives by default.
            return PlayerPrefs.GetFloat(key);
        }

        public void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
            Updated(key);
        }

        public string GetString(string key)
        {
            return PlayerPrefs.GetString(key);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            Updated(key);
        }

        private static void Updated(string key)
        {
            // The loop runs over a copy, so a listener can add or remove listeners while it is
            // being called without breaking the iteration.
            foreach (UpdateAction listener in listeners.ToArray())
            {
                if (listener.key == key)
                {
                    listener.action();
                }
            }
        }
    }
}
