/*
 * Shows the currency total in a Text from a local stat, updated in two ways. OnCurrencyPickup adds
 * a delta taken from the event's first argument, and UpdateCurrency reloads the stored
 * TotalCurrency stat. BlockUpdate freezes both. A bump animation plays for nonzero changes once
 * the game has run for a second.
 */
using UnityEngine;
using UnityEngine.UI;
using Alrenix.Framework;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;

namespace Alrenix.StackJump.UI
{
    public class CurrencyCounter : MonoBehaviour
    {
        public static CurrencyCounter Instance;

        /// <summary>
        /// Looks up the Text component on first use and caches it.
        /// </summary>
        private Text text { get { return _text ? _text : (_text = GetComponent<Text>()); } }
        private Text _text;
        [HideInInspector]
        public bool BlockUpdate;

        public AlrenixAnimator Animation;

        int stat;

        // Use this for initialization
        void Start()
        {
            Instance = this;
            SingletonClass<GameEventManager>.Instance.Subscribe("OnCurrencyPickup", OnUpdateAdditive);
            SingletonClass<GameEventManager>.Instance.Subscribe("UpdateCurrency", OnUpdate);
            // Syncs with the stored total at start. Since Time.time is usually below 1 then, it
            // does not animate.
            OnUpdate(null, null);
        }

        private void OnUpdateAdditive(object sender, Framework.Events.GameEventArgs args)
        {
            if (!BlockUpdate)
            {
                // The event's first argument must be a boxed int, or the cast throws.
                int changeStat = (int)args.GetArg(0);
                stat += changeStat;
                text.text = stat.ToString();
                Debug.Log("Currency ticker set to " + stat);
                // Skips the bump during the first second. The scale is reset before each bump so
                // repeated pickups start from full size.
                if (Time.time >= 1.0f && changeStat != 0)
                {
                    Animation.transform.localScale = Vector3.one;
                    Animation.DoAnimate();
                }
            }
        }

        private void OnUpdate(object sender, Framework.Events.GameEventArgs args)
        {
            if (!BlockUpdate)
            {
                int previousStat = stat;
                // Replaces the local value with the stored total. For example, 40 shown and 55
                // stored gives 55 and a bump.
                stat = StatManager.Instance.GetStatValue("TotalCurrency").GetValue<int>();
                text.text = stat.ToString();
                Debug.Log("Currency ticker set to " + stat);
                if (Time.time >= 1.0f && stat != previousStat)
                {
                    Animation.transform.localScale = Vector3.one;
                    Animation.DoAnimate();
                }
            }
        }
    }
}
