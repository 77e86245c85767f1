/*
 * Declares an empty class that is reachable through the Singleton<ChallengeCanvas> base and adds
 * no members of its own.
 */
using Alrenix.Framework.Utility;

namespace Alrenix.Module.Challenge
{
	public class ChallengeCanvas : Singleton<ChallengeCanvas>
	{
		
	}
}
