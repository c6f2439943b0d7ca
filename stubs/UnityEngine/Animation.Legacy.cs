// Stand-in for the engine's legacy Animation component: named states with speed, time and length
// (no clips are played; a state's time advances with its speed while it plays).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f, time, length = 1f;
        public bool enabled;
    }

    public partial class Animation : Behaviour
    {
        public AnimationClip clip;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    s = new AnimationState { name = name, length = clip != null && clip.name == name ? clip.length : 1f };
                    states[name] = s;
                }
                return s;
            }
        }

        public bool isPlaying { get { foreach (var s in states.Values) if (s.enabled) return true; return false; } }

        public bool Play() { return clip != null && Play(clip.name); }

        public bool Play(string name)
        {
            foreach (var s in states.Values) s.enabled = false;
            this[name].enabled = true;
            return true;
        }
    }
}
