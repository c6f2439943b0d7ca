/// <summary>
/// How a sound effect waits for the music's beat: not at all, for a whole beat, for any half beat,
/// or for one given beat of the bar (SoundEffectSetup.syncOnBeat).
/// </summary>
public enum SyncType
{
    none,
    anyBeat,
    halfBeat,
    specificBeat
}
