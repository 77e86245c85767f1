/*
 * Forwards a named GameEventManager event to an inspector UnityEvent, subscribing in Start and
 * unsubscribing in OnDestroy.
 */
using UnityEngine;
using Alrenix.Framework.Utility;
using System;

namespace Alrenix.Framework.Events
{
    public class EventSubscriber : MonoBehaviour
    {
        [SerializeField]
        private string eventName;

        [SerializeField]
        private UnityEngine.Events.UnityEvent onEvent;

        void Start()
        {
            SingletonClass<GameEventManager>.Instance.Subscribe(eventName, OnEvent);
        }

        private void Update()
        {

        }

        private void OnDestroy()
        {
            // Checks InstanceExists first, so no unsubscribe is attempted when no manager instance
            // exists.
            if(SingletonClass<GameEventManager>.InstanceExists())
                SingletonClass<GameEventManager>.Instance.Unsubscribe(eventName, OnEvent);
        }

        /// <summary>
        /// The sender and args are ignored; only the inspector event fires.
        /// </summary>
        private void OnEvent(System.Object sender, GameEventArgs args)
        {
            onEvent.Invoke();
        }
    }
}
