/*
 * ScriptableObject asset that lists the configured Stat definitions. StatManager reads them on
 * load, along with the out-of-currency event name and whether test values apply. WipeAllStats
 * overwrites each stat's saved value, samples and date.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Saving;
using System;
using UnityEngine;

namespace Alrenix.Framework.Stats
{
	[CreateAssetMenu(fileName = "StatsData", menuName = "Stats Data")]
	public class StatsData : ScriptableObject
	{
		[SerializeField]
		EventData eventData;
		[SerializeField]
		bool allowTestValue;
	
		public int OutOfCurrencyEventInt;
		public string OutOfCurrencyEvent;

		[SerializeField]
		Stat[] stats;

		/// <summary>
		/// Returns false whatever allowTestValue holds, so StatManager always loads saved values.
		/// </summary>
		public bool StatTestValueIsAllowed()
		{
			return false;
		}

		public Stat[] GetStats()
		{
			return stats;
		}
		/// <summary>
		/// Linear search that returns the first stat whose name matches exactly, or null.
		/// </summary>
		public Stat GetStat(string statName)
		{
			Stat thisStat = null;

			for (int i = 0; i < stats.Length; i++)
			{
				thisStat = stats[i];
				if (thisStat.GetStatName().Equals(statName))
				{
					return thisStat;
				}
			}

			return null;
		}
		public Stat GetStat (int id)
		{
			return stats[id];
		}

		public string[] GetStatStrings()
		{
			string[] strings = new string[stats.Length];

			for (int i = 0; i < stats.Length; i++)
			{
				strings[i] = stats[i].GetStatName();
			}

			return strings;
		}

		/// <summary>
		/// Resets saved data only: value 0, an empty sample array and today's date; AverageCount
		/// keys and live stats are left untouched.
		/// </summary>
		public void WipeAllStats ()
		{
			foreach (Stat thisStat in stats)
			{
				SaveManager.Save<object>(0, thisStat.GetStatName() + "Value");
                SaveManager.SaveArray<object>(new object[0], thisStat.GetStatName() + "Values");
				SaveManager.Save<DateTime>(DateTime.Now, thisStat.GetStatName() + "Date");
			}
		}
	}
}
