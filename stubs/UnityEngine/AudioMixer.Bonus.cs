// Stand-in for the engine's AudioMixer: its exposed parameters by name (nothing is heard).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }

        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
    }
}
