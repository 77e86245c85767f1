/*
 * Turns an Escape key press into one back action chosen by priority. Listeners of OnBackButton
 * register a handler with SetPriority during the Notify call, and only the highest-priority
 * handler runs.
 */
using System;
using System.Collections.Generic;
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.UI
{
    public class BackButton : MonoBehaviour
    {
        public static string OnBackButton = "OnBackButtonPressed";
        public static string OnBackButtonConfirmed = "OnBackButtonConfirmed";


        public static Dictionary<EventHandler<GameEventArgs>, int> PriorityList = new Dictionary<EventHandler<GameEventArgs>, int>();
        
        public static void SetPriority(int priority, EventHandler<GameEventArgs> gameEvent)
        {
            if(!PriorityList.ContainsKey(gameEvent))
                PriorityList.Add(gameEvent, priority);
        }
        
        void Update()
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                // Cleared first so only handlers registered during this press compete.
                PriorityList.Clear();
                
                SingletonClass<GameEventManager>.Instance.Notify(OnBackButton, new GameEventArgs());
                // Null is the no-op fallback when nobody registers. On equal priorities the first
                // one enumerated wins, since the test is strictly greater.
                EventHandler<GameEventArgs> gameEvent = Null;
                int priority = -1;

                foreach (var pair in PriorityList)
                    if (pair.Value > priority)
                    {
                        priority = pair.Value;
                        gameEvent = pair.Key;
                    }

                gameEvent(this, new GameEventArgs());
            }
        }

        void Null(object sender, GameEventArgs args) {}
        

    }
}
