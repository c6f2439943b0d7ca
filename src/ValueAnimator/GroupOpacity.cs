/*
 * Fades a CanvasGroup's alpha from its value at start to the target, following the eased progress.
 * start activates an inactive GameObject and reads the starting alpha; end does nothing.
 */
using UnityEngine;

namespace ValueAnimator
{
    public class GroupOpacity : Value
    {
        private float target, original;
        private CanvasGroup group;
        public GroupOpacity(float value) : base()
        {
            this.target = value;
        }

        public override void proccess(Data context)
        {
            this.group.alpha = Mathf.Lerp(original, target, context.progress);
        }
        public override void end(Data context)
        {

        }

        public override void start(Data context)
        {
            group = context.tr.GetComponent<CanvasGroup>();
            if (!context.tr.gameObject.activeSelf)
            {
                context.tr.gameObject.SetActive(true);
            }
            original = this.group.alpha;
        }
    }
}
