/*
 * The game's event bus: one GameEvent per event name, created on first subscribe or enqueue. Sending to
 * a name nobody subscribed to, or to a null or empty name, does nothing.
 */
using System;
using System.Collections.Generic;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework.Events
{
    public class GameEventManager : SingletonClass<GameEventManager>
    {
        Dictionary<string, GameEvent> gameEvents = new Dictionary<string, GameEvent>();

        GameEvent GetGameEvent(string eventName, bool create)
        {
            GameEvent gameEvent = null;
            if (!string.IsNullOrEmpty(eventName) && !gameEvents.TryGetValue(eventName, out gameEvent) && create)
            {
                gameEvent = new GameEvent();
                gameEvents.Add(eventName, gameEvent);
            }
            return gameEvent;
        }

        public void Subscribe(string eventName, EventHandler<GameEventArgs> handler)
        {
            GameEvent gameEvent = GetGameEvent(eventName, true);
            if (gameEvent != null)
                gameEvent.Subscribe(handler);
        }

        public void SubscribeWithPriority(string eventName, EventHandler<GameEventArgs> handler, int priority)
        {
            GameEvent gameEvent = GetGameEvent(eventName, true);
            if (gameEvent != null)
                gameEvent.SubscribeWithPriority(handler, priority);
        }

        public void Unsubscribe(string eventName, EventHandler<GameEventArgs> handler)
        {
            GameEvent gameEvent = GetGameEvent(eventName, false);
            if (gameEvent != null)
                gameEvent.Unsubscribe(handler);
        }

        public void Notify(string eventName, GameEventArgs args)
        {
            GameEvent gameEvent = GetGameEvent(eventName, false);
            if (gameEvent != null)
                gameEvent.Notify(args);
        }

        /// <summary>
        /// Calls the first priority handler when isInitialNotify is true, else the next one.
        /// </summary>
        public void NotifyWithPriority(string eventName, GameEventArgs args, bool isInitialNotify)
        {
            GameEvent gameEvent = GetGameEvent(eventName, false);
            if (gameEvent != null)
                gameEvent.NotifyPriority(args, isInitialNotify);
        }

        /// <summary>
        /// Called by a priority handler when it is done, to pass the event on to the next one.
        /// </summary>
        public void NotifyCallback(string eventName, GameEventArgs args)
        {
            NotifyWithPriority(eventName, args, false);
        }

        public void Enqueue(string eventName, GameEventArgs args)
        {
            GameEvent gameEvent = GetGameEvent(eventName, true);
            if (gameEvent != null)
                gameEvent.Enqueue(args);
        }

        public void DequeueAll(string eventName)
        {
            GameEvent gameEvent = GetGameEvent(eventName, false);
            if (gameEvent != null)
                gameEvent.DequeueAll();
        }

        public void DequeueFirst(string eventName)
        {
            GameEvent gameEvent = GetGameEvent(eventName, false);
            if (gameEvent != null)
                gameEvent.DequeueFirst();
        }

        public void DequeueLast(string eventName)
        {
            GameEvent gameEvent = GetGameEvent(eventName, false);
            if (gameEvent != null)
                gameEvent.DequeueLast();
        }
    }
}
