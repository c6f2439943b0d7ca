using System.Collections.Generic;

namespace Levels
{
    /// <summary>
    /// Keeps the messages that a scene shows when it is loaded next.
    /// </summary>
    public class LevelLoader : Singleton<LevelLoader, DontDestroyOnLoad>
    {
        public class Message
        {
            public string scene, key, kind;
            public int value, priority;
        }

        public List<Message> messages = new List<Message>();

        public void AddMessage(string scene, string key, int value, string kind, int priority)
        {
            messages.Add(new Message { scene = scene, key = key, value = value, kind = kind, priority = priority });
        }
    }
}
