/*
 * Renews the current challenge through ChallengeManager and consumes one unit; when no manager
 * instance exists, action returns without consuming.
 */
using UnityEngine;
using Bonusator;
using Beldera.Challenges;

public class GetChallenge : BonusHandler
{
    ChallengeManager manager;

    public void OnEnable()
    {
        manager = ChallengeManager.instance;
    }

    public override void action(Bonus info, bool consume = true)
    {
        // The instance is read again here, since the one cached in OnEnable may differ or be null.
        manager = ChallengeManager.instance;

        if(manager == null)
        {
            return;
        }

        Debug.Log("renewing challenge");
        manager.RenewChallenge();
        if (consume)
        {
            this.consume(1);
        }
    }

    public override bool CanBeSpawned()
    {
        // Without a ChallengeManager instance action does nothing, so the pickup is not offered.
        return ChallengeManager.instance != null && !(ChallengeManager.instance.State == ChallengeManager.ChallengeState.HaveChallenge);
    }
}
