namespace Beldera.Challenges
{
    /// <summary>
    /// A challenge given to the player by the ChallengeManager.
    /// </summary>
    public partial class Challenge
    {
    }
}
