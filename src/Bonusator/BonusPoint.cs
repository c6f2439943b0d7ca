/*
 * Drives the pickup's Animator from the spawn, destroy and used hooks of AbstractBonusPoint,
 * setting a trigger of the same name for each.
 */
using Bonusator;
using UnityEngine;

namespace Bonusator
{
    public class BonusPoint : AbstractBonusPoint
    {
        public Animator animator;

        protected override void AfterSpawn()
        {
            animator.SetTrigger("spawn");
        }

        protected override void AfterDestroy()
        {
            animator.SetTrigger("destroy");
        }

        protected override void AfterUsed()
        {
            animator.SetTrigger("used");
        }
    }
}
