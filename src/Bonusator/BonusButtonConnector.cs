using TMPro;
using UnityEngine;

namespace Bonusator
{
    /// <summary>
    /// Shows beside each bonus button how many of its bonus the player holds.
    /// </summary>
    public class BonusButtonConnector : MonoBehaviour
    {
        public int[] bonusIds;
        public TMP_Text[] counts;

        public void updateCounts()
        {
            for (int i = 0; i < bonusIds.Length; i++)
            {
                counts[i].text = Singleton<BonusManager, DestroyOnLoad>.Instance.getBonusById(bonusIds[i]).getCount().ToString();
            }
        }
    }
}
