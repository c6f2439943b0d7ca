/*
 * Keeps the coin balance as an int under the "money" key of PersistData; with nothing stored it
 * reads 0.
 */
using Beldera.Persist;

namespace Beldera.Money
{
    /// <summary>
    /// The player's coins, kept through PersistData.
    /// </summary>
    public static class MoneyManager
    {
        public const string MoneyKey = "money";

        public static int GetMoneyAmount()
        {
            return PersistData.Instance.Get<int>(MoneyKey);
        }

        /// <summary>
        /// A negative amount takes coins away; with save false, PlayerPrefs.Save is skipped, but
        /// the key's subscribers still hear of the change.
        /// </summary>
        public static void addCoins(int amount, bool save)
        {
            PersistData.Instance.Set(MoneyKey, GetMoneyAmount() + amount, save);
        }

        public static void SetForceMoney(int amount)
        {
            PersistData.Instance.Set(MoneyKey, amount);
        }
    }
}
