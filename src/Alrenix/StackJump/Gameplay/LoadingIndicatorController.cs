/*
 * The spinner shown while the game waits for an ad.
 */
using Alrenix.Framework.Utility;
using UnityEngine;

namespace Alrenix.StackJump.Gameplay
{
    public class LoadingIndicatorController : Singleton<LoadingIndicatorController>
    {
        public GameObject indicator;

        public void ShowIndicator()
        {
            indicator.SetActive(true);
        }

        public void HideIndicator()
        {
            indicator.SetActive(false);
        }
    }
}
