using System;
using UnityEngine;

namespace Beldera.Gameserver
{
	/// <summary>
	/// The login panel's buttons: sign in with a platform, or cancel. The login window sets what
	/// happens after each.
	/// </summary>
	public class GameserverConnector : MonoBehaviour
	{
		public Action afterSignIn;
		public Action afterSignFailed;

		public void SignIn(Platform platform)
		{
			GameserverManager.SignIn(platform, (result) =>
			{
				if (afterSignIn != null) afterSignIn();
			}, (error) =>
			{
				if (afterSignFailed != null) afterSignFailed();
			});
		}
	}
}
