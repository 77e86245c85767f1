// Stand-in for UnityEngine.Audio: AudioMixer (exposed parameters kept by name, groups by path) and AudioMixerGroup.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        internal readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        public AudioMixer(string name) { this.name = name; }

        /// <summary>
        /// Any name is stored and true returned; Unity's SetFloat returns false for a parameter the
        /// mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.FindAll(g => ("/" + g.path + "/").Contains("/" + subPath + "/")).ToArray();
    }

    public class AudioMixerGroup : Object
    {
        internal readonly string path;
        public AudioMixer audioMixer { get; }

        public AudioMixerGroup(AudioMixer mixer, string name, AudioMixerGroup parent = null)
        {
            this.name = name;
            audioMixer = mixer;
            path = parent == null ? name : parent.path + "/" + name;
            mixer.groups.Add(this);
        }
    }
}
