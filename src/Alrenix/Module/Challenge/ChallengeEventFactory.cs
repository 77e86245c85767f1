/*
 * Binds game events to challenge models and views. Each handler subclass gets its target and puts
 * it in its pre-event state through SetDefault, then ChallengeEventFactory<T> stores it as a
 * delegate under an event name. RegisterAll subscribes the stored delegates with GameEventManager,
 * and DeleteAll unsubscribes them and drops them. The list is static per T, so model and view
 * handlers are kept apart. A handler gets events only if CreateEvent ran before RegisterAll.
 */
using System;
using System.Collections.Generic;
using Alrenix.Framework.Events;

namespace Alrenix.Module.Challenge
{
	/// <summary>
	/// A GameEventManager handler bound to one target (a challenge model or view).
	/// </summary>
	public abstract class ChallengeEventHandler<T>
	{
		/// <summary>
		/// CreateEvent assigns this through SetTarget before SetDefault runs, replacing anything a
		/// constructor set.
		/// </summary>
		protected T target;

		public void SetTarget( T target )
		{
			this.target = target;
		}

		/// <summary>
		/// Puts the target in the state it has before the event (applied when the handler is created).
		/// </summary>
		public virtual void SetDefault()
		{
		}

		public abstract void ExecuteEvent( object sender, GameEventArgs args );
	}

	/// <summary>
	/// Keeps the handlers created for the current targets: CreateEvent binds and applies the default,
	/// RegisterAll subscribes them, DeleteAll unsubscribes and forgets them.
	/// </summary>
	public static class ChallengeEventFactory<T>
	{
		/// <summary>
		/// The registered flag lets RegisterAll run again without subscribing an entry twice. It
		/// also makes DeleteAll unsubscribe only entries that were actually subscribed.
		/// </summary>
		private class Entry
		{
			public string eventName;
			public EventHandler<GameEventArgs> handler;
			public bool registered;
		}

		/// <summary>
		/// Each type argument gets its own list, because a generic class has separate static fields
		/// for each closed type.
		/// </summary>
		private static List<Entry> entries = new List<Entry>();

		public static void CreateEvent( string eventName, ChallengeEventHandler<T> handler, T target )
		{
			// A null or empty name returns before SetDefault, so the target keeps its state and
			// nothing is stored.
			if( string.IsNullOrEmpty( eventName ) )
				return;
			handler.SetTarget( target );
			handler.SetDefault();
			// The delegate is stored rather than rebuilt later, so Unsubscribe receives one equal
			// to the subscribed one, with the same method and target.
			entries.Add( new Entry { eventName = eventName, handler = handler.ExecuteEvent } );
		}

		public static void RegisterAll()
		{
			foreach( Entry entry in entries )
			{
				if( entry.registered )
					continue;
				GameEventManager.Instance.Subscribe( entry.eventName, entry.handler );
				entry.registered = true;
			}
		}

		public static void DeleteAll()
		{
			foreach( Entry entry in entries )
			{
				if( entry.registered )
					GameEventManager.Instance.Unsubscribe( entry.eventName, entry.handler );
			}
			// Entries that were never registered are cleared as well, so a later RegisterAll
			// starts from an empty list.
			entries.Clear();
		}
	}

	public class ObjectiveEventHandler : ChallengeEventHandler<IChallengeModel>
	{
		/// <summary>
		/// Adds the event's amount (its first argument when that is an int, else 1).
		/// </summary>
		public override void ExecuteEvent( object sender, GameEventArgs args )
		{
			object[] a = args == null ? null : args.GetArgs();
			// An event with arguments (5) adds 5. Null arguments, no arguments or a non-int first
			// argument such as 2.5f each add 1.
			int amount = a != null && a.Length > 0 && a[0] is int ? (int)a[0] : 1;
			target.UpdateProgress( amount );
		}
	}

	public class DuringActiveConditionEventHandler : ChallengeEventHandler<IChallengeModel>
	{
		public override void SetDefault()
		{
			// Progress is blocked until the active event arrives, so a During condition counts
			// only from that event on.
			target.SetDefaultProgressAllowed( false );
		}

		public override void ExecuteEvent( object sender, GameEventArgs args )
		{
			target.ToggleProgressAllowed( true );
		}
	}

	public class DuringExpireConditionEventHandler : ChallengeEventHandler<IChallengeModel>
	{
		public override void ExecuteEvent( object sender, GameEventArgs args )
		{
			target.ToggleProgressAllowed( false );
		}
	}

	public class FailureConditionEventHandler : ChallengeEventHandler<IChallengeModel>
	{
		public override void ExecuteEvent( object sender, GameEventArgs args )
		{
			target.SetConditionReached( false );
		}
	}

	public class RequiredConditionEventHandler : ChallengeEventHandler<IChallengeModel>
	{
		public override void SetDefault()
		{
			// The condition starts unmet, and only the required event sets it.
			target.SetDefaultConditionValue( false );
		}

		public override void ExecuteEvent( object sender, GameEventArgs args )
		{
			target.SetConditionReached( true );
		}
	}

	public class OnCompletionCheckEventHandler : ChallengeEventHandler<IChallengeModel>
	{
		private IChallengeModel model;

		public OnCompletionCheckEventHandler( IChallengeModel model )
		{
			this.model = model;
		}

		public override void ExecuteEvent( object sender, GameEventArgs args )
		{
			// This calls the model given to the constructor, not target, so the target that
			// CreateEvent assigns is not used here.
			model.CompletionCheck();
		}
	}

	public class ToggleViewEnabledEventHandler : ChallengeEventHandler<ChallengeView>
	{
		public ToggleViewEnabledEventHandler( ChallengeView view )
		{
			target = view;
		}

		public override void ExecuteEvent( object sender, GameEventArgs args )
		{
			// The first argument must be a boxed bool, otherwise the unboxing cast throws.
			target.ToggleEnabled( (bool)args.GetArg( 0 ) );
		}
	}

	public class ToggleSkipButtonEventHandler : ChallengeEventHandler<ChallengeView>
	{
		public ToggleSkipButtonEventHandler( ChallengeView view )
		{
			target = view;
		}

		public override void ExecuteEvent( object sender, GameEventArgs args )
		{
			target.ToggleSkipButton( (bool)args.GetArg( 0 ) );
		}
	}
}
