/*
 * The player's split-test group. It is drawn once at random among the variants the game checks and kept
 * in PlayerPrefs, so every later call and start answers the same. An empty value is the control group,
 * answered as null.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Core
{
    internal static class DalmevanCohort
    {
        const string kCohort = "DalmevanSauce_Cohort";
        static readonly string[] Cohorts = { string.Empty, "Currency", "LevelingProgression" };

        internal static string GetPlayerCohort()
        {
            if (!PlayerPrefs.HasKey(kCohort))
            {
                PlayerPrefs.SetString(kCohort, Cohorts[Random.Range(0, Cohorts.Length)]);
                PlayerPrefs.Save();
            }

            string cohort = PlayerPrefs.GetString(kCohort);
            return cohort == string.Empty ? null : cohort;
        }
    }
}
