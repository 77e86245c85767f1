/*
 * Tracks named game statistics that are driven by the event system. StatManager builds a
 * name-to-Stat map from a StatsData asset and subscribes each Stat's OnEvent to that stat's event
 * name. It then restores each stat from SaveManager keys formed from the stat name plus a suffix.
 * Each event carries a value in argument 0 and an optional control code in argument 1. OnEvent
 * applies the value by stat type (running average, average of the top ten, maximum, or sum), marks
 * progress dirty and re-broadcasts on the update event. Saving writes the same keys back, either
 * synchronously or from a background thread after a delay.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Progress;
using Alrenix.Framework.Saving;
using Alrenix.Framework.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alrenix.Framework.Stats
{
	[Serializable]
	public class Stat
	{
		[SerializeField]
		int statEventIndex;
		[SerializeField]
		[Event]
		string statEvent;
		[SerializeField]
		string statName;
		[SerializeField]
		StatType statType;
		[SerializeField]
		public StatValue.StatValueType variableType;
		[SerializeField]
		StatResetPeriod statResetPeriod;

		/// <summary>
		/// Value applied instead of saved data when StatsData allows test values; Average and
		/// AverageTop stats also get ten copies of it as samples.
		/// </summary>
		[SerializeField]
		StatValue testValue;

		/* Derived Data */
		DateTime statDate;
		/// <summary>
		/// Sample count behind the running mean of Average stats; it is saved and loaded under the
		/// stat name plus "AverageCount".
		/// </summary>
		StatValue averageCount;
        /// <summary>
        /// Samples for AverageTop stats, at most ten, kept sorted ascending so index 0 is the
        /// smallest.
        /// </summary>
        List<StatValue> values = new List<StatValue>();

		public StatValue value;
		/// <summary>
		/// Marker codes read from event argument 1 in OnEvent; they are compared as exact integers.
		/// </summary>
		public const int ResetCode = 878565631;
		public const int RewardCode = 492876847;

		public string GetStatEvent()
		{
			return statEvent;
		}
		public string GetStatUpdateEvent()
		{
			return statEvent + "Update";
		}
		public string GetStatName()
		{
			return statName;
		}
		public StatResetPeriod GetStatResetPeriod()
		{
			return statResetPeriod;
		}
		public StatType GetStatType()
		{
			return statType;
		}
		public List<StatValue> GetStatValues()
		{
			return values;
		}
		/// <summary>
		/// Replacing the samples recomputes value as their mean, so a caller that wants a stored
		/// value must set it afterwards, as LoadStatValues does.
		/// </summary>
		public void SetStatValues(List<StatValue> values)
		{
			this.values = values;
			value = CalculateAverage();
		}

		public void SetStatValue(StatValue value)
		{
			this.value = value;
		}
		public void SetStatAVG (StatValue value)
		{
			averageCount = value;
		}
		public DateTime GetStatDate()
		{
			return statDate;
		}
		public void SetStatDate(DateTime statDate)
		{
			this.statDate = statDate;
		}
		public StatValue GetStatTestValue()
		{
			return testValue;
		}
		public StatValue GetStatAVG ()
		{
			return averageCount;
		}

		/// <summary>
		/// Forwards a "Reward" + name event onto this stat's own event with the same arguments, so
		/// it reaches OnEvent.
		/// </summary>
		public void CallEvent(object sender, GameEventArgs args)
		{
			SingletonClass<GameEventManager>.Instance.Notify(GetStatEvent(), args);
		}

		/// <summary>
		/// Argument 1, when present, is unboxed with an int cast, so a non-int there throws before
		/// anything is applied. A ResetCode zeroes only Current stats and skips adding the value.
		/// For other stat types the value in argument 0 is still applied. SetDirty and the update
		/// notification run on every path, including the error paths.
		/// </summary>
		public void OnEvent(object sender, GameEventArgs args)
		{
			bool reset = false;
			bool rewarded = false;

			if (args.GetArgs().Length > 0)
			{
				if (args.GetArgs().Length > 1)
				{
					if ((int)args.GetArgs()[1] == ResetCode)
					{
						if (statType == StatType.Current)
						{
							reset = true;
							value.ResetValue();
						}
					}

					if ((int)args.GetArgs()[1] == RewardCode)
					{
						rewarded = true;
					}
				}

				if (!reset)
				{
					if (args.GetArgs()[0] != null)
					{
						StatValue newValue = new StatValue(args.GetArgs()[0]);

						// Because && binds tighter than ||, the value is applied unless the event
						// carries RewardCode and the type is Current, Average or AverageTop.
						if (!rewarded || statType != StatType.Current && statType != StatType.Average && statType != StatType.AverageTop)
						{
							DoEvent(newValue);
						}
					}
					else
					{
						Debug.LogError("Event argument at index 0 is null. Value needed.");
					}
				}
			}
			else
			{
				Debug.LogError("Event argument at index 0 missing. Value needed.");
			}

			Singleton<ProgressManager>.Instance.SetDirty();
			SingletonClass<GameEventManager>.Instance.Notify(GetStatUpdateEvent(), args);
		}

		public bool CanSpendCurrency(int cost)
		{
			int currentValue = value.GetValue<int>();

			if (currentValue < cost)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// On success the method only broadcasts the negated cost with RewardCode on this stat's
		/// event. It returns true based solely on the earlier comparison; OnEvent decides whether
		/// the value changes.
		/// </summary>
		public bool TrySpendCurrency(int cost)
		{
			int currentValue = value.GetValue<int>();

			if (currentValue < cost)
			{
				// Not enough currency: the configured out-of-currency event fires instead and
				// nothing is sent to the stat.
				SingletonClass<GameEventManager>.Instance.Notify(Singleton<StatManager>.Instance.OutOfCurrencyEvent, new GameEventArgs());
				
				return false;
			}

			SingletonClass<GameEventManager>.Instance.Notify(GetStatEvent(), new GameEventArgs(-cost, RewardCode));

			return true;
		}

		private void DoEvent(StatValue value)
		{
			switch (statType)
			{
				case StatType.Average:
					DoAverageEvent(value);
					break;
				case StatType.AverageTop:
					DoAverageTopEvent(value);
					break;
				case StatType.Top:
					DoTopEvent(value);
					break;
				case StatType.Current:
					DoCurrentEvent(value);
					break;
				case StatType.Total:
					DoTotalEvent(value);
					break;
			}
		}

		/// <summary>
		/// Keeps an incremental mean: the first sample sets the count to 1 and copies the value.
		/// Each later sample gives new = (old * count + next) / (count + 1). For example, old 4.0
		/// with count 3 and next 8.0 gives (12 + 8) / 4 = 5.0 and count 4. Only Float stats are
		/// averaged; other types log a warning and leave everything unchanged.
		/// </summary>
		private void DoAverageEvent(StatValue value)
		{
			if (averageCount.GetValue<int>() < 1)
			{
				averageCount.SetValue(1);

				switch (variableType)
				{
					case StatValue.StatValueType.Float:
						this.value.SetValue(value.GetValue<float>());
						break;
					default:
						Debug.LogWarning("Not handling average type that isn't float!");
						break;
				}
			}
			else
			{
				switch (variableType)
				{
					case StatValue.StatValueType.Float:
						float nextValue = value.GetValue<float>();
						float currentValue = this.value.GetValue<float>();
						int count = averageCount.GetValue<int>();

						currentValue = (((currentValue * count) + nextValue) / (count + 1));
						this.value.SetValue(currentValue);
						averageCount.SetValue(count + 1);
						break;
					default:
						Debug.LogWarning("Not handling average type that isn't float!");
						break;
				}
			}
		}

		/// <summary>
		/// Collects the ten highest samples and sets value to their mean.
		/// </summary>
		private void DoAverageTopEvent(StatValue value)
		{
			float nextValue = value.GetValue<float>();

			if (values.Count < 10)
			{
				values.Add(nextValue);
				values.Sort((StatValue a, StatValue b) => a.GetValue<float>().CompareTo(b.GetValue<float>()));
			}
			else
			{
				// With the list full and sorted ascending, the first slot below the new sample is
				// index 0 whenever any slot is lower. The smallest entry is therefore dropped.
				// Samples [1,2,…,10] plus 7 become [2,…,7,7,…,10].
				for (int i = 0; i < 10; i++)
				{
					if (nextValue > values[i].GetValue<float>())
					{
						values[i] = nextValue;
						values.Sort((StatValue a, StatValue b) => a.GetValue<float>().CompareTo(b.GetValue<float>()));

						break;
					}
				}
			}

			this.value = CalculateAverage();
		}

		/// <summary>
		/// Keeps the maximum; the comparison uses StatValue's &gt; operator, and the winner is
		/// stored through its int value.
		/// </summary>
		private void DoTopEvent(StatValue value)
		{
			if (value > this.value)
			{
				this.value.SetValue(value.GetValue<int>());
			}
		}

		/// <summary>
		/// Current and Total both accumulate by addition; they differ only in OnEvent, where
		/// ResetCode and RewardCode affect Current.
		/// </summary>
		private void DoCurrentEvent(StatValue value)
		{
			this.value += value;
		}

		private void DoTotalEvent(StatValue value)
		{
			this.value += value;
		}

		/// <summary>
		/// Only Daily stats expire. The first call with an unset date just stamps the current time
		/// and returns false. A later call on a different calendar day restamps the date, clears
		/// the samples, zeroes value and returns true.
		/// </summary>
		public bool IsExpired()
		{
			switch (statResetPeriod)
			{
				case StatResetPeriod.Daily:
					if (statDate == default(DateTime))
					{
						statDate = DateTime.Now;
					}
					else if (DateTime.Now.Date != statDate.Date)
					{
						statDate = DateTime.Now;
						values = new List<StatValue>();
						value = 0;
						return true;
					}
					break;
			}

			return false;
		}

		public bool IsTemporary ()
		{
			return (statResetPeriod != StatResetPeriod.Never);
		}

		/// <summary>
		/// Mean of the samples, written into value and returned. An empty list divides 0 by 0 and
		/// yields NaN.
		/// </summary>
		private StatValue CalculateAverage()
		{
			float total = 0.0f;
			foreach (StatValue thisValue in values)
			{
				total += thisValue.GetValue<float>();
			}

			value.SetValue(total / values.Count);

			return value;
		}
	}

	/// <summary>
	/// Unity singleton that owns the live stat map and moves it between the StatsData asset, the
	/// event manager and saved data.
	/// </summary>
	public class StatManager : Singleton<StatManager>
	{
		[SerializeField]
		StatsData statsData;
		[SerializeField]
		bool loadStatsOnAwake = true;
		[SerializeField]
		bool saveStatsOnDestroy = true;

		public bool LoggingEnabled;

		Dictionary<string, Stat> stats = new Dictionary<string, Stat>();

		/// <summary>
		/// Copied from StatsData on awake; TrySpendCurrency broadcasts it when a spend is refused.
		/// </summary>
		[HideInInspector]
		public string OutOfCurrencyEvent;

		protected override void AwakeSingleton()
		{
			if (loadStatsOnAwake)
			{
				GetStatsFromStatsData();
			}

			if (statsData)
			{
				OutOfCurrencyEvent = statsData.OutOfCurrencyEvent;
			}
		}

		public void LoadAllStats()
		{
			GetStatsFromStatsData();
		}

		/// <summary>
		/// Each stat is saved under four keys: name plus "Value", "AverageCount", "Date" and
		/// "Values".
		/// </summary>
		public void SaveAllStats(bool logEverything = true)
		{
			foreach (KeyValuePair<string, Stat> kvp in stats)
			{
				Stat thisStat = kvp.Value;
				StatValue thisValue = thisStat.value;
				DateTime thisDate = thisStat.GetStatDate();

				if (logEverything)
				{
					LogString("Saving stat " + thisStat.GetStatName() + " with value " + thisValue.ToString(null));
				}

				StatValue.Save(thisValue, thisStat.GetStatName() + "Value");
				StatValue.Save(thisStat.GetStatAVG(), thisStat.GetStatName() + "AverageCount");
				SaveManager.Save<DateTime>(thisDate, thisStat.GetStatName() + "Date");

                StatValue[] thisValues = thisStat.GetStatValues().ToArray();
                StatValue.SaveArray<object>(thisValues, thisStat.GetStatName() + "Values");
            }
		}

		/* Save all stats on a thread, used for exit save, to prevent lockup on application close */
		public void SaveAllStatsAsyncDelay(float delay = 0.0f)
		{
			StartCoroutine(_SaveAllStatsAsyncDelay(delay));
		}

		IEnumerator _SaveAllStatsAsyncDelay(float delay = 0.0f)
		{
			yield return new WaitForSeconds(delay);

			// A shallow copy of the map is taken on the main thread, so the thread iterates a
			// fixed set of entries even if stats is replaced by a reload.
			Dictionary<string, Stat> statsToSave = new Dictionary<string, Stat>(stats);
			System.Threading.Thread thread = new System.Threading.Thread(delegate ()
			{
				System.Threading.Thread.CurrentThread.IsBackground = true;
                WaitForEndOfFrame eofd = new WaitForEndOfFrame();

                foreach (KeyValuePair<string, Stat> kvp in statsToSave)
				{
					Stat thisStat = kvp.Value;
					StatValue thisValue = thisStat.value;
					DateTime thisDate = thisStat.GetStatDate();

					LogString("Saving stat " + thisStat.GetStatName() + " with value " + thisValue.ToString(null));

                    StatValue.Save(thisValue, thisStat.GetStatName() + "Value");
                    StatValue.Save(thisStat.GetStatAVG(), thisStat.GetStatName() + "AverageCount");
                    SaveManager.Save<DateTime>(thisDate, thisStat.GetStatName() + "Date");

					StatValue[] thisValues = thisStat.GetStatValues().ToArray();
					StatValue.SaveArray<object>(thisValues, thisStat.GetStatName() + "Values");
				}
			});

			thread.Start();
		}

		/// <summary>
		/// Returns a StatValue of 0 when no stat has that name, so callers cannot tell a missing
		/// stat from a zero one.
		/// </summary>
		public StatValue GetStatValue(string statName)
		{
			StatValue value = 0;
			Stat stat;

			if (stats.TryGetValue(statName, out stat))
			{
				value = stat.value;
			}

			return value;
		}
		/// <summary>
		/// Returns null and logs when the name is absent or maps to null.
		/// </summary>
		public Stat GetStatFromName(string statName)
		{
			Stat outStat = null;

			if (stats.TryGetValue(statName, out outStat))
			{
				if (outStat != null)
				{
					return outStat;
				}
			}

			LogString(string.Format("Could not find stat with name {0}!", statName));

			return outStat;
		}

		/// <summary>
		/// Rebuilds the map from scratch. The first stat with a given name wins and later
		/// duplicates are only logged. Each accepted stat is unsubscribed and then subscribed, so
		/// calling this again through LoadAllStats re-registers the same handler. Current and Total
		/// stats also listen on "Reward" + name.
		/// </summary>
		private void GetStatsFromStatsData()
		{
			stats = new Dictionary<string, Stat>();

			if (statsData != null)
			{
				foreach (Stat thisStat in statsData.GetStats())
				{
					string statName = thisStat.GetStatName();

					if (stats.ContainsKey(statName))
					{
						LogString("Duplicate stat name " + statName + " found!");
					}
					else
					{
						LogString("StatManager: Added stat " + statName);
						stats.Add(statName, thisStat);

						SingletonClass<GameEventManager>.Instance.Unsubscribe(thisStat.GetStatEvent(), thisStat.OnEvent);
						SingletonClass<GameEventManager>.Instance.Subscribe(thisStat.GetStatEvent(), thisStat.OnEvent);

						if (thisStat.GetStatType() == StatType.Current || thisStat.GetStatType() == StatType.Total)
						{
							SingletonClass<GameEventManager>.Instance.Unsubscribe("Reward" + thisStat.GetStatName(), thisStat.CallEvent);
							SingletonClass<GameEventManager>.Instance.Subscribe("Reward" + thisStat.GetStatName(), thisStat.CallEvent);
						}

						if (statsData.StatTestValueIsAllowed())
						{
							ApplyStatTestValues(thisStat);
						}
						else
						{
							// A load failure is logged and the remaining loading steps for that
							// stat are skipped, but the loop continues with the next stat.
							try
							{
								LoadStatValues(thisStat);
							}
							catch (Exception)
							{
								Debug.LogError("Exception thrown while trying to load stats!");
							}
						}
					}

					// Runs for every stat from the asset, duplicates included, giving an untyped
					// value the configured variable type.
					if (thisStat.value.type == StatValue.StatValueType.Undefined)
					{
						thisStat.value.SetType(thisStat.variableType);
					}
				}
			}
			else
			{
				LogString("No StatsData assigned to StatManager!");
			}
		}

		private void ApplyStatTestValues(Stat stat)
		{
			StatValue testValue = stat.GetStatTestValue();
			// For Average types, SetStatValues then replaces value with the mean of ten identical
			// copies, which is the test value again.
			stat.SetStatValue(testValue);

			if (stat.GetStatType() == StatType.Average || stat.GetStatType() == StatType.AverageTop)
			{
				List<StatValue> thisValues = new List<StatValue>();

				for (int i = 0; i < 10; i++)
				{
					thisValues.Add(testValue);
				}

				stat.SetStatValues(thisValues);
			}
		}

		/// <summary>
		/// The order matters: the samples go in first and their mean is then overwritten by the
		/// saved value. A temporary stat is checked for expiry last, so a stale daily stat is
		/// cleared right after loading. The return value of that check is ignored.
		/// </summary>
		private void LoadStatValues(Stat stat)
		{
			StatValue[] arrayValues = StatValue.LoadArray<object>(stat.GetStatName() + "Values");
            List<StatValue> listValues = ToList(arrayValues);
            stat.SetStatValues(listValues);

			StatValue value = StatValue.Load<object>(stat.GetStatName() + "Value");
			stat.SetStatValue(value);
			LogString("Loaded stat " + stat.GetStatName() + " with value " + value.ToString(null));

			StatValue avgCount = StatValue.Load<int>(stat.GetStatName() + "AverageCount");
			stat.SetStatAVG(avgCount);
			stat.SetStatDate(SaveManager.Load<DateTime>(stat.GetStatName() + "Date"));

			if (stat.IsTemporary())
			{
				stat.IsExpired();
			}
		}

		/// <summary>
		/// Static so it needs no manager instance. It removes the saved keys derived from the stat
		/// name, including "ValuesType".
		/// </summary>
		public static void DeleteStat (Stat stat)
		{
			SaveManager.Delete(stat.GetStatName() + "ValuesType");
			SaveManager.Delete(stat.GetStatName() + "Values");
			SaveManager.Delete(stat.GetStatName() + "Value");
			SaveManager.Delete(stat.GetStatName() + "AverageCount");
			SaveManager.Delete(stat.GetStatName() + "Date");
		}

        private List<StatValue> ToList (StatValue[] array)
        {
            List<StatValue> list = new List<StatValue>();

            if (array != null)
            {
                foreach (StatValue value in array)
                {
                    list.Add(value);
                }
            }

            return list;
        }

		/// <summary>
		/// Saves synchronously with full logging when enabled.
		/// </summary>
		void OnDestroy()
		{
			if (saveStatsOnDestroy)
			{
				SaveAllStats();
			}
		}

		/* For debug / monitoring purposes only */
		private void LogString(string str)
		{
			if (LoggingEnabled)
			{
				Debug.Log(str);
			}
		}
	}
}
