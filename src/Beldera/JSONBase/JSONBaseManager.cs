/*
 * Caches one database per element type and resource name in a static dictionary, so repeated
 * requests share one instance. Lookup and creation happen under a lock. The first request for a
 * key builds the database, optionally from a named asset, and later requests return the cached
 * one. reset drops the cache so that later calls construct fresh databases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using BelderaLogger;

namespace Beldera.JSONBase
{
    public class JSONBaseManager
    {
        private static object databaseLock = new object();
        public static bool saved = true;
        public static bool reloadWindow = false;
        private static Dictionary<DbId, IDatabase> databases = new Dictionary<DbId, IDatabase>();

        private static bool isPlaying = false;

        public static int Count
        {
            get { return databases.Count; }
        }

        /// <summary>
        /// Cache key for type plus resource. The dictionary is created without a comparer, so keys
        /// match through the struct's default field-by-field equality on type and resource.
        /// </summary>
        private struct DbId : IEqualityComparer<DbId>
        {
            public Type type;
            public string resource;

            public DbId(Type type, string resource)
            {
                this.type = type;
                this.resource = resource;
            }

            public bool Equals(DbId x, DbId y)
            {
                return x.type == y.type && x.resource.Equals(y.resource);
            }

            public int GetHashCode(DbId obj)
            {
                return obj.resource.GetHashCode() + obj.type.GetHashCode();
            }
        }

        public static Database<T> getDatabase<T>() where T : Storable, new()
        {
            // The resource name defaults to the type's simple name, so a type named Weapon uses
            // resource Weapon.
            string resource = typeof(T).Name;

            return getDatabase<T>(resource);
        }

        public static void reset()
        {
            CLogger.LogFormat<JSONBaseManager>("Reseting databases");
            // Replaces the dictionary instead of clearing it, so databases already handed out keep
            // working but are no longer shared.
            databases = new Dictionary<DbId, IDatabase>();
        }

        public static string getDefName(System.Type type)
        {
            return type.Name;
        }

        public static Database<T> getDatabase<T>(string resource, string asset = null) where T : Storable, new()
        {
            Type type = typeof(T);
            lock (databaseLock)
            {
                // Rebuilds the cache if the field was set to null.
                if (databases == null)
                {
                    databases = new Dictionary<DbId, IDatabase>();
                }
                if (databases.ContainsKey(new DbId(type, resource)))
                {
                    // A cached database for the same key is returned even when a different asset
                    // is passed.
                    return (Database<T>)databases[new DbId(type, resource)];
                }
                Database<T> db;

                if (asset != null)
                {
                    db = new Database<T>(resource, asset);
                }
                else
                {
                    db = new Database<T>(resource);
                }
                databases.Add(new DbId(type, resource), db);
            }

            return (Database<T>)databases[new DbId(type, resource)];
        }
    }
}
