/*
 * The ad mediation the ads are built on. None (0) means not chosen yet.
 */
namespace Dalmevan.Sauce.Internal.Ads
{
    public enum MediationType
    {
        None = 0,
        Mopub = 1
    }
}
