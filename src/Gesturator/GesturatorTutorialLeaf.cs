/*
 * Tutorial leaf gesture node that reports every gesture as allowed.
 */
using BelderaLogger;
using ValueAnimator;

namespace Gesturator {
public class GesturatorTutorialLeaf : GesturatorLeaf {

    public override bool isAllowed() {
        return true;
    }
}
}
