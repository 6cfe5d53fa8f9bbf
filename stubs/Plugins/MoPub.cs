// Stand-in for the MoPub Unity SDK (MoPubBase, MoPubAndroid, MoPubManager events) and AppLovin: a network that fills every request a frame later (none with no connection).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoPubBase
{
    public enum AdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }
}

public class MoPubAndroid : MoPubBase
{
    // Test records: every call as "Method unit", and the GDPR consent flag.
    public static readonly List<string> requests = new List<string>();
    public static bool consentGranted;

    // Test switch: this many upcoming loads (interstitial, rewarded video, banner) fail instead of filling.
    public static int failNextLoads;

    static readonly HashSet<string> loaded = new HashSet<string>();

    public static class PartnerApi
    {
        public static void GrantConsent()
        {
            consentGranted = true;
            Note("GrantConsent", "");
            Debug.Log("MoPub: GDPR consent granted");
        }
    }

    static void Note(string method, string unit) => requests.Add(method + " " + unit);

    public static void InitializeSdk(string adUnitId)
    {
        Note("InitializeSdk", adUnitId);
        PluginRunner.NextFrame(() =>
        {
            Debug.Log("MoPub: SDK initialised");
            MoPubManager.OnSdkInitializedEvent?.Invoke(adUnitId);
        });
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] units) => Note("LoadInterstitialPluginsForAdUnits", string.Join(",", units));
    public static void LoadBannerPluginsForAdUnits(string[] units) => Note("LoadBannerPluginsForAdUnits", string.Join(",", units));
    public static void LoadRewardedVideoPluginsForAdUnits(string[] units) => Note("LoadRewardedVideoPluginsForAdUnits", string.Join(",", units));

    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
    {
        Load("RequestInterstitialAd", adUnitId, () => MoPubManager.OnInterstitialLoadedEvent?.Invoke(adUnitId),
            () => MoPubManager.OnInterstitialFailedEvent?.Invoke(adUnitId, "NO_FILL"));
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        Load("RequestRewardedVideo", adUnitId, () => MoPubManager.OnRewardedVideoLoadedEvent?.Invoke(adUnitId),
            () => MoPubManager.OnRewardedVideoFailedEvent?.Invoke(adUnitId, "NO_FILL"));
    }

    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        Load("CreateBanner", adUnitId, () => MoPubManager.OnAdLoadedEvent?.Invoke(adUnitId, 50f),
            () => MoPubManager.OnAdFailedEvent?.Invoke(adUnitId, "NO_FILL"));
    }

    // Fills a frame later, or fails while failNextLoads is above zero (each failure uses one). With no
    // connection (GAME_NETWORK=none) the request fails when it times out, 5 seconds later.
    static void Load(string method, string unit, Action loadedEvent, Action failedEvent)
    {
        Note(method, unit);
        PluginRunner.Run(Answer(unit, loadedEvent, failedEvent));
    }

    static IEnumerator Answer(string unit, Action loadedEvent, Action failedEvent)
    {
        bool offline = Application.internetReachability == NetworkReachability.NotReachable;
        yield return offline ? new WaitForSeconds(5) : null;
        if (offline || failNextLoads > 0)
        {
            if (!offline)
                failNextLoads--;
            Debug.Log("MoPub: failed to load " + unit);
            failedEvent();
            yield break;
        }
        loaded.Add(unit);
        Debug.Log("MoPub: loaded " + unit);
        loadedEvent();
    }

    // A loaded interstitial plays through, a frame per step: shown, dismissed.
    public static void ShowInterstitialAd(string adUnitId)
    {
        Note("ShowInterstitialAd", adUnitId);
        if (loaded.Remove(adUnitId))
        {
            PluginRunner.Run(Steps(adUnitId, () => MoPubManager.OnInterstitialShownEvent?.Invoke(adUnitId),
                () => MoPubManager.OnInterstitialDismissedEvent?.Invoke(adUnitId)));
        }
    }

    // A loaded rewarded video plays through, a frame per step: shown, reward, closed.
    public static void ShowRewardedVideo(string adUnitId)
    {
        Note("ShowRewardedVideo", adUnitId);
        if (!loaded.Remove(adUnitId))
        {
            PluginRunner.NextFrame(() => MoPubManager.OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, "NOT_LOADED"));
            return;
        }
        PluginRunner.Run(Steps(adUnitId, () => MoPubManager.OnRewardedVideoShownEvent?.Invoke(adUnitId),
            () => MoPubManager.OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "reward", 1f),
            () => MoPubManager.OnRewardedVideoClosedEvent?.Invoke(adUnitId)));
    }

    static IEnumerator Steps(string unit, params Action[] steps)
    {
        Debug.Log("MoPub: showing " + unit);
        foreach (var step in steps)
        {
            yield return null;
            step();
        }
        Debug.Log("MoPub: closed " + unit);
    }
}

// The SDK's callbacks, as delegate fields so the stand-in can raise them (+= works as on the real events).
public static class MoPubManager
{
    public static Action<string> OnSdkInitializedEvent;

    public static Action<string> OnInterstitialLoadedEvent, OnInterstitialExpiredEvent, OnInterstitialShownEvent,
        OnInterstitialClickedEvent, OnInterstitialDismissedEvent;
    public static Action<string, string> OnInterstitialFailedEvent;

    public static Action<string> OnRewardedVideoLoadedEvent, OnRewardedVideoExpiredEvent, OnRewardedVideoShownEvent,
        OnRewardedVideoClosedEvent, OnRewardedVideoLeavingApplicationEvent;
    public static Action<string, string> OnRewardedVideoFailedEvent, OnRewardedVideoFailedToPlayEvent;
    public static Action<string, string, float> OnRewardedVideoReceivedRewardEvent;

    public static Action<string, float> OnAdLoadedEvent;
    public static Action<string, string> OnAdFailedEvent;
    public static Action<string> OnAdClickedEvent, OnAdExpandedEvent, OnAdCollapsedEvent;
}

public static class AppLovin
{
    // Test records.
    public static string sdkKey;
    public static bool initialized;

    public static void SetSdkKey(string key) => sdkKey = key;

    public static void InitializeSdk()
    {
        initialized = true;
        Debug.Log("AppLovin: SDK initialised");
    }
}
