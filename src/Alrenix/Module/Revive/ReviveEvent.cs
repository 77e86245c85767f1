/*
 * Names the string events of the revive flow. ReviveManager subscribes to OnReviveRequestEvent and
 * OnPayEvent and raises OnReviveUnsuccessful.
 */
using UnityEngine;

namespace Alrenix.Module.Revive
{
	public class ReviveEvent
	{
		public const string OnReviveRequestEvent = "OnReviveRequestEvent";
		public const string OnReviveUnsuccessful = "OnReviveUnsuccessful";

		public const string OnReviveAccepted = "OnReviveAccepted";
		public const string OnReviveRefused = "OnReviveRefused";

		public const string OnReviveAdRequestEvent = "OnReviveAdRequestEvent";
		public const string OnReviveAdWatched = "OnReviveAdWatched";
		public const string OnReviveAdClosedEarly = "OnReviveAdClosedEarly";
		public const string OnPayEvent = "OnPayEvent";
	}
}
