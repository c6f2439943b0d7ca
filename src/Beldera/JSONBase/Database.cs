using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace Beldera.JSONBase
{
    /// <summary>
    /// A record of a JSON database, found by its id.
    /// </summary>
    [Serializable]
    public class Storable
    {
        public int id;
    }

    public interface IDatabase
    {
    }

    /// <summary>
    /// Records of one type, read from a JSON text asset in Resources (an array of records).
    /// </summary>
    public class Database<T> : IDatabase where T : Storable, new()
    {
        /// <summary>
        /// A record's field of a base type (a Gesture's conditions and their rules) holds derived
        /// records, named by "$type".
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Converters = JsonUtility.Settings.Converters,
            ContractResolver = JsonUtility.Settings.ContractResolver,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            TypeNameHandling = TypeNameHandling.Auto,
        };

        public Dictionary<int, T> data = new Dictionary<int, T>();
        public UnityEvent onUpdated = new UnityEvent();

        public Database(string resource) : this(resource, null)
        {
        }

        /// <summary>
        /// With an asset, the records are read from that asset in the resource's folder.
        /// </summary>
        public Database(string resource, string asset)
        {
            TextAsset text = Resources.Load<TextAsset>(asset == null ? resource : resource + "/" + asset);
            if (text == null)
            {
                Debug.LogWarningFormat("Database {0} not found in resources", resource);
                return;
            }
            foreach (T record in JsonConvert.DeserializeObject<T[]>(text.text, settings))
            {
                data[record.id] = record;
            }
        }

        public T[] ToArray()
        {
            return data.Values.ToArray();
        }
    }
}
