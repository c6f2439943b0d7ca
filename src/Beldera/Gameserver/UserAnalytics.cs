/*
 * Sets the Unity Analytics user id to the local user id on the first sign-in event, from any
 * platform, that this component receives; it listens from Start until OnDestroy.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

namespace Beldera.Gameserver
{
    public class UserAnalytics : MonoBehaviour
    {
        bool onceDataSent = false;

        public void Start()
        {
            GameserverManager.OnSignedIn += SendStats;
        }

        public void OnDestroy()
        {
            GameserverManager.OnSignedIn -= SendStats;
        }

        public void SendStats(Platform platform)
        {
            if (onceDataSent == false)
            {
                Analytics.SetUserId(GameserverManager.LocalUser.id);
                onceDataSent = true;
            }
        }
    }
}
