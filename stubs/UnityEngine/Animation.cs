// Stand-in for the engine's legacy Animation component: one clip, its playing state and its
// normalised time (advanced by nothing: clips are not loaded).
namespace UnityEngine
{
    public class AnimationClip : Object { }

    public class AnimationState
    {
        public float normalizedTime;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        readonly AnimationState state = new AnimationState();

        public bool isPlaying { get; private set; }

        public AnimationState this[string name] { get { return clip != null && clip.name == name ? state : null; } }

        public bool Play() { isPlaying = clip != null; return isPlaying; }
    }
}
