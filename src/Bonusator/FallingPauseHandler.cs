/*
 * Pauses terrain generation for a countdown whose length is the bonus's next step increment, and
 * turns generation back on when the countdown ends. Unlike most handlers, it consumes that
 * increment's amount rather than one unit.
 */
using UnityEngine;

namespace Bonusator
{
    public class FallingPauseHandler : BonusHandler
    {
        public GuiCountdown countdown;

        private void Start()
        {
            countdown = FindObjectOfType<GuiCountdown>();
        }

        public override void action(Bonus info, bool consume = true)
        {
            this.info = info;
            Singleton<Level, DestroyOnLoad>.Instance.terrain.generate = false;
            countdown.startCountdown(info.getBuyIncrement(), "FALLING PAUSED", end);
            if (consume)
            {
                this.consume(info.getBuyIncrement());
            }
        }

        public void end()
        {
            Singleton<Level, DestroyOnLoad>.Instance.terrain.generate = true;
        }
    }
}
