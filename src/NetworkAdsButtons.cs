/*
 * Labels one ad network's row and wires its banner, interstitial and rewarded buttons to show
 * those ads. A format passed as null leaves its button disabled and without a listener. The
 * getters return the buttons so the caller can recolour them by load state.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevan.Sauce.Internal.Ads;

public class NetworkAdsButtons : MonoBehaviour
{

    [SerializeField] private Text networkName;
    [SerializeField] private Button bannerBtn;
    [SerializeField] private Button fsBtn;
    [SerializeField] private Button rvBtn;

    public Button GetBannerBtn() {
        return bannerBtn;
    }

    public Button GetFSBtn() {
        return fsBtn;
    }

    public Button GetRVBtn() {
        return rvBtn;
    }

    /// <summary>
    /// Each call adds new listeners, so calling this twice on one row makes a single click show the
    /// ad twice.
    /// </summary>
    public void SetAds(string name, BannerAd banner, InterstitialAd inters, RewardedVideoAd video)
    {
        networkName.text = name;

        if (banner == null) {
            bannerBtn.interactable = false;
        } else {
            bannerBtn.onClick.AddListener(() =>
            {
                banner.Show();
            });

        }

        if (inters == null) {
            fsBtn.interactable = false;
        } else {
            fsBtn.onClick.AddListener(() =>
            {
                inters.Show();
            });
        }
 
        if (video == null) {
            rvBtn.interactable = false;
        } else {
            rvBtn.onClick.AddListener(() =>
            {
                video.Show();
            });
        }
  
    }
}
