/*
 * Shows the overall progress percentage through the NumbersUpdate component on progressText,
 * reloading in Start, whenever the object is enabled while ProgressManager exists, and when
 * OnReloadEvent runs. For the first five seconds after Start, SetNumber receives false as its
 * second argument, and true after that.
 */
using UnityEngine;
using UnityEngine.UI;
using Alrenix.Framework.Interface;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework.Progress
{
    public class ProgressMenuButton : MonoBehaviour
    {
        public Text progressText = null;

        private bool firstTime = true;

        // Use this for initialization
        void Start()
        {
            firstTime = true;
            Reload();
            // Invoke resolves the method by its string name, so renaming DisableFirstTime stops
            // this call from finding it.
            Invoke("DisableFirstTime", 5);
        }

        void OnEnable()
        {
            if (ProgressManager.InstanceExists())
            {
                Reload();
            }
        }

        void DisableFirstTime()
        {
            firstTime = false;
        }

        void Reload()
        {
            // Needs a NumbersUpdate component on progressText and an existing ProgressManager
            // instance.
            progressText.GetComponent<NumbersUpdate>().SetNumber(ProgressManager.Instance.ProgressPercentage, !firstTime);
        }

        void OnReloadEvent()
        {
            Reload();
        }
    }
}
