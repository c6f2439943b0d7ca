/*
 * Gives UI events one entry point that forwards perform requests to every registered guide manager
 * and logs an error when none exists. Each manager then decides for itself whether the request
 * applies, for example by matching the step name against its active step.
 */
using UnityEngine;

namespace Beldera.Guide
{
    public class GuideOperations : MonoBehaviour
    {
        public void PerfowmActual()
        {
            if (GuideManager.instances.Count == 0)
            {
                Debug.LogError("GuideManager not found in scene.");
            }
            else
            {
                for (int i = 0; i < GuideManager.instances.Count; i++)
                {
                    GuideManager.instances[i].PerformActual();
                }
            }
        }

        public void PerformStep(string name)
        {
            if (GuideManager.instances.Count == 0)
            {
                Debug.LogError("GuideManager not found in scene.");
            }
            else
            {
                for (int i = 0; i < GuideManager.instances.Count; i++)
                {
                    GuideManager.instances[i].PerformStep(name);
                }
            }
        }
    }
}
