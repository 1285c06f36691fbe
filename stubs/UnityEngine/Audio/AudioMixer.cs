// Stand-in for Unity's AudioMixer and AudioMixerGroup (UnityEngine.Audio): exposed parameters kept by name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object { }
}
