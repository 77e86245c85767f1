/*
 * Plays the sound with audioID through AudioController, resetting that ID's pitch before playing.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Alrenix.Framework
{
    public class AudioPlayTrigger : MonoBehaviour
    {
        public string audioID;

        public void PlaySound()
        {
            AudioController.ResetPitch(audioID);
            AudioController.Play(audioID);
        }

    }
}
