/*
 * Wraps the MoPub Android plugin and keeps, for each ad type, a list of the units whose ad has
 * loaded and can be shown. A caller first passes the unit ids to InitializeAdsWith, which starts
 * the SDK with one unit. Once the SDK reports that it is initialized, plugins are loaded for all
 * units, and an ad is requested for each interstitial and rewarded unit. SDK events then add units
 * to the ready lists on load and remove them on expiry, close, click or leaving the app,
 * re-requesting them at once. Each event is also forwarded to the lifecycle callback objects that
 * are set.
 */
using System.Collections.Generic;
using System;

public class AdsManager
{
    /// <summary>
    /// Ready lists hold the ids of units whose ad has loaded; ReadyUnit keeps each id at most once
    /// per list.
    /// </summary>
    List<string> InterstitialsReadyUnits = new List<string>();
    List<string> BannersReadyUnits = new List<string>();
    List<string> RVsReadyUnits = new List<string>();

    /// <summary>
    /// Configured unit ids, set by InitializeAdsWith; in test mode SDKInitialized replaces them
    /// with longer merged arrays.
    /// </summary>
    private string[] InterstitialsUnits, BannersUnits, RVsUnits;
    private bool networksTest = false;

    /// <summary>
    /// Listeners for the ad events; every handler checks them for null, so any of them may be left
    /// unset.
    /// </summary>
    public MoPubBannerLifecycle BannerCallbacks;
    public MoPubInterstitialLifecycle InterCallbacks;
    public MoPubRVLifecycle RVCallbacks;

    /// <summary>
    /// Starts the SDK with a single unit and subscribes every handler; loading and requesting units
    /// waits for SDKInitialized.
    /// </summary>
    void InitializeMoPub(string adUnit){

        MoPubAndroid.InitializeSdk(adUnit);

        MoPubManager.OnSdkInitializedEvent += SDKInitialized;

        MoPubManager.OnInterstitialLoadedEvent += OnInterLoaded;
        MoPubManager.OnInterstitialFailedEvent += OnInterFailedLoading;
        MoPubManager.OnInterstitialExpiredEvent += OnInterExpired;
        MoPubManager.OnInterstitialShownEvent += OnInterShown;
        MoPubManager.OnInterstitialClickedEvent += OnInterClicked;
        MoPubManager.OnInterstitialDismissedEvent += OnInterDismissed;

        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
        MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
        MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpired;
        MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShown;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplication;

        MoPubManager.OnAdLoadedEvent += OnAdLoaded;
        MoPubManager.OnAdFailedEvent += OnAdFailed;
        MoPubManager.OnAdClickedEvent += OnAdClicked;
        MoPubManager.OnAdExpandedEvent += OnAdExpanded;
        MoPubManager.OnAdCollapsedEvent += OnAdCollapsed;
    }

    /// <summary>
    /// Loads plugins for the units, then requests an ad for each interstitial unit not already
    /// ready.
    /// </summary>
    void LoadInterstitialsUnits(string[] interUnits){
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(interUnits);
        RefreshInterstitialsUnits();
    }

    /// <summary>
    /// Banner units get their plugins loaded but no request; a banner is only created through
    /// ShowBanner.
    /// </summary>
    void LoadBannerUnits(string[] bannerUnits){
        MoPubAndroid.LoadBannerPluginsForAdUnits(bannerUnits); 
    }

    void LoadRVUnits(string[] rvUnits){
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(rvUnits);
        RefreshRVsUnits();
    }

    void SDKInitialized(string state){

        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();
        
        // In test mode the MoPubTestPopup units are appended after the configured ones. For
        // example, 2 configured interstitials plus 3 test ones give 5 units, and the merged arrays
        // are the ones loaded and later refreshed.
        if (networksTest) 
        {
            List<string> interList = new List<string>();
            List<string> bannersList = new List<string>();
            List<string> rvsList = new List<string>();

            interList.AddRange(InterstitialsUnits);
            bannersList.AddRange(BannersUnits);
            rvsList.AddRange(RVsUnits);

            interList.AddRange(MoPubTestPopup.InterstitialsUnits());
            bannersList.AddRange(MoPubTestPopup.BannerUnits());
            rvsList.AddRange(MoPubTestPopup.RVUnits());

            InterstitialsUnits = interList.ToArray();
            BannersUnits = bannersList.ToArray();
            RVsUnits = rvsList.ToArray();
        }
        
        // Runs after the merge so that the refresh loops iterate over the final arrays.
        LoadInterstitialsUnits(InterstitialsUnits);
        LoadBannerUnits(BannersUnits);
        LoadRVUnits(RVsUnits);
    }

    public void GrantGDPR(){
        MoPubAndroid.PartnerApi.GrantConsent();
    }

    /// <summary>
    /// Stores the arrays before InitializeMoPub because SDKInitialized reads them later; all three
    /// must be non-null, since their Length is read.
    /// </summary>
    public void InitializeAdsWith(string[] interstitials, string[] banners, string[] rvs, bool networksTest = false)
    {
        InterstitialsUnits = interstitials;
        BannersUnits = banners;
        RVsUnits = rvs;

        this.networksTest = networksTest;
        
        // Picks the first rewarded unit, else the first banner, else the first interstitial. With
        // rvs empty and banners {"b1"}, "b1" is used; if all three arrays are empty, the SDK is
        // not started and an error is logged.
        string initUnit = rvs.Length > 0 ? rvs[0] : banners.Length > 0 ? 
            banners[0] : interstitials.Length > 0 ? interstitials[0] : null;

        if (initUnit != null)
            InitializeMoPub(initUnit);
        else
            UnityEngine.Debug.LogError("SDKBundleManager - AdsManager : Cannot initialize MoPub without any Ad unit");
    }

    /// <summary>
    /// Linear search of the ready list for the given type; a type with no list gives null and so
    /// returns false.
    /// </summary>
    public bool IsPlacementReady(string placement, AdType type){
        List<string> container = ContainerForType(type);

        if (container != null){
            for (int i = 0; i < container.Count; i++)
            {
                if (container[i] == placement)
                    return true;
            }   
        }

        return false;
    }

    #region Units Utils

    /// <summary>
    /// Returns false when the unit was not in the list.
    /// </summary>
    bool UnreadyUnit(string unit, List<string> container)
    {
        return container.Remove(unit);
    }

    /// <summary>
    /// Returns false and adds nothing when the unit is already listed, so a repeated load event
    /// leaves a single entry.
    /// </summary>
    bool ReadyUnit(string unit, List<string> container)
    {
        if (container.Contains(unit))
            return false;

        container.Add(unit);
        return true;
    }

    bool IsUnitReady(string unit, List<string> container)
    {
        return container.Contains(unit);
    }

    /// <summary>
    /// Maps each ad type to its ready list; any other value returns null, which IsPlacementReady
    /// handles but the other helpers do not.
    /// </summary>
    List<string> ContainerForType(AdType type)
    {
        List<string> cont = null;

        switch (type)
        {
            case AdType.INTERSTITIAL:
                cont = InterstitialsReadyUnits;
                break;
            case AdType.REWARDEDVIDEO:
                cont = RVsReadyUnits;
                break;
            case AdType.BANNER:
                cont = BannersReadyUnits;
                break;
        }

        return cont;
    }

    #endregion

    #region BANNER

    /// <summary>
    /// Returns true whether or not a banner was created.
    /// </summary>
    public bool ShowBanner(string placementId, MoPubBase.AdPosition adPosition)
    { 
        CreateBanner(placementId, adPosition);
        return true;
    }

    /// <summary>
    /// Returns early once this unit has reported a load, so showing an already loaded banner again
    /// does nothing here.
    /// </summary>
    void CreateBanner(string adUnitId, MoPubBase.AdPosition adPosition)
    {
        if (IsUnitReady(adUnitId, BannersReadyUnits))
            return;
        MoPubAndroid.CreateBanner(adUnitId, adPosition);
    }

    /// <summary>
    /// The height is ignored; marking the unit ready makes later CreateBanner calls for it return
    /// early.
    /// </summary>
    void OnAdLoaded(string adUnitId, float height)
    {
        ReadyUnit(adUnitId, BannersReadyUnits);
        if (BannerCallbacks != null)
            BannerCallbacks.BannerLoaded(adUnitId);
    }

    /// <summary>
    /// A failed banner is neither marked ready nor re-requested; only the callback hears of it.
    /// </summary>
    void OnAdFailed(string adUnitId, string errorMsg)
    {
        if (BannerCallbacks != null)
            BannerCallbacks.BannerLoadFailed(adUnitId);
    }

    void OnAdClicked(string adUnitId)
    {
        if (BannerCallbacks != null)
            BannerCallbacks.BannerClicked(adUnitId);
    }

    void OnAdExpanded(string adUnitId)
    {
        // No active use for these events.
    }

    void OnAdCollapsed(string adUnitId)
    {
        // No active use for these events.
    }

    #endregion

    #region INTERSTITIAL

    /// <summary>
    /// Returns false without requesting anything when the unit is not ready; InterstitialLoaded
    /// signals when a retry can succeed.
    /// </summary>
    public bool ShowInterstitial(string placementId)
    {
        if (IsUnitReady(placementId, InterstitialsReadyUnits))
        {
            MoPubAndroid.ShowInterstitialAd(placementId);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads InterstitialsUnits, so it must run after InitializeAdsWith has set them.
    /// </summary>
    void RefreshInterstitialsUnits()
    {
        for (int i = 0; i < InterstitialsUnits.Length; i++)
        {
            RequestInterstitial(InterstitialsUnits[i]);
        }
    }

    /// <summary>
    /// The guard stops a second request for a unit whose ad is already loaded.
    /// </summary>
    void RequestInterstitial(string interUnit)
    {
        if (IsUnitReady(interUnit, InterstitialsReadyUnits))
            return;

        MoPubAndroid.RequestInterstitialAd(interUnit, "", "");
    }

    void OnInterLoaded(string interUnit)
    {
        ReadyUnit(interUnit, InterstitialsReadyUnits);

        if (InterCallbacks != null)
            InterCallbacks.InterstitialLoaded(interUnit);
    }

    /// <summary>
    /// Requests again right after a failure and resets Time.timeScale to 1 so the game runs at
    /// normal speed.
    /// </summary>
    void OnInterFailedLoading(string interUnit, string errorCode)
    {
        RequestInterstitial(interUnit);
        UnityEngine.Time.timeScale = 1F;
    }

    /// <summary>
    /// The unit must leave the ready list before the request; otherwise RequestInterstitial would
    /// find it ready and skip it.
    /// </summary>
    void OnInterExpired(string interUnit)
    {
        UnreadyUnit(interUnit, InterstitialsReadyUnits);
        RequestInterstitial(interUnit);
    }

    void OnInterShown(string interUnit)
    {
        if (InterCallbacks != null)
            InterCallbacks.InterstitialShown(interUnit);
        UnityEngine.Time.timeScale = 1F;
    }

    void OnInterDismissed(string interUnit)
    {
        UnreadyUnit(interUnit, InterstitialsReadyUnits);
        RequestInterstitial(interUnit);

        if (InterCallbacks != null)
            InterCallbacks.InterstitialDismissed(interUnit);
        UnityEngine.Time.timeScale = 1F;
    }

    /// <summary>
    /// A click is handled like a dismissal: the unit is unreadied and a new ad is requested.
    /// </summary>
    void OnInterClicked(string interUnit)
    {
        UnreadyUnit(interUnit, InterstitialsReadyUnits);
        RequestInterstitial(interUnit);

        if (InterCallbacks != null)
            InterCallbacks.InterstitialClicked(interUnit);
    }

    #endregion

    #region Rewarded Video

    /// <summary>
    /// Returns false without requesting anything when no rewarded ad for the unit has loaded yet.
    /// </summary>
    public bool ShowRewardedVideo(string placementId)
    {
        if (IsUnitReady(placementId, RVsReadyUnits))
        {
            MoPubAndroid.ShowRewardedVideo(placementId);
            return true;
        }
        return false;
    }

    void RefreshRVsUnits()
    {
        for (int i = 0; i < RVsUnits.Length; i++)
        {
            RequestRV(RVsUnits[i]);
        }
    }

    void RequestRV(string rvUnit)
    {
        if (IsUnitReady(rvUnit, RVsReadyUnits))
            return;

        MoPubAndroid.RequestRewardedVideo(rvUnit);
    }

    void OnRewardedVideoLoaded(string adUnitId)
    {
        ReadyUnit(adUnitId, RVsReadyUnits);

        if (RVCallbacks != null)
            RVCallbacks.RewardedVideoLoaded(adUnitId);
    }

    /// <summary>
    /// Requests again right after a load failure and resets Time.timeScale to 1, as for
    /// interstitials.
    /// </summary>
    void OnRewardedVideoFailed(string adUnitId, string errorMsg)
    {
        RequestRV(adUnitId);
        UnityEngine.Time.timeScale = 1F;
    }

    void OnRewardedVideoExpired(string adUnitId)
    {
        UnreadyUnit(adUnitId, RVsReadyUnits);
        RequestRV(adUnitId);
    }

    /// <summary>
    /// Time.timeScale is left alone here; it is reset on reward, close, playback failure or leaving
    /// the app.
    /// </summary>
    void OnRewardedVideoShown(string adUnitId)
    {
        if (RVCallbacks != null)
            RVCallbacks.RewardedVideoShown(adUnitId);
    }

    void OnRewardedVideoFailedToPlay(string adUnitId, string error)
    {
        UnreadyUnit(adUnitId, RVsReadyUnits);
        RequestRV(adUnitId);

        if (RVCallbacks != null)
            RVCallbacks.RewardedVideoFailedToPlay(adUnitId);

        UnityEngine.Time.timeScale = 1F;
    }

	/// <summary>
	/// The reward json and value are dropped; the callback receives only the unit id.
	/// </summary>
	void OnRewardedVideoReceivedReward(string adUnitId, string json, float value){
        if (RVCallbacks != null)
            RVCallbacks.RewardedVideoRewardReceived(adUnitId);
        
        UnityEngine.Time.timeScale = 1F;
    }

    /// <summary>
    /// Removing the unit first matters, since RequestRV skips units still listed as ready.
    /// </summary>
    void OnRewardedVideoClosed(string adUnitId)
    {
        UnreadyUnit(adUnitId, RVsReadyUnits);
        RequestRV(adUnitId);

        if (RVCallbacks != null)
            RVCallbacks.RewardedVideoClosed(adUnitId);
        UnityEngine.Time.timeScale = 1F;
    }

    void OnRewardedVideoLeavingApplication(string adUnitId)
    {
        UnreadyUnit(adUnitId, RVsReadyUnits);
        RequestRV(adUnitId);

        if (RVCallbacks != null)
            RVCallbacks.RewardedVideoLeavingApplication(adUnitId);

        UnityEngine.Time.timeScale = 1F;
    }

    #endregion
}
