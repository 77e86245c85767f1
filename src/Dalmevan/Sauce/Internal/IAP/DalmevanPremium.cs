/*
 * Premium (ads removed) state, kept in PlayerPrefs so it holds on every later start.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal.IAP
{
    internal static class DalmevanPremium
    {
        const string kPremium = "DalmevanPremium_Enabled";

        internal static bool IsPremium()
        {
            return PlayerPrefs.GetInt(kPremium, 0) == 1;
        }

        internal static void EnablePremium()
        {
            PlayerPrefs.SetInt(kPremium, 1);
            PlayerPrefs.Save();
        }
    }
}
