/*
 * A tutorial gesture root that allows every gesture and takes its pointer position from a
 * RectTransform. Start loads all gestures from the database into the shared array, scales the
 * root, assigns itself to gesturator, and resets the leaves. It then computes point size and hooks
 * that computation to scaler changes. end finishes the gesture once: it walks the gesture leaves
 * to settle actualGesture and fades the leaves and itself to translucent white.
 */
using UnityEngine;
using Beldera.Gui;
using BelderaLogger;
using ValueAnimator;
using BelderaDataStore;
using Beldera.JSONBase;

namespace Gesturator {
public class GesturatorTutorialRoot : GesturatorRoot {

    public RectTransform mousePosition;


    public override bool isAllowed() {
        return true;
    }

    public override Vector2 getMousePosition() {
        return mousePosition.position;
    }

    // Use this for initialization
    void Start () {
			GesturatorRoot.gestures = JSONBaseManager.getDatabase<Gesture>().ToArray();

			if (root != null) {
                root.localScale = new Vector3(gesturatorSize, gesturatorSize, gesturatorSize);
            }
			tutorial = FindObjectOfType<GuiTutorialFinger>();
			gesturator = this;
            if (leafs != null) {
                foreach (GesturatorLeaf l in leafs) {
                    l.setParent(this);
                    l.selected = false;
                }
            }
            countPointSize();
            GesturatorScaler.OnGesturatorScaleChange += countPointSize;
            isAllowed();
        }

    public override void end() {
        // The phase check makes repeated calls do nothing.
        if (phase != GestPhase.END) {
            phase = GestPhase.END;
            // actualGesture ends as the last gesture leaf's gesture, or as the root's own gesture
            // when there are no gesture leaves.
            actualGesture = this.gesture;
            for (int i = 0; i < gestureLeafs.Length; i++) {
                gestureLeafs[i].setInPath();
                actualGesture = gestureLeafs[i].gesture;
                gAnimator.addAnimation(gestureLeafs[i].transform, new SvgColor(new Color(1f, 1f, 1f, 0.3f)), 1f, null, 0f, null, TimeType.RealTime);
            }
            gAnimator.addAnimation(transform, new SvgColor(new Color(1f, 1f, 1f, 0.3f)), 1f, null, 0f, null, TimeType.RealTime);
            setInPath();


        }
    }

    public override void OnDrawGizmos() { }
}
}
