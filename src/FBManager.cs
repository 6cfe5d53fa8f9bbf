/*
 * Keeps one instance across scene loads and destroys any later duplicates. When the app is
 * unpaused it activates the Facebook app, initializing the SDK first if needed. Each logging
 * method forwards an event name, fixed or passed in, to
 * SDKBundleManager.Instance.fbManager.TrackEvent; the level event also sends an fb_level
 * parameter.
 */
using Facebook.Unity; using System.Collections.Generic; using UnityEngine; public class FBManager : MonoBehaviour{ public static FBManager _Instance; void Awake(){if (_Instance == null){ DontDestroyOnLoad(gameObject); _Instance = this;}else if (_Instance != this) Destroy(gameObject);}void OnApplicationPause(bool pauseStatus){ if (!pauseStatus){ if (FB.IsInitialized){FB.ActivateApp();}else{ FB.Init(delegate{ FB.ActivateApp(); }); }}}
	#region
	public void LogGame_StartEvent(){ SDKBundleManager.Instance.fbManager.TrackEvent("Game_Start"); }
	public void LogAchievedLevelEvent(string level){Dictionary<string, object> eventParams = new Dictionary<string, object>{ ["fb_level"] = level }; SDKBundleManager.Instance.fbManager.TrackEvent("fb_mobile_level_achieved", eventParams); }
	public void LogBanners_shownEvent(){ SDKBundleManager.Instance.fbManager.TrackEvent("Banners_shown"); }
	public void LogInterstitial_shownEvent(){ SDKBundleManager.Instance.fbManager.TrackEvent("Interstitial_shown"); }
	public void LogRewardedVideo_shownEvent(){ SDKBundleManager.Instance.fbManager.TrackEvent("RewardedVideo_shown"); }
	public void LogJoin_ABTestEvent(string eventName){Debug.Log("ABTest: " + eventName); SDKBundleManager.Instance.fbManager.TrackEvent(eventName); }
	/// <summary>
	/// Writes the event name, framed by separators, to the Unity console before tracking it.
	/// </summary>
	public void LogSimple_Event(string ev){ Debug.Log("============    " + ev + "    ================="); SDKBundleManager.Instance.fbManager.TrackEvent(ev); }
	#endregion
}
