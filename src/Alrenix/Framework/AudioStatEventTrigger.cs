/*
 * Subscribes to a named GameEventManager event in Start and, on each event, branches on the signed
 * amount it carries to choose between a positive and a negative sound name.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework
{
    public class AudioStatEventTrigger : MonoBehaviour
    {
        public string statEventName = "UpdateCurrency";

        public string positiveSound = "CurrencyReward";
        public string negativeSound = "CurrencyRemove";

        void Start()
        {
            SingletonClass<GameEventManager>.Instance.Subscribe(statEventName, StatEventEndpoint);
        }

        void OnDestroy()
        {
            SingletonClass<GameEventManager>.Instance.Unsubscribe(statEventName, StatEventEndpoint);
        }

        private void StatEventEndpoint(System.Object sender, GameEventArgs args)
        {
            // The Default arg is unboxed straight to int, so it must have been stored as a boxed
            // int; any other type throws InvalidCastException. An amount of zero takes the
            // negative branch.
            int amount = (int)args.GetArg(GameEventArgType.Default);
            if (amount > 0)
            {
                if (positiveSound.Length > 0)
                {
                    AudioController.Play(positiveSound);
                }
                    
            }
            else if (negativeSound.Length > 0)
            {
                AudioController.Play(negativeSound);
            }
        }
    }
}
