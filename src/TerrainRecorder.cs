/*
 * Keeps a static log of spawned parts with time, id, rotation and position. startRecord creates a
 * fresh list and sets the local flag. addRecord appends only while GlobalReplay is in its
 * Recording state, whatever the local flag says. playback installs a new PlaybackStrategy on the
 * level's terrain generator and hands it the list.
 */
using AdvancedInspector;
using System.Collections.Generic;
using UnityEngine;
public static class TerrainRecorder
{
    static bool recording = false;
    static float recordStartTime = 0;
    /// <summary>
    /// The inspector uses these to show startRecord only when stopped and end only while recording.
    /// </summary>
    static bool isRecording()
    {
        return recording;
    }
    static bool isRecordingNon()
    {
        return !recording;
    }
    [System.Serializable]
    public class Record
    {
        public float time;
        public int cubeId;
        public int cubeRotation;
        public int cubePosition;
        public Record(float time, int cubeId, int cubeRotation, int cubePosition)
        {
            this.time = time;
            this.cubePosition = cubePosition;
            this.cubeRotation = cubeRotation;
            this.cubeId = cubeId;
        }
        public Record() { }
        public override string ToString()
        {
            return cubeId + " | pos: " + cubePosition;
        }
    }
    [UnityEngine.SerializeField] public static List<Record> record = null;
    [Inspect("isRecordingNon")]
    static public void startRecord()
    {
        recording = true;
        recordStartTime = Time.timeSinceLevelLoad;
        record = new List<Record>();
    }
    [Inspect("isRecording")]
    static public void end()
    {
        recording = false;
    }
    [Inspect]
    static public void playback()
    {
        PlaybackStrategy playback = ScriptableObject.CreateInstance<PlaybackStrategy>();
        Level.Instance.terrain.setStrategy(playback);
        playback.record = record;
        
    }
    /// <summary>
    /// Timestamps come from GlobalReplay.time. The list must already exist from startRecord when
    /// this runs in Recording state.
    /// </summary>
    static public void addRecord(int cubeId, int cubeRotation, int cubePosition)
    {
        if (GlobalReplay.Instance.state == GlobalReplay.State.Recording)
        {
            record.Add(new Record(GlobalReplay.time, cubeId, cubeRotation, cubePosition));
        }
    }
}
