/*
 * Registry of AudioMixerGroupSettings components, filled by each component's Awake and searched by
 * mixer group name.
 */
using UnityEngine;
using System.Collections.Generic;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework
{
    public class AudioMixerGroupSettingsManager : Singleton<AudioMixerGroupSettingsManager>
    {
        [HideInInspector]
        public List<AudioMixerGroupSettings> mixerSettingsItems;

        public void AddMixerGroupSettings(AudioMixerGroupSettings setting)
        {
            // The list is created on first registration. Registrations are never checked for
            // duplicates, so if a name is added twice, lookup returns the earlier one.
            if (mixerSettingsItems == null)
            {
                mixerSettingsItems = new List<AudioMixerGroupSettings>();
            }

            mixerSettingsItems.Add(setting);
        }

        public AudioMixerGroupSettings GetMixerGroupSettings(string name)
        {
            // Matches the exact mixer group name; when nothing matches, it logs an error and
            // returns null.
            for (int i = 0; i < mixerSettingsItems.Count; i++)
            {
                if (mixerSettingsItems[i].mixerGroup.name.Equals(name))
                {
                    return mixerSettingsItems[i];
                }
            }
            Debug.LogError("Mixer Group Settings '" + name + "' does not exist!");
            return null;
        }
    }
}
