/*
 * Keeps a background loop that polls a test url to track whether the game server is reachable, and
 * loads remote images into UI Images through a shared sprite cache. Awake starts the polling loop
 * as a CielaSpike async coroutine. Each pass creates its request on the Unity thread, then jumps
 * back to a worker thread to set status, connectionError and lastCheck, and sleeps there until the
 * next pass. Both the image loader and AddManuallyToCache read and write the cache under
 * cacheLock.
 */
namespace Beldera.Gameserver {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Model;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Threading;
	using CielaSpike;

	public class Connection: Singleton<Connection, DontDestroyOnLoad> {

		public Status status;

		public Progress progress;

		public string connectionError;

		public DateTime lastCheck;

		/// <summary>
		/// Handle of the polling loop; each loop started by StartConnectionCheck replaces it.
		/// </summary>
		static CielaSpike.Task connectionTask;

		public Queue<IRequest> requestQueue = new Queue<IRequest>();

		public Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

		object cacheLock = new object();

		public event Action onBecameOnline;

		public void Request<T>(string request, Action<T> success, Action<T> error = null, WWWForm postData = null) where T: IAPIResult, new() {
			Debug.LogWarning("Custom gameserver is deprecated, use Playfab!");
		}

		/// <summary>
		/// Runs the download as an async coroutine; the task handle is discarded.
		/// </summary>
		public void LoadImage(string url, Image destination) {
			CielaSpike.Task task;
			this.StartCoroutineAsync(LoadImageAsync(url, destination), out task);
		}
		
		public void AddManuallyToCache(string url, Sprite image){
			lock(cacheLock){
				if(cache.ContainsKey(url)){
					cache[url] = image;
				}else{
					cache.Add(url, image);
				}
			}
		}

		/// <summary>
		/// Starts on a worker thread, so every Unity call here, such as creating the request or
		/// assigning a sprite, comes after a jump to the Unity thread. The new sprite's pivot is
		/// its bottom-left corner.
		/// </summary>
		IEnumerator LoadImageAsync(string url, Image destination) {
			
			bool cached;
			lock(cacheLock){
				cached = cache.ContainsKey(url);
			}
			if (cached) {
				yield return Ninja.JumpToUnity;
				lock(cacheLock){
					destination.sprite = cache[url];
				}
			} else {
				yield return Ninja.JumpToUnity;
				if (Application.isEditor || Debug.isDebugBuild) {
					Debug.LogFormat("downloading: {0}", url);
				}
				WWW www = new WWW(url);
				yield return www;
				Texture2D texture = www.texture;
				Sprite sprite = Sprite.Create(
					texture,
					new Rect(0, 0, texture.width, texture.height),
					new Vector2(0, 0)
				);

				// The Image may have been destroyed while the download was waiting.
				if (destination != null && !destination.IsDestroyed()) {
					destination.sprite = sprite;
				}
				
				// Overwrites any earlier entry, so the latest download for a url wins. A failed download
				// shows the error image but isn't cached, so the next load tries again.
				if (string.IsNullOrEmpty(www.error)) lock(cacheLock){
					if(cache.ContainsKey(url)){
						cache[url] = sprite;
					}else{
						cache.Add(url, sprite);
					}
				}
			}
		}
		
		public void Awake(){
			base.Awake();
			StartConnectionCheck();
		}
		
		public void StartConnectionCheck(){
			// lastCheck starts at DateTime.MinValue, so the first call always starts a loop. A
			// running loop refreshes lastCheck on each pass, and a new loop starts only after five
			// intervals without a check, e.g. 50 s when the interval is 10 s.
			if((DateTime.Now - lastCheck).TotalSeconds > 5*SingletonScriptable<GameserverSettings>.Instance.connectionCheck.timeBetweenConnectionCheck){
				this.StartCoroutineAsync(ConnectionCheck(SingletonScriptable<GameserverSettings>.Instance.connectionCheck.defaultTestUrl, SingletonScriptable<GameserverSettings>.Instance.connectionCheck.responseShoudContain), out connectionTask);
			}
		}
		
		IEnumerator ConnectionCheck(string url, string responseContain){
			
			while(true){
				
				yield return Ninja.JumpToUnity;
				WWW www = new WWW(url);
				
				yield return www;
				string error = www.error;
				string output = www.text;
				yield return Ninja.JumpBack;
				
				lastCheck = DateTime.Now;
				Status oldStatus = status;
				if(!String.IsNullOrEmpty(error)) {
					status = Status.Disconnected;
					connectionError = error;
				}else{
					if(output.Contains(responseContain)){
						status = Status.Connected;
						connectionError = "";
					}else{
						status = Status.Disconnected;
						connectionError = "response lacks " + responseContain;
					}
				}
				
				// Fires only when status turns to Connected from another value. It fires on the
				// Unity thread, so handlers may touch Unity objects.
				if(status == Status.Connected && status != oldStatus){
					yield return Ninja.JumpToUnity;
					if(onBecameOnline != null) {
						onBecameOnline();
					} else {
						BelderaLogger.CLogger.LogFormat("#connection# no event reciever for onBecameOnline event.");
					}
					yield return Ninja.JumpBack;
				}
					
				// The loop jumped back to the worker thread before this point, so this sleeps the
				// worker thread, not the Unity thread.
				Thread.Sleep((int)(1000 * SingletonScriptable<GameserverSettings>.Instance.connectionCheck.timeBetweenConnectionCheck));
			}
		}
		
	}
}
