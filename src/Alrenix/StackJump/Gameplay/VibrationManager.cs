using Alrenix.Framework.Utility;
using UnityEngine;

namespace Alrenix.StackJump.Gameplay
{
    // Device haptics. There is no vibration motor here: the last kind asked for is kept and logged.
    public class VibrationManager : Singleton<VibrationManager>
    {
        public enum VibrationType
        {
            Light,
            Medium,
            Heavy,
            Success,
            SelectionChange
        }

        [System.NonSerialized] public VibrationType lastVibration;
        [System.NonSerialized] public int vibrationCount;

        public void Vibrate(VibrationType type)
        {
            lastVibration = type;
            vibrationCount++;
            Debug.Log("Vibrate: " + type);
        }
    }
}
