/*
 * Keeps an on/off switch for one audio mixer group, saved with Easy Save 2, and applies it to the
 * mixer's exposed parameter named after the group plus "Volume". Awake restores the saved state or
 * saves the default, then takes the mixer's current level as the "on" volume (unless it is the off
 * level). It sets the volume at once and registers with the manager. Later changes come through
 * ValueChanged, which saves the new state and fades to it.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using Alrenix.Framework.Utility;
using MovementEffects;

namespace Alrenix.Framework
{
    public class AudioMixerGroupSettings : MonoBehaviour
    {
        public AudioMixerGroup mixerGroup;
        [Header("Volume Settings On - Off")]
        public int valueVolumeOn;
        public int valueVolumeOff = -80;
        [Header("Transition")]
        public float fadeTransitionLength = 0.5f;

        [HideInInspector]
        public bool isOn = true;

        void Awake()
        {
            if (ES2.Exists("is" + mixerGroup.name + "On"))
            {
                // The key is built from the group name; a group named "Music" uses "isMusicOn".
                isOn = ES2.Load<bool>("is" + mixerGroup.name + "On");
            }
            else
            {
                ES2.Save<bool>(isOn, "is" + mixerGroup.name + "On");
            }

            float value;

            mixerGroup.audioMixer.GetFloat(mixerGroup.name + "Volume", out value);
            // This overwrites the inspector value with the mixer's current level, rounded to a
            // whole number, so -0.4 becomes 0, unless an earlier load left the mixer at the off level.
            if (value != valueVolumeOff)
                valueVolumeOn = Mathf.RoundToInt(value);

            SetVolume(isOn);

            Singleton<AudioMixerGroupSettingsManager>.Instance.AddMixerGroupSettings(this);
        }

        public void ValueChanged(bool newValue)
        {
            isOn = newValue;
            ES2.Save<bool>(isOn, "is" + mixerGroup.name + "On");
            FadeVolume(isOn);
        }

        void SetVolume(bool isOn)
        {
            mixerGroup.audioMixer.SetFloat(mixerGroup.name + "Volume", isOn ? (float)valueVolumeOn : (float)valueVolumeOff);
        }

        void FadeVolume(bool isOn)
        {
            float from = isOn ? (float)valueVolumeOff : (float)valueVolumeOn;
            float to = isOn ? (float)valueVolumeOn : (float)valueVolumeOff;

            Timing.KillCoroutines("VolumeFade" + mixerGroup.name);
            Timing.RunCoroutine(FadeMixerVolume(from, to, fadeTransitionLength, mixerGroup.name + "Volume", mixerGroup), Segment.Update, "VolumeFade" + mixerGroup.name);
        }

        IEnumerator<float> FadeMixerVolume(float from, float to, float duration, string volumeName, AudioMixerGroup mixer)
        {
            float curTime = 0;
            float difference = to - from;
            float currentVolume;
            float newVolume;
            float clamped;
            // If duration is zero or less the loop never runs and the volume is left unchanged.
            while (curTime < duration)
            {
                curTime += Time.deltaTime;
                // Linear interpolation: fading from -80 to 0 over 0.5 s gives 0.5 × 80 = 40 at
                // 0.25 s, and 40 plus -80 is -40. The int cast truncates toward zero. The last
                // step can pass the duration (0.52 s gives 3.2, truncated to 3), and the clamp
                // then holds the value at the on level.
                currentVolume = (curTime / duration) * difference;
                newVolume = (int)(currentVolume + from);
                clamped = Mathf.Clamp(newVolume, valueVolumeOff, valueVolumeOn);
                mixer.audioMixer.SetFloat(volumeName, clamped);
                yield return Timing.WaitForSeconds(0.01f);
            }
        }
    }
}
