/*
 * Plays one of two sound IDs depending on the new toggle state; with the defaults, true plays
 * "ToggleOn" and false plays "ToggleOff".
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Alrenix.Framework
{
    public class AudioToggleTrigger : MonoBehaviour
    {
        public string onAudioToTrigger = "ToggleOn";
        public string offAudioToTrigger = "ToggleOff";

        public void PlaySound(bool isOn)
        {
            AudioController.Play(isOn ? onAudioToTrigger : offAudioToTrigger);
        }
    }
}
