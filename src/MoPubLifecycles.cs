/// <summary>
/// Three listener contracts for MoPub banner, interstitial and rewarded-video events. Each method
/// receives the string id of the banner, interstitial or rewarded video it reports on.
/// </summary>
public interface MoPubBannerLifecycle
{
    void BannerLoaded(string bannerId);
    void BannerClicked(string bannerId);
    void BannerLoadFailed(string bannerId);
}

public interface MoPubInterstitialLifecycle
{
    void InterstitialLoaded(string interId);
    void InterstitialShown(string interId);
    void InterstitialClicked(string interId);
    void InterstitialDismissed(string interId);
}

public interface MoPubRVLifecycle
{
    void RewardedVideoLoaded(string rvId);
    void RewardedVideoShown(string rvId);
    void RewardedVideoRewardReceived(string rvId);
    void RewardedVideoClosed(string rvId);
    void RewardedVideoLeavingApplication(string rvId);
    void RewardedVideoFailedToPlay(string rvId);
}
