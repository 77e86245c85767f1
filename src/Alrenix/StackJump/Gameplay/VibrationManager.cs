using Alrenix.Framework.Utility;
using UnityEngine;

namespace Alrenix.StackJump.Gameplay
{
    // Device haptics. There is no vibration motor here: the kind asked for is logged.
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

        public void Vibrate(VibrationType type)
        {
            Debug.Log("Vibrate: " + type);
        }
    }
}
