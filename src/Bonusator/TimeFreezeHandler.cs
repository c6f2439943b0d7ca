/*
 * Freezes the falling terrain for a countdown of the bonus's next step increment. action stops
 * terrain speed, gives every piece whose stay flag is false the scene's transparent material,
 * disables LifeControl and starts the countdown. end reverses each of these steps.
 */
using UnityEngine;

namespace Bonusator
{
    /// <summary>
    /// Bonus, which freezes time for a given amount of seconds
    /// </summary>
    public class TimeFreezeHandler : BonusHandler
    {
        public GuiCountdown countdown;

        public LifeControl lifeControl;
        public TerrainGenerator terrain;

        private void Start()
        {
            countdown = FindObjectOfType<GuiCountdown>();
            lifeControl = FindObjectOfType<LifeControl>();
            terrain = FindObjectOfType<TerrainGenerator>();
        }

        public override void action(Bonus info, bool consume = true)
        {
            this.info = info;
            setCubesVisibility();
            TimeScaler.setTerrainSpeed(0);
            countdown.startCountdown(info.getBuyIncrement(), "TIME FREEZED", end);
            lifeControl.enabled = false;
            if (consume)
            {
                // Consumes as many units as the countdown length, not one.
                this.consume(info.getBuyIncrement());
            }
        }

        private void setCubesVisibility()
        {
            for (int i = 0; i < terrain.handlers.Count; i++)
            {
                // Null entries in handlers are skipped, and pieces with stay set keep their
                // material.
                if (terrain.handlers[i] != null)
                {
                    if (!terrain.handlers[i].stay)
                    {
                        terrain.handlers[i].setMaterial(Singleton<SceneSet, DestroyOnLoad>.Instance.actualScene.getTransparentMaterial());
                    }
                }
            }
            terrain.ScanTerrain();
        }

        public void end()
        {
            TimeScaler.setTerrainSpeed(1);
            lifeControl.enabled = true;
            // Restores the normal material only on pieces whose stay flag is false at this moment.
            for (int i = 0; i < terrain.handlers.Count; i++)
            {
                if (terrain.handlers[i] != null)
                {
                    if (!terrain.handlers[i].stay)
                    {
                        terrain.handlers[i].setMaterial(Singleton<SceneSet, DestroyOnLoad>.Instance.actualScene.getMaterial());
                    }
                }
            }
        }
    }
}
