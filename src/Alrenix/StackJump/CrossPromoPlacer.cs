/*
 * Shows or hides the object held in `sub` when called, and Awake publishes this component through
 * the static Instance field.
 */
using UnityEngine;

namespace Alrenix.StackJump
{
    public class CrossPromoPlacer : MonoBehaviour
    {
        public static CrossPromoPlacer Instance;
        public Transform sub;

        public void Enable()
        {
            sub.gameObject.SetActive(true);
        }

        public void Disable()
        {
            sub.gameObject.SetActive(false);
        }

        private void Awake()
        {
            // If several of these exist, the last one to wake takes over Instance.
            Instance = this;
        }
    }

}
