using UnityEngine;

namespace Beldera
{
    /// <summary>
    /// A setup component held once in the scene; the instance registers itself in _instance.
    /// </summary>
    public class PrefabSetup<T> : MonoBehaviour where T : PrefabSetup<T>
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
