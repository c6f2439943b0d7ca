/*
 * Declares Menu, a class with no members.
 */
using UnityEngine;
using Beldera.Gameserver.Model;
using Beldera.Gameserver.GameService;
using PlayFab.ClientModels;


namespace Beldera.Gameserver
{
	public class Menu
	{
	}
}
