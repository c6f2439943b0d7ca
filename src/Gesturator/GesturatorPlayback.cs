/*
 * Records gestures and replays them. GesturatorRecorder collects Record entries of seconds since
 * start and gesture code, but only while a GlobalReplay exists and is recording.
 * GesturatorPlayback receives such an array in setData and enables itself. In Update it sends each
 * gesture through LevelOperations as a Newgesture once its time offset has passed since setData.
 * When the data runs out, it disables itself and resets.
 */
using UnityEngine;
using System;


namespace Gesturator
{
	public class GesturatorPlayback : GesturatorRoot {

		private Record[] data;
		private int actual;
		private float startTime;

		void Start() {
			// The root reference points at this object itself.
			gesturator = this;
		}

		public void setData(Record[ ]data) {
			this.data = data;
			this.enabled = true;
			actual = 0;
			startTime = Time.timeSinceLevelLoad;
		}

		void Update() {
			if( data == null || data.Length == 0 || actual == data.Length) {
				this.enabled = false;
				actual = 0;
				return;
			}
			// At most one record is sent per frame, so records less than a frame apart go out on
			// successive frames.
			if (data [actual].time + startTime < Time.timeSinceLevelLoad) {
				sendGesture (data [actual].gesture);
				Debug.LogFormat ("<b>G PLAYBACK:</b> gesture {0} sended.", data [actual].gesture);
				actual++;
			}
		}

		void sendGesture(int gesture) {
			gestureInt = gesture;
			isnew = true;
			LevelOperations.Instance.call (new Newgesture (gestureInt));
		}

		public override void processUsed() {}

		public override void processCanceled() {}
	}
	public static class GesturatorRecorder {
		private static System.Collections.Generic.List<Record> recorder = new System.Collections.Generic.List<Record>();
		private static float startTime;

		public static void start() {
			startTime = Time.timeSinceLevelLoad;
			// Starting replaces the list, so earlier records are dropped.
			recorder = new System.Collections.Generic.List<Record>();
		}

		public static void record(int gesture) {
			if (!GlobalReplay.Exists)
				return;
			if (GlobalReplay.Instance.state == GlobalReplay.State.Recording) {
				recorder.Add (new Record (Time.timeSinceLevelLoad - startTime, gesture));
			}
		}

		public static Record [ ]get() {
			return recorder.ToArray ();
		}
	}

	[System.Serializable]
	public class Record {

		public int gesture;
		public float time;

		public Record() {
		}

		public Record(float time, int gesture) {
			this.gesture = gesture;
			this.time = time;
		}
	}

}
