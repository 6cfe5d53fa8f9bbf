using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The SDK bundle, kept across scenes: the MoPub ads manager started with the ad units set on it,
/// and the Facebook event tracker.
/// </summary>
public class SDKBundleManager : MonoBehaviour
{
    public static SDKBundleManager Instance;

    public string[] interstitialUnits = new string[0];
    public string[] bannerUnits = new string[0];
    public string[] rewardedVideoUnits = new string[0];
    public bool networksTest;

    public AdsManager adsManager;
    public FacebookTracker fbManager;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        fbManager = new FacebookTracker();
        adsManager = new AdsManager();
        adsManager.InitializeAdsWith(interstitialUnits, bannerUnits, rewardedVideoUnits, networksTest);
    }

    public void GDPRConsent()
    {
        adsManager.GrantGDPR();
    }
}

/// <summary>Sends the game's events to Facebook.</summary>
public class FacebookTracker
{
    public void TrackEvent(string eventName, Dictionary<string, object> parameters = null)
    {
        FB.LogAppEvent(eventName, null, parameters);
    }
}
