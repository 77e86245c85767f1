/*
 * Drives the game's event bus singleton by event name. The tests cover a plain notify reaching
 * every subscriber of that name, and a priority chain that moves to the next handler only when the
 * running handler calls back. They also cover arguments queued on an event that reach subscribers
 * only when a dequeue call releases them, and peeking a single event's queue directly.
 */
using System;
using System.Collections.Generic;
using Alrenix.Framework.Events;
using Xunit;

namespace StackJump.Tests
{
    public class FrameworkEventsTests : EngineTest
    {
        GameEventManager Bus { get { return GameEventManager.Instance; } }

        [Fact]
        public void NotifyReachesEverySubscriberOfTheName()
        {
            List<string> heard = new List<string>();
            // Handler a joins the first two arguments; the "b1" result shows that
            // GameEventArgType.Default reads the first argument.
            EventHandler<GameEventArgs> a = (s, e) => heard.Add("a" + e.GetArg(0) + e.GetArg(1));
            EventHandler<GameEventArgs> b = (s, e) => heard.Add("b" + e.GetArg(GameEventArgType.Default));
            Bus.Subscribe("OnJump", a);
            Bus.Subscribe("OnJump", b);
            // a is also on OnDeath, but the result shows that only OnJump's subscribers ran, in
            // the order they subscribed.
            Bus.Subscribe("OnDeath", a);

            Bus.Notify("OnJump", new GameEventArgs(new object[] { 1, 2 }));
            Assert.Equal(new[] { "a12", "b1" }, heard);

            Bus.Unsubscribe("OnJump", a);
            // This is the params form of the arguments. With a unsubscribed, only b answers,
            // giving "b3".
            Bus.Notify("OnJump", new GameEventArgs(3, 4));
            Assert.Equal(new[] { "a12", "b1", "b3" }, heard);
        }

        [Fact]
        public void PriorityChainRunsInOrderAsEachHandlerCallsBack()
        {
            List<int> order = new List<int>();
            bool holdAtThree = true;
            // The priorities are subscribed out of order; the chain still runs from the lowest
            // number up: 1, 3, 5.
            foreach (int priority in new[] { 5, 1, 3 })
            {
                int p = priority;
                Bus.SubscribeWithPriority("OnGameEnd", (s, e) =>
                {
                    order.Add(p);
                    // While holdAtThree is set, the priority 3 handler does not call back, so the
                    // chain pauses there.
                    if (p != 3 || !holdAtThree)
                        Bus.NotifyCallback("OnGameEnd", e);
                }, p);
            }

            Bus.NotifyWithPriority("OnGameEnd", new GameEventArgs(1), true);
            Assert.Equal(new[] { 1, 3 }, order);

            // A NotifyCallback from outside any handler resumes the paused chain at the next
            // handler, priority 5.
            Bus.NotifyCallback("OnGameEnd", new GameEventArgs(1));
            Assert.Equal(new[] { 1, 3, 5 }, order);

            holdAtThree = false;
            // A new NotifyWithPriority starts again from priority 1, so with the hold lifted the
            // whole 1, 3, 5 chain runs once more.
            Bus.NotifyWithPriority("OnGameEnd", new GameEventArgs(1), true);
            Assert.Equal(new[] { 1, 3, 5, 1, 3, 5 }, order);
        }

        [Fact]
        public void QueuedArgsWaitUntilDequeued()
        {
            List<object> heard = new List<object>();
            // This is queued before anyone subscribes, yet it still reaches the later subscriber
            // once dequeued.
            Bus.Enqueue("ChallengeRewardEarned", new GameEventArgs("early"));
            Bus.Subscribe("ChallengeRewardEarned", (s, e) => heard.Add(e.GetArg(0)));
            Bus.Enqueue("ChallengeRewardEarned", new GameEventArgs("a"));
            Assert.Empty(heard);

            // Only the oldest entry, "early", is delivered; "a" stays queued.
            Bus.DequeueFirst("ChallengeRewardEarned");
            Assert.Equal(new object[] { "early" }, heard);
            Bus.Enqueue("ChallengeRewardEarned", new GameEventArgs("b"));
            Bus.Enqueue("ChallengeRewardEarned", new GameEventArgs("c"));
            // DequeueLast delivers the newest entry, "c".
            Bus.DequeueLast("ChallengeRewardEarned");
            Assert.Equal(new object[] { "early", "c" }, heard);

            Bus.Enqueue("ChallengeRewardEarned", new GameEventArgs("d"));
            Bus.Enqueue("ChallengeRewardEarned", new GameEventArgs("e"));
            // d and e arrive in the order they were enqueued.
            Bus.DequeueAll("ChallengeRewardEarned");
            Assert.Equal(new object[] { "early", "c", "d", "e" }, heard);
        }

        [Fact]
        public void PeekSeesTheOldestAndNewestWithoutRemoving()
        {
            // The event is used on its own, without the manager.
            GameEvent gameEvent = new GameEvent();
            GameEventArgs only = new GameEventArgs(1);
            gameEvent.Enqueue(only);
            // With one entry, the oldest and the newest are that same object; Assert.Same checks
            // identity.
            Assert.Same(only, gameEvent.PeekLast());
            Assert.Same(only, gameEvent.PeekFirst());

            GameEventArgs last = new GameEventArgs(2);
            gameEvent.Enqueue(last);
            // A second entry moves only the newest, and peeking removes nothing.
            Assert.Same(last, gameEvent.PeekLast());
            Assert.Same(only, gameEvent.PeekFirst());
        }
    }
}
