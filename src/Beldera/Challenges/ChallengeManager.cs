/*
 * Holds the scene's current challenge: Awake registers the component in the static instance,
 * RenewChallenge swaps in a new challenge and sets State to HaveChallenge, and GetActualChallenge
 * reads it without a component reference.
 */
using UnityEngine;

namespace Beldera.Challenges
{
    /// <summary>
    /// The scene's challenge: none until RenewChallenge gives the player a new one.
    /// </summary>
    public class ChallengeManager : MonoBehaviour
    {
        public enum ChallengeState
        {
            NoChallenge,
            HaveChallenge
        }

        public static ChallengeManager instance;

        public ChallengeState State = ChallengeState.NoChallenge;

        private Challenge actual;

        void Awake()
        {
            instance = this;
        }

        public void RenewChallenge()
        {
            actual = new Challenge();
            State = ChallengeState.HaveChallenge;
        }

        /// <summary>
        /// Gives null when no manager has woken yet, and also before the first RenewChallenge.
        /// </summary>
        public static Challenge GetActualChallenge()
        {
            return instance == null ? null : instance.actual;
        }
    }
}
