/*
 * Base class of every bonus effect. Subclasses implement action and may restrict CanBeSpawned,
 * while the base shows or hides a set of UI graphics. On consume, the base lowers the bonus's
 * stored count and asks the scene's BonusButtonConnector to refresh the counts.
 */
using Bonusator;
using UnityEngine;
using UnityEngine.UI;

namespace Bonusator
{
    public abstract class BonusHandler : MonoBehaviour
    {
        protected Bonus info;

        protected BonusButtonConnector connector;

        public Graphic[] graphicsToShow;

        public void showGraphics()
        {
            foreach(Graphic graphic in graphicsToShow)
            {
                graphic.gameObject.SetActive(true);
            }
        }

        public void hideGraphics()
        {
            foreach (Graphic graphic in graphicsToShow)
            {
                graphic.gameObject.SetActive(false);
            }
        }

        void Awake()
        {
            connector = FindObjectOfType<BonusButtonConnector>();
        }

        /// <summary>
        /// Uses the info field, so info must hold the bonus being used before this is called.
        /// </summary>
        protected void consume(int amount)
        {
            info.consume(amount);
            connector.updateCounts();
        }

        public virtual bool CanBeSpawned()
        {
            return true;
        }

        public abstract void action(Bonus info, bool consume = true);
    }
}
