using UnityEngine;

namespace Alrenix.Module.Challenge
{
	public enum ChallengeType
	{
		Static,
		Dynamic
	}

	/// <summary>
	/// One challenge: an (X,Y,Z) row per iteration. X is the target, Y (when at least 1) the upper bound of a
	/// range, Z (when more than 1) the number of runs that must each reach X. A dynamic challenge adds the
	/// current value of its stat to X and Y when it is built.
	/// </summary>
	[CreateAssetMenu( fileName = "Challenge1", menuName = "Alrenix Template/Challenge" )]
	public class ChallengeData : ScriptableObject
	{
		public ChallengeSettings settings;

		[Header( "Goal" )]
		public string objective;
		public string condition;
		public ChallengeType challengeType;
		public string dynamicStat;
		public Vector3[] values;

		[Header( "Kind" )]
		public bool exactValue;
		public bool inARow;
		public bool inOneRun;

		[Header( "Text" )]
		public string challengeDescription;
		public string challengeDescriptionTerm;

		public ChallengeSettings GetSettings()
		{
			return settings;
		}

		public string GetObjective()
		{
			return objective;
		}

		public string GetCondition()
		{
			return condition;
		}

		public ChallengeType GetChallengeType()
		{
			return challengeType;
		}

		public string GetDynamic()
		{
			return dynamicStat;
		}

		public int GetValueIterationCount()
		{
			return values.Length;
		}

		public int GetValueX( int iteration, int dynamicValue )
		{
			return (int)values[iteration].x + ( challengeType == ChallengeType.Dynamic ? dynamicValue : 0 );
		}

		public int GetValueY( int iteration, int valueX )
		{
			if( values[iteration].y < 1f )
				return 0;
			return (int)values[iteration].y + valueX - (int)values[iteration].x;
		}

		public int GetValueZ( int iteration )
		{
			return (int)values[iteration].z;
		}

		public bool IsExactValue()
		{
			return exactValue;
		}

		public bool IsInARow()
		{
			return inARow;
		}

		public bool InOneRun()
		{
			return inOneRun;
		}

		public string GetFilteredChallengeText( int x, int y, int z )
		{
			return challengeDescription.Replace( "{X}", x.ToString() ).Replace( "{Y}", y.ToString() ).Replace( "{Z}", z.ToString() );
		}
	}
}
