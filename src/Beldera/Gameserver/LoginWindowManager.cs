/*
 * Drives the login popup. It tries a silent sign-in on each platform that can be authorised,
 * showing a spinner meanwhile, and falls back to the manual login content when none succeeds. The
 * manual content hands its result to the required GameserverConnector, whose callbacks are rewired
 * each time the content is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Confirmator;
using Beldera.Gameserver.Model;

namespace Beldera.Gameserver
{
	[RequireComponent(typeof(GameserverConnector))]
	public class LoginWindowManager : ConfirmationManager
	{
		public GameObject spinner;
		public GameObject content;

		/// <summary>
		/// Set by the most recently enabled instance and cleared only by that same instance on
		/// destroy.
		/// </summary>
		public static LoginWindowManager loginInstance;

		/// <summary>
		/// tryCount counts the platforms asked in ShowLogin and returnCount counts their answers;
		/// the fallback opens when the two match.
		/// </summary>
		int tryCount = 0;
		int returnCount = 0;

		public void OnEnable()
		{
			loginInstance = this;
		}

		// Use this for initialization
		public void Start()
		{
			que = new Queue<Confirmation>();

			animateWindow(1.0f);
		}

		/// <summary>
		/// The first platform to report an authorised user wins, through the captured authorised
		/// flag, and later positive answers are ignored. A failed sign-in opens the manual content.
		/// If no platform can be authorised, the manual content opens right after the loop.
		/// </summary>
		public void ShowLogin(System.Action afterSignIn, System.Action onCancelOrError)
		{
			tryCount = 0;
			returnCount = 0;
			var authorised = false;
			BelderaLogger.CLogger.Log<GameserverConnector>("#login window# start login");

			foreach (var platform in GameserverManager.platform)
			{
				var currentPlatform = platform;
				BelderaLogger.CLogger.LogFormat<GameserverConnector>("#login window# test platform {0}", platform.Key);
				if (!platform.Value.CanBeAuthorised())
				{
					continue;
				}

				BelderaLogger.CLogger.LogFormat<GameserverConnector>("#login window# platform {0} can be authorised", platform.Key);

				if (spinner != null) spinner.SetActive(true);
				if (content != null) content.SetActive(false);

				++tryCount;

				platform.Value.CheckIfUserIsAuthorised(() =>
				{
					BelderaLogger.CLogger.LogFormat<GameserverConnector>("#login window# user can be authorised on platform {0}", currentPlatform.Key);
					if (authorised)
					{
						BelderaLogger.CLogger.LogFormat<GameserverConnector>("#login window# user already authorised, cancel authorization with platform {0}.", currentPlatform.Key);
						return;
					}

					++returnCount;
					authorised = true;
					GameserverManager.SignIn(currentPlatform.Key, (result) =>
					{
						BelderaLogger.CLogger.LogFormat<GameserverConnector>("#login window# signed on platform {0}", currentPlatform.Key);
						if (spinner != null) spinner.SetActive(false);
						hideConfirm();
						afterSignIn();
					}, (error) =>
					{
						BelderaLogger.CLogger.LogFormat<GameserverConnector>("#login window# sign failed on platform {0}", currentPlatform.Key);
						ShowContentLogin(afterSignIn, onCancelOrError);
					});

				},
				() =>
				{
					BelderaLogger.CLogger.LogFormat<GameserverConnector>("#login window# user CAN NOT be authorised on platform {0}", platform.Key);
					if (authorised)
					{
						return;
					}

					++returnCount;
					// Shows the manual login only once every platform that was asked has answered
					// negatively.
					if (returnCount != tryCount)
					{
						return;
					}

					ShowContentLogin(afterSignIn, onCancelOrError);
				});



			}

			if (tryCount == 0)
			{
				ShowContentLogin(afterSignIn, onCancelOrError);
			}
		}


		private void ShowContentLogin(System.Action afterSignIn, System.Action onCancelOrError)
		{
			if (spinner != null) spinner.SetActive(false);
			if (content != null) content.SetActive(true);

			// Cancelling the window runs onCancelOrError.
			cancelAction = onCancelOrError;

			GameserverConnector connector = GetComponent<GameserverConnector>();
			// Each call replaces the connector's callbacks, so only the latest ShowLogin's actions
			// run; both callbacks hide the window first.
			connector.afterSignIn = () =>
			{
				HideLogin();
				if (afterSignIn != null) afterSignIn();
			};
			connector.afterSignFailed = () =>
			{
				HideLogin();
				if (onCancelOrError != null) onCancelOrError();
			};

			showConfirm();
		}

		public void HideLogin()
		{
			hideConfirm();
		}

		public void OnDestroy()
		{
			if (loginInstance == this)
			{
				loginInstance = null;
			}
		}
	}
}
