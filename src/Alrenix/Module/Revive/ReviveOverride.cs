using Alrenix.Framework.Events;

namespace Alrenix.Module.Revive
{
	/// <summary>
	/// A hook that may replace ReviveManager's revive check for a revive request.
	/// </summary>
	public delegate CanDoRevive ReviveOverride( GameEventArgs args );
}
