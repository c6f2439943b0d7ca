using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Levels
{
    /// <summary>
    /// Loads a scene in the background, showing its progress in fillProgress, and keeps the
    /// messages that a scene leaves for the next one to show (e.g. hints for the menu).
    /// </summary>
    public class LevelLoader : Singleton<LevelLoader, DontDestroyOnLoad>
    {
        public class Message
        {
            public string scene, key, kind;
            public int value, priority;
        }

        public Image fillProgress;
        public List<Message> messages = new List<Message>();

        public void loadLevel(string name)
        {
            StartCoroutine(Load(name));
        }

        private IEnumerator Load(string name)
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(name);
            while (!operation.isDone)
            {
                if (fillProgress != null)
                {
                    fillProgress.fillAmount = operation.progress;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Leaves a message for the given scene; a message of the same key replaces the older one.
        /// </summary>
        public void AddMessage(string scene, string key, int value, string kind, int priority)
        {
            messages.RemoveAll(m => m.scene == scene && m.key == key);
            messages.Add(new Message { scene = scene, key = key, value = value, kind = kind, priority = priority });
            Debug.LogFormat("Message {0} ({1}) for scene {2}", key, value, scene);
        }
    }
}
