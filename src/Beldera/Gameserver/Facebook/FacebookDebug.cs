/*
 * Inspector and UI hooks for trying the Facebook integration by hand. TestIt and TestItGui send
 * the call text from apiCall or debugText to FacebookPlatformManager.CallApi. viewOutput puts each
 * result in the output field, in the debug InputField when one is set, and in the console. Login
 * and InitManager go through GameserverManager.
 */
namespace Beldera.Gameserver.Facebook {
	using UnityEngine;
	using UnityEngine.UI;

	public class FacebookDebug: MonoBehaviour {

		[TextArea]
		public string output;

		[TextArea]
		public string apiCall;

		public Text debugText;

		public InputField debugOutput;

		FacebookPlatformManager _manager;

		public void viewOutput(string text) {
			if (debugOutput != null) {
				debugOutput.text = text;
			}
			Debug.Log(text);
			this.output = text;
		}

		[AdvancedInspector.Inspect]
		public void TestIt() {
			FacebookPlatformManager.CallApi(apiCall,
				result => {
					viewOutput(result);
				}
			);
		}

		public void TestItGui() {

			FacebookPlatformManager.CallApi(debugText.text,
				result => {
					viewOutput(result);
				}
			);
		}

		FacebookPlatformManager manager {
			get {
				if (_manager == null) {
					// Looked up once from GameserverManager.platform and then kept in _manager.
					_manager = (FacebookPlatformManager)GameserverManager.platform[Platform.Facebook];
				}
				return _manager;
			}
		}

		[AdvancedInspector.Inspect]
		public void Login() {
			GameserverManager.SignIn(Platform.Facebook,
				(result) => {
					Debug.Log("loged in");
					viewOutput(result);
				}, (error) => {
					Debug.Log("loged failed: " + error);
					viewOutput(error);
				}
			);
		}

		[AdvancedInspector.Inspect]
		public void InitManager() {
			GameserverManager.init();
		}
	}
}
