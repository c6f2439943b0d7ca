using System;
using UnityEngine;

public class ClothAchievementChecker : MonoBehaviour
{
	/// <summary>
	/// One cloth achievement to check, as set in ClothAchievementSetup.
	/// </summary>
	[Serializable]
	public class ClothAch
	{
	}
}
