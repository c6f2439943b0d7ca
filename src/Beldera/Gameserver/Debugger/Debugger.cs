/*
 * Connects a test device to a debug server and serves the in-game bug tracker's requests. init
 * hooks Unity's log stream, so each warning, error, assert and exception lands in logs and briefly
 * in lastError. It also starts login, which stores the tester in loginInfo and then pings the
 * session every ten seconds, or quits the app a second after an error. The other methods each
 * start a WWW coroutine against settings.serverAddress for reports, votes, categories, report
 * lists and screenshots, several of them showing the server reply in textTodisplay for a second.
 * The serializable classes below mirror the JSON the server returns.
 */
namespace Beldera.Gameserver.Debugger {
	using System.Collections;
	using BelderaLogger;
	using Newtonsoft.Json;
	using RestSharp.Contrib;
	using TMPro;
	using UnityEngine;

	public class Debugger: Singleton<Debugger> {

		public DebuggerSettings settings;

		/// <summary>
		/// Holds the coroutine most recently started by login, reportGame or sendSessionCheck; each
		/// start overwrites it.
		/// </summary>
		System.Collections.IEnumerator connection;

		public LoginInfo loginInfo;

		public TMP_Text lastError;

		string textTodisplay = string.Empty;

		[System.Serializable]
		public class Logs : System.Collections.Generic.List<LogMessage> {
		}

		[System.Serializable]
		public class LogMessage {
			public string message;
			public string trace;
			public string type;
		}
		/// <summary>
		/// Warnings and errors gathered since the last SendReport, which sends them as its data
		/// field.
		/// </summary>
		Logs logs = new Logs();

		WaitForEndOfFrame frameEnd = new WaitForEndOfFrame();

		GUIStyle style = new GUIStyle();
		GUIStyle namestyle = new GUIStyle();


		public bool inited = false;

		public void Start() {
			init();
		}

		[AdvancedInspector.Inspect]
		public void SerialiseTest() {
			Debug.Log(JsonConvert.SerializeObject(logs));
		}

		/// <summary>
		/// Plain Log messages are dropped. Cancelling and re-invoking ResetLog restarts the timer,
		/// so the newest message stays visible for 2 s after it arrives.
		/// </summary>
		void HandleLog(string logString, string stackTrace, LogType type) {
			if (type == LogType.Log) return;
			logs.Add(new LogMessage { message = logString, trace = stackTrace, type = type.ToString() });

			if (lastError != null) {
				CancelInvoke("ResetLog");
				lastError.text = logString;
				Invoke("ResetLog", 2);
			}
		}

		void ResetLog() {
			if (lastError != null) lastError.text = "";
		}

		public void init() {

			// Start and outside callers can both reach this; the flag keeps the log hook and login
			// from being set up twice.
			if (inited) return;

			settings = SingletonScriptable<DebuggerSettings>.Instance;

			// DontDestroyOnLoad only works on root objects, so the object is detached from its
			// parent first.
			gameObject.transform.SetParent(null);
			DontDestroyOnLoad(gameObject);
			Application.logMessageReceived += HandleLog;

			connection = login();
			StartCoroutine(connection);
			inited = true;
		}

		IEnumerator login() {
			// Only the device name and model are escaped; the version and device id go into the
			// url as they are.
			string url = settings.serverAddress + "/debug/login/?version=" + Application.version + "&deviceId=" + SystemInfo.deviceUniqueIdentifier + "&name=" + System.Uri.EscapeDataString(SystemInfo.deviceName) + "&type=" + System.Uri.EscapeDataString(SystemInfo.deviceModel);
			CLogger.LogFormat<Debugger>("url: " + url);
			WWW www = new WWW(url);
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
				CLogger.LogFormat<Debugger>("result: {0}", www.text);
				loginInfo = JsonUtility.FromJson<LoginInfo>(www.text);
				// A reply with a non-empty error is a refused login: the message is shown and the
				// app quits after one second. Otherwise session pings start after 10 s and repeat
				// every 10 s.
				if (!loginInfo.error.Equals(string.Empty)) {
					CLogger.LogWarningFormat<Debugger>("Error: {0}", loginInfo.error);
					textTodisplay = "Error: " + loginInfo.error;
					Invoke("quit", 1);
				} else {
					InvokeRepeating("sendSessionCheck", 10, 10);
				}
			} else {
				CLogger.LogWarningFormat<Debugger>("Error: {0}", www.error);
				textTodisplay = "Error: " + www.error;
				Invoke("quit", 1);
			}
		}

		public void reportGame(string desc, string data) {
			connection = sendRecord(desc, data);
			StartCoroutine(connection);
		}

		public void sendSessionCheck() {
			connection = sessionCheck();
			StartCoroutine(connection);
		}

		void resetText() {
			textTodisplay = "";
		}

		IEnumerator sendRecord(string desc, string data) {
			// Reads loginInfo.tester.id, so it needs a finished, successful login.
			string url = settings.serverAddress + "/debug/report/?testerId=" + loginInfo.tester.id + "&deviceId=" + SystemInfo.deviceUniqueIdentifier + "&versionId=" + Application.version;
			WWWForm form = new WWWForm();
			form.AddField("data", data);
			form.AddField("description", desc);
			WWW www = new WWW(url, form);
			yield return www;
			if (www.error == null) {
				textTodisplay = www.text;
				CLogger.LogFormat<Debugger>(www.text);
				Invoke("resetText", 1);
			} else {
				CLogger.LogFormat<Debugger>("ERROR: " + www.error);
			}
		}

		public void SendReport(string name, string text, string author, int category, int subreport = 0, string screenshots = "") {
			StartCoroutine(SendReportCor(name, text, author, category, subreport, screenshots));

		}

		IEnumerator SendReportCor(string name, string text, string author, int category, int subreport = 0, string screenshots = "") {
			string url = settings.serverAddress + "/debug/report2/";
			WWWForm form = new WWWForm();
			form.AddField("name", name);
			form.AddField("text", text);
			form.AddField("author", author);
			form.AddField("category", category);
			// Sends every warning and error collected since the previous report, then clears them,
			// so each log goes out with one report only; a failed upload puts them back for the next
			// one. An empty list sends an empty field.
			form.AddField("data", logs.Count > 0 ? JsonConvert.SerializeObject(logs) : "");
			Logs sent = logs;
			logs = new Logs();
			// 0 files a new top-level report; a report id files the text as a comment on that
			// report, which is what UIReportDetail sets up.
			form.AddField("report_id", subreport);
			form.AddField("version", Application.version);
			form.AddField("screenshots", screenshots);
			WWW www = new WWW(url, form);
			yield return www;
			if (www.error == null) {
				textTodisplay = www.text;
				CLogger.LogFormat<Debugger>(www.text);
				Invoke("resetText", 1);
			} else {
				// The earlier logs go back in front of any logged while the upload ran, keeping
				// their order.
				logs.InsertRange(0, sent);
				CLogger.LogFormat<Debugger>("ERROR: " + www.error);
			}
		}

		public void VoteForReport(int reportId, string author, int status = 1) {

			StartCoroutine(VoteForReportCor(reportId, author, status));
		}

		/// <summary>
		/// status 1 by default. The report views pass 0 when the local user's name is already among
		/// the votes, and 1 otherwise.
		/// </summary>
		IEnumerator VoteForReportCor(int reportId, string author, int status = 1) {
			string url = settings.serverAddress + "/debug/vote/";
			WWWForm form = new WWWForm();
			form.AddField("report_id", reportId);
			form.AddField("status", status);
			form.AddField("author", author);
			WWW www = new WWW(url, form);
			yield return www;
			if (www.error == null) {
				textTodisplay = www.text;
				CLogger.LogFormat<Debugger>(www.text);
				Invoke("resetText", 1);
			} else {
				CLogger.LogFormat<Debugger>("ERROR: " + www.error);
			}
		}

		public void GetCategories(System.Action<Categories> onSuccess) {
			StartCoroutine(GetCategoriesCor(onSuccess));
		}

		IEnumerator GetCategoriesCor(System.Action<Categories> onSuccess) {
			string url = settings.serverAddress + "/debug/categories";
			CLogger.LogFormat<Debugger>("url: " + url);
			WWW www = new WWW(url);
			yield return www;
			// onSuccess runs only after a request without an error; on failure the error goes to
			// textTodisplay and the callback never runs.
			if (string.IsNullOrEmpty(www.error) || www.error.Equals(string.Empty)) {
				CLogger.LogFormat<Debugger>("result: {0}", www.text);
				Categories content = JsonUtility.FromJson<Categories>(www.text);
				onSuccess(content);
			} else {
				CLogger.LogWarningFormat<Debugger>("Error: {0}", www.error);
				textTodisplay = "Error: " + www.error;
			}
		}

		public void GetReports(System.Action<Reports> onSuccess, int subreportsFor = 0, int category = 0) {
			StartCoroutine(GetReportsCor(onSuccess, subreportsFor, category));
		}

		IEnumerator GetReportsCor(System.Action<Reports> onSuccess, int subreportsFor = 0, int category = 0) {
			// The report views call this with a category and subreports 0 to list that category's
			// reports, or with a report id and category 0 to list its comments.
			string url = settings.serverAddress + "/debug/reports?subreports=" + subreportsFor + "&category=" + category;
			CLogger.LogFormat<Debugger>("url: " + url);
			WWW www = new WWW(url);
			yield return www;
			if (string.IsNullOrEmpty(www.error) || www.error.Equals(string.Empty)) {
				CLogger.LogFormat<Debugger>("result: {0}", www.text);
				Reports content = JsonUtility.FromJson<Reports>(www.text);
				onSuccess(content);
			} else {
				CLogger.LogWarningFormat<Debugger>("Error: {0}", www.error);
				textTodisplay = "Error: " + www.error;
			}
		}

		/// <summary>
		/// Keeps the tester's session alive; success needs no handling and an error is only logged.
		/// </summary>
		IEnumerator sessionCheck() {
			string url = settings.serverAddress + "/debug/session/?testerId=" + loginInfo.tester.id + "&deviceId=" + SystemInfo.deviceUniqueIdentifier;
			WWW www = new WWW(url);
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
			} else {
				CLogger.LogFormat<Debugger>("ERROR: {0}", www.error);
			}
		}


		public void SendScreenShot(string namePrefix, System.Action<string> afterUpload) {
			StartCoroutine(SendScreenShotCor(namePrefix, afterUpload));
		}

		IEnumerator SendScreenShotCor(string namePrefix, System.Action<string> afterUpload) {
			///Wait for most of the gui to be updated
			yield return frameEnd;
			// ReadPixels copies from the frame buffer, which holds the finished frame only after
			// the end-of-frame wait above.
			string url = settings.serverAddress + "/debug/screenshot";
			int width = Screen.width;
			int height = Screen.height;
			Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
			tex.Apply();
			byte[] bytes = tex.EncodeToPNG();
			// The PNG bytes are already taken, so the texture is destroyed here to free its
			// memory.
			Destroy(tex);

			WWWForm form = new WWWForm();
			form.AddField("frameCount", Time.frameCount.ToString());
			form.AddBinaryData("screenshot", bytes, "screenShot.png", "image/png");
			form.AddField("name", namePrefix);
			WWW www = new WWW(url, form);
			yield return www;
			// afterUpload gets an empty string on failure and the server's reply otherwise;
			// ScreenhotManager keeps only non-empty replies as screenshot ids.
			if (!string.IsNullOrEmpty(www.error)) {
				MonoBehaviour.print(www.error);
				afterUpload("");
			} else {
				MonoBehaviour.print("Finished Uploading Screenshot");
				afterUpload(www.text);
				Application.ExternalCall("debug", "Finished Uploading Screenshot");
			}
		}


		public void quit() {
			textTodisplay = "";
			Application.Quit();
		}
	}

	[System.Serializable]
	public class User {
		public int id;
		public bool allowed;
		public string internal_description;
	}

	[System.Serializable]
	public class Categories {
		public Category[] categories;
	}

	[System.Serializable]
	public class Category {
		public int id;
		public string name;
	}

	[System.Serializable]
	public class Report {
		public int id;
		public string name;
		public string text;
		public string author;
		public string date;
		public int category;
		public bool important;
		public string status;
		public string[] votes;
		public string[] screenshots;

		/// <summary>
		/// Green for "solved", orange for "solving", dark red for any other status.
		/// </summary>
		public Color GetStatusColor() {
			return (status.Equals("solved")) ?
				new Color(0f, 0.5f, 0f)
			 : (status.Equals("solving")) ? 
				new Color(1f, 0.5f, 0f)
			 : new Color(0.7f, 0f, 0f);
		}
	}

	[System.Serializable]
	public class Reports {
		public Report[] reports;
	}

	[System.Serializable]
	public class LoginInfo {

		/// <summary>
		/// The tester's id goes into the report and session urls.
		/// </summary>
		[SerializeField]
		public User tester;
		public bool allowed;
		public string error;
	}
}
