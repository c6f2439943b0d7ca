/*
 * Gating checks for guide steps, each reporting a bool from Result: one compares the current money
 * amount against a threshold, and the composite passes only when every child condition passes,
 * stopping at the first one that fails.
 */
using UnityEngine;
using Beldera.Money;

namespace Beldera.Guide
{
    public abstract class GuideCondition : MonoBehaviour
    {
        public abstract bool Result();
    }

    public class MinMoneyCondition : GuideCondition
    {
        public int minMoneyToContinue;

        public override bool Result()
        {
            return MoneyManager.GetMoneyAmount() >= minMoneyToContinue;
        }
    }

    [System.Serializable]
    public class MultiCondition : GuideCondition
    {
        public GuideCondition[] conditions;

        public override bool Result()
        {
            // An empty conditions array makes the composite return true.
            for (int i = 0; i < conditions.Length; i++)
            {
                if (!conditions[i].Result())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
