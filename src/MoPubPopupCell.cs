/*
 * A UI row for one ad unit. SetAdUnitInfos displays the unit's name and stores its id and type.
 * TestAd then sends the id to the matching show method of the shared ads manager, placing banners
 * at the bottom center.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoPubPopupCell : MonoBehaviour
{

    [SerializeField]
    Text adUnitName;

    [SerializeField]
    Button testButton;

    string adUnit;
    AdType adType;

    public void SetAdUnitInfos(string adUnitName, string adUnit, AdType adType)
    {
        this.adUnit = adUnit;
        this.adUnitName.text = adUnitName;
        this.adType = adType;
    }

    /// <summary>
    /// The results of the show calls are ignored, so an interstitial or rewarded unit that is not
    /// ready yet shows nothing.
    /// </summary>
    public void TestAd()
    {
        switch (adType)
        {
            case AdType.BANNER:
                Debug.Log("show banner");
                SDKBundleManager.Instance.adsManager.ShowBanner(adUnit, MoPubBase.AdPosition.BottomCenter);
                break;
            case AdType.INTERSTITIAL:
                Debug.Log("show inter");
                SDKBundleManager.Instance.adsManager.ShowInterstitial(adUnit);
                break;
            case AdType.REWARDEDVIDEO:
                Debug.Log("show rv");
                SDKBundleManager.Instance.adsManager.ShowRewardedVideo(adUnit);
                break;
        }
    }
}
