using UnityEngine;
using Beldera.JSONBase;

namespace Beldera.Challenges
{
    public partial class Challenge
    {
        public ChallengeType Type = new ChallengeType();
    }

    /// <summary>
    /// What a challenge asks for: a trick of the trick database, picked when the challenge is made.
    /// </summary>
    public class ChallengeType
    {
        public string trickName;

        public ChallengeType()
        {
            TrickInfo[] tricks = JSONBaseManager.getDatabase<TrickInfo>().ToArray();
            if (tricks.Length > 0)
            {
                trickName = tricks[Random.Range(0, tricks.Length)].name;
            }
        }

        /// <summary>The trick the preview shows for this challenge.</summary>
        public string GetTrickPreviewName()
        {
            return trickName;
        }
    }
}
