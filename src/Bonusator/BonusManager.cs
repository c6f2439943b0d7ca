/*
 * Holds the configured bonuses of a level and looks them up by store id. At game end it checks
 * whether any bonus can be upgraded with the money at hand; if so, it queues a hint and switches
 * the end-game screen variant. Each Bonus pairs a BonusSetup (levels, prices, store product) with
 * an icon, the handler that performs its effect and an optional in-game pickup prefab.
 */
using UnityEngine;
using Bonusator;
using BelderaLogger;

namespace Bonusator
{
    public class BonusManager : Singleton<BonusManager, DestroyOnLoad>
    {
        [SerializeField]
        public Bonus[] bonuses;

        void Start()
        {
            Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<EndGame>(CheckForUpdatableBonus);
        }

        void Update() {

        }

        /// <summary>
        /// Returns the first bonus whose setup has the given storeId; a miss logs a warning and
        /// returns an empty Bonus with null fields rather than null.
        /// </summary>
        public Bonus getBonusById(int id)
        {
            foreach (Bonus bonus in bonuses)
            {
                if (bonus.bonus != null && bonus.bonus.storeId == id)
                    return bonus;
            }
            Debug.LogWarning("BONUSATOR: Bonus with id " + id + " not found.");
            return new Bonus();
        }

        public bool isAvaiable(Bonus bonus)
        {
            return bonus.isAvaiable();
        }

        public void action(Bonus bonus)
        {
            bonus.action();
        }

        /// <summary>
        /// #guide# check if any bonus is updatable and if ther is enough money for update
        /// </summary>
        public void CheckForUpdatableBonus()
        {
            CLogger.Log("#guide# Check if bonus is updatable" );
            // Only the first bonus that is both upgradable and affordable triggers the hint; the
            // loop returns right after it, so later bonuses are not checked.
            for (int i = 0; i < bonuses.Length; i++)
            {
                if(bonuses[i].bonus != null && bonuses[i].bonus.Increasable() && bonuses[i].bonus.GetNextPrice() <= Beldera.Money.MoneyManager.GetMoneyAmount())
                {
                    CLogger.LogFormat("#guide# Add variant update bonus {0}.", bonuses[i].bonus.name );
                    Singleton<Levels.LevelLoader, DontDestroyOnLoad>.Instance.AddMessage("menu", "BONUS_UPDATE", -1, "hint", 4);
                    EndGameController.instance.SetVariant("BONUS_UPDATE");
                    return;
                }

                if (bonuses[i].bonus != null)
                    CLogger.LogFormat("#guide# test bonus {0}: {1} {2} {3}", bonuses[i].name, 
                        (bonuses[i].bonus != null), bonuses[i].bonus.Increasable(), bonuses[i].bonus.GetNextPrice() <= Beldera.Money.MoneyManager.GetMoneyAmount());
            }
        }
    }

    [System.Serializable]
    public class Bonus
    {
        public string name;

        public BonusSetup bonus;

        public Sprite icon;

        public BonusHandler handler;

        public AbstractBonusPoint inGameSpawnObject;

        public void action()
        {
            handler.action(this);
        }

        /// <summary>
        /// Lowers the product's storedCount, the same count BonusSetup reads as the upgrade level
        /// for GetLimit, prices and steps.
        /// </summary>
        public void consume(int amount)
        {
            bonus.Product.storedCount -= amount;
        }

        public int getBuyIncrement()
        {
            return bonus.GetNextDeltaIncrement();
        }

        public string getUnit()
        {
            return "Deprecated";
        }

        public int getCount()
        {
            return bonus.Product.storedCount;
        }

        [System.Obsolete("Method1 is deprecated, always returns true. Use product store count or getCount() to determine avaiability")]
        public bool isAvaiable()
        {
            return true;
        }
    }
}
