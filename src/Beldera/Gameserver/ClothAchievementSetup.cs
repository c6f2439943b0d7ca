/*
 * Editor-created asset that holds the array of ClothAchievementChecker.ClothAch entries to check.
 */
using UnityEngine;

namespace Beldera.Gameserver
{
	[CreateAssetMenu(fileName = "GAMESERVER_CLOTH_ACHIEVEMENT_SETUP", menuName = "Beldera/Gameserver/Cloth achievements setup")]
	public class ClothAchievementSetup : ScriptableObject {
		public ClothAchievementChecker.ClothAch[] achievementsToCheck;
	}
}
