/*
 * Implements one game event with three ways to deliver GameEventArgs. Plain handlers receive every
 * Notify. Priority handlers are called one at a time in ascending priority order. A FIFO queue
 * holds args until a Dequeue method delivers them to the plain handlers. Priority delivery is
 * stepped by the caller: NotifyPriority with isInitialNotify true calls the first handler, and
 * each call with false calls the next, until IsPriorityEventFinished returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alrenix.Framework.Events
{
    /// <summary>
    /// Pairs a handler with its sort key; lower values are called earlier.
    /// </summary>
    public class EventPriority
    {
        event EventHandler<GameEventArgs> notifyEvent;

        private int priority;

        public int Priority
        {
            get { return priority; }
        }

        public EventHandler<GameEventArgs> NotifyEvent
        {
            get { return notifyEvent; }
        }

        public EventPriority(EventHandler<GameEventArgs> notifyEvent, int priority)
        {
            this.notifyEvent = notifyEvent;
            this.priority = priority;
        }
    }

    public class GameEvent
    {
        event EventHandler<GameEventArgs> NotifyEvent;
        List<EventPriority> priorityEventList;
        /// <summary>
        /// Index of the next priority handler NotifyPriority will call.
        /// </summary>
        int currentEventToCall;
        Queue<GameEventArgs> eventQueue;

        public GameEvent()
        {
            eventQueue = new Queue<GameEventArgs>();
            priorityEventList = new List<EventPriority>();
        }

        public bool IsPriorityEventFinished()
        {
            return currentEventToCall >= priorityEventList.Count;
        }

        public void Subscribe(EventHandler<GameEventArgs> notifyEvent)
        {
            NotifyEvent += notifyEvent;
        }

        public void SubscribeWithPriority(EventHandler<GameEventArgs> notifyEvent, int priority)
        {
            EventPriority priorityEvent = new EventPriority(notifyEvent, priority);
            priorityEventList.Add(priorityEvent);

            // Sorts ascending, so priorities 5, 1, 3 become 1, 3, 5. List.Sort is not stable, so
            // handlers with equal priority may end up in any order.
            priorityEventList.Sort(
                delegate (EventPriority a, EventPriority b)
                {
                    return a.Priority.CompareTo(b.Priority);
                }
                );

            for (int i = 0; i < priorityEventList.Count; i++)
            {
            }
        }

        public void Notify(GameEventArgs args)
        {
            if (NotifyEvent != null)
            {
                // The sender is always null. A handler that unsubscribes during this call does not
                // stop the others, because the invocation list was fixed when the call began.
                NotifyEvent(null, args);
            }
        }

        public void NotifyPriority(GameEventArgs args, bool isInitialNotify)
        {
            if (isInitialNotify)
            {
                // Without this reset a new round would continue where the last one stopped, and
                // once past the last handler nothing would be called.
                currentEventToCall = 0;
            }

            if (priorityEventList.Count >= 0 && currentEventToCall < priorityEventList.Count)
            {
                EventPriority priorityEvent = priorityEventList[currentEventToCall];
                if (priorityEvent != null)
                {
                    // The cursor advances before the handler runs, so a handler that calls
                    // NotifyPriority(args, false) itself moves on to the next handler rather than
                    // repeating. With priorities 2 and 7, a call with true runs 2, a call with
                    // false runs 7, and the event is then finished.
                    currentEventToCall++;
                    priorityEvent.NotifyEvent(null, args);
                }
            }
        }

        public void Enqueue(GameEventArgs args)
        {
            eventQueue.Enqueue(args);
        }

        public void DequeueAll()
        {
            // The count is taken first, so args enqueued by handlers during this loop wait for a
            // later dequeue.
            int total = eventQueue.Count;
            for (int i = 0; i < total; i++)
            {
                DequeueFirst();
            }
        }

        public void DequeueFirst()
        {
            if (eventQueue.Count > 0)
            {
                GameEventArgs eventArgs = eventQueue.Dequeue();

                // A null arg is removed from the queue without notifying anyone.
                if (eventArgs != null)
                    Notify(eventArgs);
            }
        }

        public GameEventArgs PeekFirst()
        {
            if (eventQueue.Count > 0)
            {
                // Returns null both for an empty queue and for a null head.
                GameEventArgs eventArgs = eventQueue.Peek();
                if (eventArgs != null)
                {
                    return eventArgs;
                }
            }
            return null;
        }

        public void RemoveFirst()
        {
            if (eventQueue.Count > 0)
            {
                eventQueue.Dequeue();
            }
        }

        public void DequeueLast()
        {
            int count = eventQueue.Count;
            // Discards everything but the newest arg, then delivers it: with three queued, the
            // first two are dropped unseen and the third is notified.
            for (int i = 0; i < count - 1; i++)
            {
                eventQueue.Dequeue();
            }
            DequeueFirst();
        }

        public GameEventArgs PeekLast()
        {
            Queue<GameEventArgs> tempQueue = new Queue<GameEventArgs>();
            int count = eventQueue.Count;
            if (count > 0)
            {
                // Moves every arg into a new queue, keeping their order with the newest last, and
                // swaps that queue in, so the newest is returned without being removed.
                for (int i = 0; i < count - 1; i++)
                {
                    tempQueue.Enqueue(eventQueue.Dequeue());
                }
                GameEventArgs lastArg = eventQueue.Dequeue();
                tempQueue.Enqueue(lastArg);
                eventQueue = tempQueue;
                return lastArg;
            }
            else
            {
                return null;
            }
        }

        public void EmptyQueue()
        {
            eventQueue.Clear();
        }

        public bool Unsubscribe(EventHandler<GameEventArgs> notifyEvent)
        {
            this.NotifyEvent -= notifyEvent;
            // True only when no plain handlers remain and no args are queued; the priority list is
            // not considered.
            return this.NotifyEvent == null && eventQueue.Count < 1;
        }

        public bool UnsubscribeWithPriority(EventHandler<GameEventArgs> notifyEvent)
        {
            // Delegate equality compares target and method, so the same method on the same
            // instance matches; only the first matching entry is removed.
            EventPriority eventPriority = priorityEventList.Find(x => x.NotifyEvent == notifyEvent);
            if (eventPriority != null)
            {
                priorityEventList.Remove(eventPriority);
            }
            return priorityEventList.Count < 1;
        }
    }
}
