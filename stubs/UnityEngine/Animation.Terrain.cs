// Stand-in for the engine's legacy animation state's normalised time: its time over its length.
namespace UnityEngine
{
    public static class AnimationStateTimes
    {
        extension(AnimationState state)
        {
            public float normalizedTime
            {
                get { return state.time / state.length; }
                set { state.time = value * state.length; }
            }
        }
    }
}
