/*
 * Moves a Transform's local position from its value at start toward the target, following the
 * eased progress. Each ignore flag keeps that axis at its current value, so other code can move it
 * meanwhile. start activates an inactive GameObject first.
 */
using UnityEngine;

namespace ValueAnimator
{
    public class LocalPostion : Value
    {
        private Vector3 target, original;
        private Transform tr;
        private bool ignoreX, ignoreY, ignoreZ;
        public LocalPostion(Vector3 value, bool ignoreX = false, bool ignoreY = false, bool ignoreZ = false)
        {
            target = value;
            this.ignoreX = ignoreX;
            this.ignoreY = ignoreY;
            this.ignoreZ = ignoreZ;
        }

        public override void proccess(Data context)
        {
            // With original (0,0,0), target (10,4,0) and progress 0.5, the result is (5,2,0); with
            // ignoreY set, it is (5, current y, 0).
            tr.localPosition = new Vector3(ignoreX ? tr.localPosition.x : Mathf.Lerp(original.x, target.x, context.progress), ignoreY ? tr.localPosition.y : Mathf.Lerp(original.y, target.y, context.progress), ignoreZ ? tr.localPosition.z : Mathf.Lerp(original.z, target.z, context.progress));
        }
        public override void end(Data context)
        {

        }

        public override void start(Data context)
        {
            tr = context.tr.GetComponent<Transform>();
            if (!context.tr.gameObject.activeSelf)
            {
                context.tr.gameObject.SetActive(true);
            }
            original = tr.localPosition;
        }
    }
}
