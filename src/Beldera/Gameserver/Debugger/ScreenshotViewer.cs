/*
 * Shows a screenshot in its Image, loading the url through Connection's sprite cache.
 */
namespace Beldera.Gameserver.Debugger {
	using UnityEngine;
	using UnityEngine.UI;

	public class ScreenshotViewer: MonoBehaviour {

		public Image destination;

		public void ShowScreenshot(string url) {
			Connection.Instance.LoadImage(url, destination);
		}
	}
}
