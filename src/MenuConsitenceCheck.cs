/*
 * On start, a player still at level 1 gets TOTAL_SCORE set just past the level 2 threshold, and
 * money raised to at least minMoneyOnStart.
 */
using Beldera.Money;
using Beldera.Tetrun;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using System.Collections.Generic;
using UnityEngine;

public class MenuConsitenceCheck : MonoBehaviour
{
    public int minMoneyOnStart = 500;

    public void Start()
    {
        if(Info.GetLevel() == 1)
        {
            LocalUser user = GameserverManager.LocalUser;

            Dictionary<string, int> statistics = new Dictionary<string, int>();
            // GetLevelScoreLimit(2) is 2000, so the stored 2001 makes CalculateLevel return 2.
            statistics.Add("TOTAL_SCORE", Info.GetLevelScoreLimit(2) + 1);
            user.UpdateStatistics(statistics);

            if(MoneyManager.GetMoneyAmount() < minMoneyOnStart)
            {
                MoneyManager.SetForceMoney(minMoneyOnStart);
            }
        }
    }
}
