/*
 * Checks the ad, analytics, notification and cross-promotion code on the stub engine. Each test
 * starts from Start, Reset or Ads, then drives frames and clicks. Results are read from what
 * MoPubAndroid, FB, Amplitude, Tenjin and NotificationManager record. Requests counts exact
 * matches among the recorded "Call unit" strings, so each count below is cumulative since the last
 * reset. The xUnit "Engine" collection keeps these tests from running in parallel with each other,
 * since they share static engine state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Harness;

/// <summary>Ads over MoPub, analytics and notifications, GPC cross-promotion.</summary>
[Collection("Engine")]
public class AdsAnalyticsTests
{
    static int Requests(string call) { return MoPubAndroid.requests.Count(r => r == call); }
    /// <summary>
    /// Each step passes 1/30 s, which Time.Advance scales by timeScale: at 1, Step(3) adds about
    /// 0.1 s to Time.time; at 0 it adds nothing but still counts frames.
    /// </summary>
    static void Step(int frames) { for (int i = 0; i < frames; i++) EngineLoop.Step(1 / 30f); }

    /// <summary>
    /// Gives a fresh manager with one interstitial unit "i", one rewarded unit "r" and an empty
    /// middle list.
    /// </summary>
    static AdsManager Ads(string inter = "i", string rv = "r")
    {
        Reset();
        AdsManager ads = new AdsManager();
        ads.InitializeAdsWith(new[] { inter }, new string[0], new[] { rv });
        return ads;
    }

    [Fact]
    public void SdkBundleLoadsItsUnitsShowsAndReloadsTakesConsentAndTheTestPanelShowsEachTestUnit()
    {
        // With untilGame false, the test clicks through the splash canvas's GDPR panel itself and
        // then waits for build index 1.
        Start(variant: (ab, ab3, gp) => ab3.TEST_ON_OR_OFF = true, untilGame: false, locale: "fr_FR.UTF-8");
        AdsManager ads = SDKBundleManager.Instance.adsManager;
        Frames(0.2f);
        // The SDK is initialised with the rewarded-video unit's id, and that is the first request
        // recorded.
        Assert.Equal("InitializeSdk rewarded-video-unit", MoPubAndroid.requests[0]);
        Assert.True(ads.IsPlacementReady("interstitial-unit", AdType.INTERSTITIAL));
        Assert.True(ads.IsPlacementReady("rewarded-video-unit", AdType.REWARDEDVIDEO));

        Click("SplashCanvas/GDPR/GDPRPanel/AcceptButton");
        Assert.True(MoPubAndroid.consentGranted);
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 6));
        // The manager made before the scene load is the one still in use after it.
        Assert.Same(ads, SDKBundleManager.Instance.adsManager);
        Assert.NotNull(Find("SDKBundle"));

        // A rewarded video plays through; on close the unit is requested again and fills.
        Assert.True(ads.ShowRewardedVideo("rewarded-video-unit"));
        Frames(0.2f);
        // Two requests: the load at start plus the reload after the video closed.
        Assert.Equal(2, Requests("RequestRewardedVideo rewarded-video-unit"));
        Assert.True(ads.IsPlacementReady("rewarded-video-unit", AdType.REWARDEDVIDEO));

        Click("Canvas/SettingsButton");
        Click("Canvas/Windows/SettingsPanel/Cheats/OpenNetworksTest");
        Frames(0.1f);
        // Enumerating a Transform copies its child list, so the cells come in sibling order.
        List<Transform> cells = Find("Canvas/Windows/SettingsPanel/Cheats/NetworksTest/Content").transform.Cast<Transform>().ToList();
        Assert.Equal(new[] { "Interstitial test-interstitial-unit", "Banner test-banner-unit", "Rewarded video test-rewarded-video-unit" },
            cells.Select(c => c.Find("Name").GetComponent<Text>().text));
        foreach (Transform cell in cells)
            cell.Find("TestButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, Requests("ShowInterstitialAd test-interstitial-unit"));
        Assert.Equal(1, Requests("CreateBanner test-banner-unit"));
        Assert.Equal(1, Requests("ShowRewardedVideo test-rewarded-video-unit"));
        Frames(0.2f);
        // rvCount is 2: the rewarded video shown above plus the one from the test panel.
        // inInterstitial is false again once the interstitial has closed.
        Assert.Equal((1, 2, false), (GameMaster.interstitialCount, GameMaster.rvCount, PowerUpsHandler._Instance.inInterstitial));
        Assert.Contains(FB.loggedEvents, e => e.logEvent == "Interstitial_shown");
        Assert.Contains(FB.loggedEvents, e => e.logEvent == "Banners_shown");
        // The banner is listed once loaded, so showing it again creates nothing.
        cells[1].Find("TestButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, Requests("CreateBanner test-banner-unit"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ARewardedChoicePaysWhenItsVideoGivesTheRewardAndNothingWithNoVideoReady()
    {
        Start();
        const string W = "Canvas/Windows/";
        Button levelUpDouble = Find(W + "LevelUpPanel/OldButtons/DoubleButton").GetComponent<Button>();
        Find(W + "FurryPanel").SetActive(true);
        Click(W + "FurryPanel/DoubleButton");
        // Straight after the click the power is still 1; it changes only when the reward arrives
        // in the following frames.
        Assert.Equal(1f, GameController._Instance.furryPower);
        Frames(0.2f); // shown, rewarded, closed, reloaded
        Assert.Equal(0.15f, GameController._Instance.furryPower);
        Assert.False(Active(W + "FurryPanel"));
        Assert.Equal(1, GameMaster.rvCount);
        Assert.Contains(FB.loggedEvents, e => e.logEvent == "RewardedVideo_shown");
        // The level-up double button is usable while a rewarded video is ready.
        Assert.True(levelUpDouble.interactable);

        // With no connection the expired video's reload fails: nothing is paid and the window stays.
        Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
        // GAME_NETWORK is read on every access to internetReachability, so from here on any
        // reachability check gives NotReachable.
        MoPubManager.OnRewardedVideoExpiredEvent("rewarded-video-unit");
        Find(W + "GiftPanel").SetActive(true);
        Click(W + "GiftPanel/TakeButton");
        Frames(0.2f);
        Assert.Equal("0", GameMaster.money);
        Assert.True(Active(W + "GiftPanel"));
        // With no ready video, the level-up double button is turned off too.
        Assert.False(levelUpDouble.interactable);
        Assert.Empty(EngineLoop.Exceptions);
        // The variable is process-wide, so it is cleared for the tests that follow.
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);
    }

    [Fact]
    public void AUnitIsListedOnceAndLeavesTheListWhenDismissedOrExpired()
    {
        AdsManager ads = Ads();
        Step(3);
        MoPubManager.OnInterstitialLoadedEvent("i");
        Assert.True(ads.ShowInterstitial("i"));
        Step(2);
        // One dismissal unlists it although it loaded twice, so it is requested again.
        Assert.Equal(2, Requests("RequestInterstitialAd i"));
        // Right after dismissal the new request has not filled yet; one step later it has.
        Assert.False(ads.IsPlacementReady("i", AdType.INTERSTITIAL));
        Step(1);
        Assert.True(ads.IsPlacementReady("i", AdType.INTERSTITIAL));

        MoPubManager.OnInterstitialExpiredEvent("i");
        Assert.False(ads.IsPlacementReady("i", AdType.INTERSTITIAL));
        Assert.Equal(3, Requests("RequestInterstitialAd i"));
        MoPubManager.OnRewardedVideoExpiredEvent("r");
        Assert.False(ads.IsPlacementReady("r", AdType.REWARDEDVIDEO));
        Assert.Equal(2, Requests("RequestRewardedVideo r"));
    }

    [Fact]
    public void FailedLoadsAreRequestedAgainAndAFailedPlayUnlistsTheUnit()
    {
        AdsManager ads = Ads();
        // With timeScale 0, each step's deltaTime is 1/30 × 0 = 0. Yet two steps still bring each
        // unit to two requests: the first one and its retry after a failed load.
        MoPubAndroid.failNextLoads = 2;
        Time.timeScale = 0;
        Step(2);
        Assert.Equal(2, Requests("RequestInterstitialAd i"));
        Assert.Equal(2, Requests("RequestRewardedVideo r"));
        // The ad flow is expected to have put timeScale back to 1 by now.
        Assert.Equal(1f, Time.timeScale);
        Step(1);
        Assert.True(ads.IsPlacementReady("i", AdType.INTERSTITIAL));
        Assert.True(ads.IsPlacementReady("r", AdType.REWARDEDVIDEO));

        MoPubManager.OnRewardedVideoFailedToPlayEvent("r", "ERROR");
        Assert.False(ads.IsPlacementReady("r", AdType.REWARDEDVIDEO));
        // A failed play unlists the rewarded unit and requests it a third time.
        Assert.Equal(3, Requests("RequestRewardedVideo r"));
    }

    [Fact]
    public void ShowsAreRefusedUntilTheUnitIsReadyAndNoUnitMeansNoSdk()
    {
        Reset();
        new AdsManager().InitializeAdsWith(new string[0], new string[0], new string[0]);
        Step(2);
        // With every unit list empty, no request at all is made, not even the SDK initialisation.
        Assert.Empty(MoPubAndroid.requests);

        AdsManager ads = Ads();
        Assert.False(ads.ShowInterstitial("i"));
        Assert.False(ads.ShowRewardedVideo("r"));
        Step(3);
        // Ready units are matched by type too. "i" is an interstitial, so showing it as a rewarded
        // video is refused, as is an id never given.
        Assert.False(ads.ShowRewardedVideo("i"));
        Assert.False(ads.ShowInterstitial("unknown"));
        Assert.DoesNotContain(MoPubAndroid.requests, r => r.StartsWith("Show"));
    }

    [Fact]
    public void FacebookAmplitudeTenjinAndTheX2NotificationAreReachedFromTheGame()
    {
        Start();
        Assert.True(FB.IsInitialized);
        Assert.Equal(1, FB.activations);
        var amplitude = Amplitude.Instance.loggedEvents;
        amplitude.Clear(); // one instance for the whole process: Reset does not clear it
        Frames(2);
        // Losing focus after about 2 s of frames logs session_end with a time between 1.9 and 2.2.
        Player.Run("focus false", null);
        Assert.Equal("session_end", amplitude.Last().Key);
        Assert.InRange((float)amplitude.Last().Value["time"], 1.9f, 2.2f);
        Player.Run("focus true", null);
        Assert.Equal("session_start", amplitude.Last().Key);
        // Regaining focus starts a new session, resets gameTimer to 0 and activates Facebook a
        // second time.
        Assert.Equal(0f, GameController._Instance.gameTimer);
        Assert.Equal(new[] { "getInstance TENJIN_API_KEY", "Connect" }, Tenjin.calls);
        Assert.Equal(2, FB.activations);

        // Earning exactly amountToNextLevel and then claiming on the level-up panel logs fb_level
        // "2".
        Earn(long.Parse(GameMaster.amountToNextLevel));
        Click("Canvas/TopPanelOld/LevelUpButton");
        Click("Canvas/Windows/LevelUpPanel/OldButtons/ClaimButton");
        FB.LoggedEvent level = FB.loggedEvents.Last();
        Assert.Equal("fb_mobile_level_achieved", level.logEvent);
        Assert.Equal("2", level.parameters["fb_level"]);
        Assert.Equal("level_up", amplitude.Last().Key);

        Click("Canvas/PowerUps/DoubleHolder/Old5Min/DoubleButton");
        Frames(0.1f);
        // Single also proves exactly one notification was scheduled: id 1, bell icon, due in 5
        // minutes.
        NotificationParams note = NotificationManager.scheduled.Single();
        Assert.Equal((1, NotificationIcon.Bell, TimeSpan.FromMinutes(5)), (note.Id, note.SmallIcon, note.Delay));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void GpcPlacementsComeOnReadyAndTheButtonsShowTheFullScreenAndSquarePromos()
    {
        Start();
        GPCManager gpc = Find("Canvas/GPC").GetComponent<GPCManager>();
        Frames(0.2f);
        Click("Canvas/GameStartPromo");
        Assert.Equal(new[] { "gamestart" }, gpc.shownPlacements);

        // Opened twice: the click handler is replaced, not stacked.
        Click("Canvas/SquarePromo");
        Click("Canvas/SquarePromo");
        Assert.True(Active("Canvas/SquarePopup"));
        Assert.Equal("Try our new game", Text("Canvas/SquarePopup/Title"));
        Assert.Equal("Tower Rush", Text("Canvas/SquarePopup/AppName"));
        Assert.Equal("PLAY", Text("Canvas/SquarePopup/ButtonText"));
        VideoPlayer video = Find("Canvas/SquarePopup/Video").GetComponent<VideoPlayer>();
        // Playing starts within 1 s of the popup opening, using the square promo's video url.
        Assert.True(RunUntil(() => video.isPlaying, 1));
        Assert.Equal("promo/square.mp4", video.url);
        Frames(0.5f);
        Assert.Equal(Vector3.one, Find("Canvas/SquarePopup").transform.localScale);

        Click("Canvas/SquarePopup");
        // The popup was opened twice, yet one click opens the store URL once, which shows the
        // handler was replaced.
        Assert.Equal(new[] { gpc.promoStoreUrl }, Application.openedURLs);
        Click("Canvas/SquarePopup/CloseButton");
        Assert.False(Active("Canvas/SquarePopup"));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
