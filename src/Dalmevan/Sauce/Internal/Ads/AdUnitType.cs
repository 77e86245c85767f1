/*
 * The three ad formats, one ad unit each.
 */
namespace Dalmevan.Sauce.Internal.Ads
{
    public enum AdUnitType
    {
        Banner,
        Interstitial,
        RewardedVideo
    }
}
