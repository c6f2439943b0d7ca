/*
 * Derives the player's level from the local user's TOTAL_SCORE statistic, where level L starts at
 * (L-1)² × 2000 points, and holds two product id strings.
 */
using UnityEngine;
using Beldera.Gameserver;

namespace Beldera.Tetrun
{
    public static class Info
    {
        public const int POINTS_BASE = 2000;

        public const string UNLOCK_ALL_GESTURES_ID = "com.tetrun.gestureall";
        public const string UNLOCK_PREMIUM = "com.tetrun.premium";

        private static int totalScore;

        private static int levelCache;

        /// <summary>
        /// The integer division drops the remainder before the square root is floored: 9000 gives
        /// 4, then root 2, then level 3. Any score below 2000 gives level 1.
        /// </summary>
        public static int CalculateLevel(int totalScore)
        {
            return Mathf.FloorToInt(Mathf.Sqrt((totalScore / POINTS_BASE))) + 1;
        }

        /// <summary>
        /// This is the inverse of CalculateLevel and returns the lowest score for a level. For
        /// example, level 3 needs 2 × 2 × 2000 = 8000, and level 1 gives 0.
        /// </summary>
        public static int GetLevelScoreLimit(int level)
        {
            return (level - 1) * (level - 1) * POINTS_BASE;
        }

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <returns></returns>
        public static int GetLevel()
        {
            // The statistic is read again on every call, so the cached fields are not used as
            // input.
            totalScore = GameserverManager.LocalUser.GetStatistic("TOTAL_SCORE");
            levelCache = CalculateLevel(totalScore);
            return levelCache;
        }

        /// <summary>
        /// Gets the total score.
        /// </summary>
        /// <returns></returns>
        public static int GetTotalScore()
        {
            return GameserverManager.LocalUser.GetStatistic("TOTAL_SCORE");
        }
    }
}
