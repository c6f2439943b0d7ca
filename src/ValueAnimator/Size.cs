/*
 * Animates a RectTransform's sizeDelta toward a target. The starting size is captured on the first
 * proccess call through the inited flag, not in start.
 */
using UnityEngine;

namespace ValueAnimator
{
    public class Size : Value
    {
        public Vector2 original;
        public Vector2 target;

        private RectTransform tr;
        public Size(Vector2 target)
        {
            this.target = target;
        }

        public override void proccess(Data context)
        {
            if (!inited)
            {
                // The animated Transform must be a RectTransform, or this cast throws.
                tr = (RectTransform)context.tr;
                original = tr.sizeDelta;
                inited = true;
            }
            tr.sizeDelta = Vector2.Lerp(original, target, context.progress);
        }

        public override void end(Data context)
        {
            
        }

        public override void start(Data context)
        {
            // A zero target leaves an inactive object inactive; any other target activates it.
            if (target != Vector2.zero && !context.tr.gameObject.activeSelf)
            {
                context.tr.gameObject.SetActive(true);
            }
        }
    }
}
