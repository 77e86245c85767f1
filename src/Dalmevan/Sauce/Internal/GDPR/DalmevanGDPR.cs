/*
 * GDPR state: it applies when the device's region is in the European Economic Area or the United
 * Kingdom; consent is the choice the player made, kept in PlayerPrefs (none until given).
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.GDPR
{
    internal static class DalmevanGDPR
    {
        const string kConsent = "DalmevanGDPR_Consent";
        static readonly string[] GdprRegions = { "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IS", "IT", "LV", "LI", "LT", "LU", "MT", "NL", "NO", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "GB" };

        internal static bool IsGdprApplicable()
        {
            return Array.IndexOf(GdprRegions, RegionInfo.CurrentRegion.TwoLetterISORegionName) >= 0;
        }

        internal static bool HasConsent()
        {
            return PlayerPrefs.GetInt(kConsent, 0) == 1;
        }
    }
}
