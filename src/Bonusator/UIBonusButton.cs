using UnityEngine;

namespace Bonusator
{
    /// <summary>
    /// A bonus button that stays on the object it follows.
    /// </summary>
    public class UIBonusButton : MonoBehaviour
    {
        public GameObject ObjectToFollow;

        void LateUpdate()
        {
            if (ObjectToFollow != null)
            {
                transform.position = ObjectToFollow.transform.position;
            }
        }
    }
}
