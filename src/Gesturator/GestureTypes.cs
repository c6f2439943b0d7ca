using System;

namespace Gesturator
{
    /// <summary>
    /// Where a drawn gesture is: nothing drawn, being drawn, or released.
    /// </summary>
    public enum GestPhase
    {
        NONE,
        DRAW,
        END
    }

    /// <summary>
    /// A runner position the gesture rules are checked at: its animator state, step and height.
    /// </summary>
    [Serializable]
    public class CheckPosition
    {
        public int stateHash;
        public int step;
        public int height;

        public CheckPosition(int stateHash, int step, int height)
        {
            this.stateHash = stateHash;
            this.step = step;
            this.height = height;
        }
    }

    public enum TrueFalse
    {
        equal,
        notEqual
    }
}
