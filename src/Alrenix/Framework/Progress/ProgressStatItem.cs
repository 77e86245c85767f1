/*
 * Displays one StatManager stat, looked up by StatName, in the Text on the same object using an
 * "N" numeric format with Decimals places.
 */
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.Framework.Progress
{
    public class ProgressStatItem : MonoBehaviour
    {
        public int StatID = 0;
        public string StatName = null;
        public int Decimals = 0;

        Text StatText = null;

        void Awake()
        {
            // Cached here, so UpdateMenu must not run before Awake.
            StatText = transform.GetComponent<Text>();
        }

        public void UpdateMenu()
        {
            var val = StatManager.Instance.GetStatValue(StatName);
            // An INT stat overwrites Decimals with 0 on this component, turning an "N2" setup into
            // "N0" from then on.
            if (val.type == StatValueEnum.INT)
                Decimals = 0;
            StatText.text = val.ToString("N" + Decimals.ToString());
        }
    }
}
