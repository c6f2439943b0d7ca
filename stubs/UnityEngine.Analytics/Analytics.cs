// Stand-in for Unity Analytics: the events and the user id are kept in memory and logged.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Events are only kept in memory and logged, never sent, and every call answers Ok, unlike
    /// Unity Analytics.
    /// </summary>
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, InvalidData }

    public static class Analytics
    {
        public static string userId { get; private set; }
        public static readonly List<string> events = new List<string>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = customEventName + " " + JsonConvert.SerializeObject(eventData);
            events.Add(line);
            Debug.Log("#analytics# " + line);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult SetUserId(string id)
        {
            userId = id;
            Debug.Log("#analytics# user id " + id);
            return AnalyticsResult.Ok;
        }
    }
}
