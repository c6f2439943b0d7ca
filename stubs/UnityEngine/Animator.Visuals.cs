// Stand-in for the engine's Animator as the sound and setup scripts use it: named float parameters
// (the name-to-hash rule is in Animator.Gameserver.cs).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public float GetFloat(string name) { return floats.TryGetValue(StringToHash(name), out float v) ? v : 0f; }
        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
    }
}
