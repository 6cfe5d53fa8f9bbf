using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's side of the ads: takes the SDK bundle's ad events, counts and logs what is shown,
/// and pays the rewarded choices once their video gives its reward.
/// </summary>
public class AdvertisementManager : MonoBehaviour, MoPubBannerLifecycle, MoPubInterstitialLifecycle, MoPubRVLifecycle
{
    public static AdvertisementManager _Instance;

    /// <summary>The reward of the video being shown, paid when the SDK reports the reward.</summary>
    Action pendingReward;

    void Awake()
    {
        _Instance = this;
        AdsManager ads = SDKBundleManager.Instance.adsManager;
        ads.BannerCallbacks = this;
        ads.InterCallbacks = this;
        ads.RVCallbacks = this;
    }

    void Update()
    {
        // The level-up panel's x2 button can only be used while there is a video to watch.
        WindowManager._Instance.levelUpScript.dblBtn.interactable = PurchaseHandler._Instance.IsVIPMember() || IsRewardedVideoReady();
    }

    public bool CheckConnection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public bool IsRewardedVideoReady()
    {
        SDKBundleManager sdk = SDKBundleManager.Instance;
        return sdk.rewardedVideoUnits.Any(unit => sdk.adsManager.IsPlacementReady(unit, AdType.REWARDEDVIDEO));
    }

    /// <summary>
    /// A rewarded choice: VIP members (the subscription removes all ads) get the reward at once,
    /// others when the video shown has given its reward. With no video ready nothing happens.
    /// </summary>
    public void ShowRewarded(Action reward)
    {
        if (PurchaseHandler._Instance.IsVIPMember())
        {
            reward();
            return;
        }
        SDKBundleManager sdk = SDKBundleManager.Instance;
        if (sdk.rewardedVideoUnits.Any(unit => sdk.adsManager.ShowRewardedVideo(unit)))
            pendingReward = reward;
    }

    public void BannerLoaded(string bannerId)
    {
        FBManager._Instance.LogBanners_shownEvent();
    }

    public void BannerClicked(string bannerId) { }
    public void BannerLoadFailed(string bannerId) { }
    public void InterstitialLoaded(string interId) { }
    public void InterstitialClicked(string interId) { }

    public void InterstitialShown(string interId)
    {
        GameMaster.interstitialCount++;
        PowerUpsHandler._Instance.inInterstitial = true;
        FBManager._Instance.LogInterstitial_shownEvent();
    }

    public void InterstitialDismissed(string interId)
    {
        PowerUpsHandler._Instance.inInterstitial = false;
    }

    public void RewardedVideoLoaded(string rvId) { }
    public void RewardedVideoLeavingApplication(string rvId) { }

    public void RewardedVideoShown(string rvId)
    {
        GameMaster.rvCount++;
        FBManager._Instance.LogRewardedVideo_shownEvent();
    }

    public void RewardedVideoRewardReceived(string rvId)
    {
        Action reward = pendingReward;
        pendingReward = null;
        reward?.Invoke();
    }

    public void RewardedVideoClosed(string rvId)
    {
        pendingReward = null;
    }

    public void RewardedVideoFailedToPlay(string rvId)
    {
        pendingReward = null;
    }
}
