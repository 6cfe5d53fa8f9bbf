/*
 * Builds the cross-promotion campaign from parsed JSON, keeps one selected ad id per format, and
 * reports selections and media readiness through ICPAdCallbacks. LoadSavedAds must run first,
 * because it supplies the saved display counts and first-display dates that CreateAdFromJSON
 * copies into each CPAd. It also supplies the SelectedAds map that FillFormats and
 * GetSelectedAdForFormat read. RefreshCampaign then turns the JSON into CPAd objects, each given a
 * media object built for its format. LoadAds picks an ad per format: it keeps a saved pick if it
 * still matches an ad of that format, and otherwise asks CPConfigManager for one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace CrossPromotion
{
	/// <summary>
	/// Placement names as strings; the placement maps built in GetPlacementsFromJSON are keyed by
	/// whatever names the JSON carries, so these match only when the JSON uses the same values.
	/// </summary>
	public static class CPStandardPlacements
	{
		public static readonly string AppStart = "app_start";
		public static readonly string GameStart = "game_start";
		public static readonly string GameNew = "game_new";
		public static readonly string GameEnd = "game_end";
		public static readonly string Homescreen = "homescreen";
	}

	public class CPAdsManager : MonoBehaviour
	{
		/// <summary>
		/// Keyed by ad id; the first-display date string handed to each new CPAd, with
		/// CPDateHandler.MinValueDate() used for ids that are not present.
		/// </summary>
		private Dictionary<int, string> AdsSavedFirstDisplayCycle;
		/// <summary>
		/// Keyed by ad id; saved display counts, with 0 used for ids that are not present.
		/// </summary>
		private Dictionary<int, int> AdsSavedDisplayNumbers;

		public CPCampaign Campaign { get; private set; }
		/// <summary>
		/// Maps a format's enum name from GetStringFromFormat, such as "square", to the id of the
		/// ad selected for it.
		/// </summary>
		public Dictionary<string, int> SelectedAds { get; private set; }
		public ICPAdCallbacks Callbacks { get; private set; }

		/// <summary>
		/// Keys read from each ad's media dictionary; a missing key makes the dictionary indexer
		/// throw KeyNotFoundException while the campaign is being built.
		/// </summary>
		private static readonly string AssetUrl = "asset_url";
		private static readonly string AssetType = "asset_type";
		private static readonly string AppName = "app_name";
		private static readonly string Title = "title";
		private static readonly string UrgentStamp = "urgent_stamp";
		private static readonly string CallToAction = "call_to_action";
		/// <summary>
		/// Must be set before LoadAds, ReplaceAdForFormat or any media finishing its load, since
		/// those paths call Callbacks without a null check.
		/// </summary>
		public void SetCallbacks(ICPAdCallbacks value) { Callbacks = value; }

		public void RefreshCampaign(CPJSONManager instance)
		{
			// Rebuilds every CPAd from scratch and replaces any earlier Campaign, so LoadSavedAds
			// must already have filled the saved-count dictionaries.
			Campaign = CreateCampaignFromJSON(instance.JSONContent, instance.JSONRetrievalDate);
		}

		public void LoadAds(CPConfigManager instance)
		{
			 FillFormats(instance);
		}

		/// <summary>
		/// Returns the selected ad only if its media reports IsReady; no entry for the format, an
		/// id no longer in the campaign, or media still loading all log an error and return null.
		/// </summary>
		public CPAd GetSelectedAdForFormat(CPAdFormat format)
		{
			if (SelectedAds.ContainsKey(GetStringFromFormat(format)))
			{
				int adId = SelectedAds[GetStringFromFormat(format)];
				for (int i = 0; i < Campaign.Ads.Length; i++)
				{
					if (Campaign.Ads[i].Id == adId && Campaign.Ads[i].AdMedia.IsReady())
					{
						return Campaign.Ads[i];
					}
				}
			}
			CPLog.LogError("No ads ready for asked format");
			return null;
		}

		/// <summary>
		/// Inverse of GetStringFromFormat for the three known formats, so enum names round-trip;
		/// any other string, including "unknown", maps to CPAdFormat.unknown.
		/// </summary>
		public static CPAdFormat GetFormatFromString(string source)
		{
			switch (source)
			{
				case "square":
					return CPAdFormat.square;
				case "native":
					return CPAdFormat.native;
				case "interstitial":
					return CPAdFormat.interstitial;
				default:
					return CPAdFormat.unknown;
			}
		}

		/// <summary>
		/// Uses the enum member name, e.g. CPAdFormat.native gives "native", which is the key form
		/// used in SelectedAds.
		/// </summary>
		public static string GetStringFromFormat(CPAdFormat source)
		{
			return source.ToString();
		}

		private CPMedia CreateMediaFromJSON(Dictionary<string, string> mediaInfos, CPAdFormat adFormat, MediaReady callback)
		{
			switch (adFormat)
			{
				case CPAdFormat.native:
					return NativeFromJSON(mediaInfos, callback);
				case CPAdFormat.interstitial:
					return InterstitialFromJSON(mediaInfos, callback);
				case CPAdFormat.square:
					return SquareFromJSON(mediaInfos, callback);
				default:
					// For unknown formats the ad still gets created, but SetMedia receives null.
					CPLog.LogError("Something went wrong with the AdFormat, unable to create AdMedia. Returning null.");
					return null;
			}
		}

		/// <summary>
		/// Copies each JSON placement key with its impression and click links into a new map.
		/// </summary>
		private Dictionary<string, CPAdPlacementLinks> GetPlacementsFromJSON(Dictionary<string, CPJSONAdPlacement> s)
		{
			Dictionary<string, CPAdPlacementLinks> res = new Dictionary<string, CPAdPlacementLinks>();
			foreach (string key in s.Keys)
			{
				res.Add(key, new CPAdPlacementLinks(s[key].Impression_Link, s[key].Click_Link));
			}
			return res;
		}

		private CPAd CreateAdFromJSON(CPJSONAd s)
		{
			CPAdFormat format = GetFormatFromString(s.Format);
			Dictionary<string, CPAdPlacementLinks> placements = GetPlacementsFromJSON(s.Placements);
			// The ad is built before its media so that newAd.MediaReady can be passed into the
			// media constructor as its ready callback; AdMediaLoaded lets the ad forward readiness
			// to Callbacks.AdReady.
			CPAd newAd = new CPAd(s.Id, placements, format, s.Capping_Limit, DisplayedNumberOfAd(s.Id), FirstDisplayed(s.Id), s.Priority, s.StoreId, AdMediaLoaded);
			newAd.SetMedia(CreateMediaFromJSON(s.Media, format, newAd.MediaReady));
			return newAd;
		}

		private CPCampaign CreateCampaignFromJSON(CPJSON s, string retrievalDate)
		{
			List<CPAd> ads = new List<CPAd>();
			for (int i = 0; i < s.Ads.Length; i++)
			{
				ads.Add(CreateAdFromJSON(s.Ads[i]));
			}
			CPAd[] jsonAds = ads.ToArray();

			return new CPCampaign(s.Capping_Duration, retrievalDate, s.Cache_Duration, jsonAds);
		}

		private MediaType MediaFromString(string mediaName)
		{
			switch (mediaName)
			{
				case "video":
					return MediaType.media_video;
				case "image":
					return MediaType.media_image;
				default:
					return MediaType.media_unknown;
			}
		}

		private CPMedia SquareFromJSON(Dictionary<string, string> source, MediaReady callback)
		{
			// Square media needs all six keys present in the media dictionary.
			MediaType type = MediaFromString(source[AssetType]);
			string path = source[AssetUrl];
			string callToAction = source[CallToAction];
			string title = source[Title];
			string appName = source[AppName];
			// Only the exact string "true" turns the urgent stamp on; "True" or "1" leave it off.
			bool urgentMark = (source[UrgentStamp] == "true") ? true : false;

			return new SquareVideo(type, path, callToAction, title, appName, urgentMark, callback);
		}

		private CPMedia NativeFromJSON(Dictionary<string, string> source, MediaReady callback)
		{
			// Native media reads only the asset type, the URL and the app name.
			MediaType type = MediaFromString(source[AssetType]);
			string path = source[AssetUrl];
			string appName = source[AppName];

			return new Native(type, path, appName, callback);
		}

		private CPMedia InterstitialFromJSON(Dictionary<string, string> source, MediaReady callback)
		{
			MediaType type = MediaFromString(source[AssetType]);
			string path = source[AssetUrl];

			return new Interstitial(type, path, callback);
		}

		/// <summary>
		/// Reuses the dictionaries held by CPSaveSystem.savedData rather than copying them, so
		/// writes to SelectedAds change that saved object directly; without saved data every ad
		/// starts with 0 displays and the minimum date.
		/// </summary>
		public void LoadSavedAds()
		{
			if(CPSaveSystem.savedData != null)
			{
				AdsSavedDisplayNumbers = CPSaveSystem.savedData.AdsDisplayNumbers;
				AdsSavedFirstDisplayCycle = CPSaveSystem.savedData.AdsFirstDisplayCycle;
				SelectedAds = CPSaveSystem.savedData.SelectedAdsForFormat;
			}
			else
			{
				AdsSavedDisplayNumbers = new Dictionary<int, int>();
				AdsSavedFirstDisplayCycle = new Dictionary<int, string>();
				SelectedAds = new Dictionary<string, int>();
			}
		}

		private int DisplayedNumberOfAd(int adId)
		{
			if (AdsSavedDisplayNumbers.ContainsKey(adId))
			{
				return AdsSavedDisplayNumbers[adId];
			}
			return 0;
		}

		private string FirstDisplayed(int adId)
		{
			if (AdsSavedFirstDisplayCycle.ContainsKey(adId))
			{
				return AdsSavedFirstDisplayCycle[adId];
			}
			return CPDateHandler.MinValueDate();
		}

		public void ReplaceAdForFormat(CPConfigManager instance, CPAdFormat format)
		{
			// May return the same ad again when it is still the only eligible one for the format.
			CPAd ad = instance.SelectAdByPriority(Campaign.Ads, format);
			// With no eligible ad left, the current selection stays.
			if (ad != null)
			{
				SelectedAds[GetStringFromFormat(format)] = ad.Id;
				Callbacks.AdSelected(ad);
			}
		}

		private void FillFormats(CPConfigManager instance)
		{
			// Walks every CPAdFormat name, including unknown; a saved pick is kept only when its
			// id exists in the campaign with the same format, so a saved id whose ad vanished or
			// changed format gets replaced.
			foreach (string format in System.Enum.GetNames(typeof(CPAdFormat)))
			{
				bool alreadyDefinedAd = false;
				if (SelectedAds.ContainsKey(format))
				{
					for(int i = 0; i < Campaign.Ads.Length; i++)
					{
						if (Campaign.Ads[i].Id == SelectedAds[format] && Campaign.Ads[i].Format == GetFormatFromString(format))
						{
							Callbacks.AdSelected(Campaign.Ads[i]);
							alreadyDefinedAd = true;
							break;
						}
					}
				}
				// The unknown format never gets a fresh selection; a format with no eligible ad
				// keeps whatever entry it had, possibly none, and AdSelected is not raised for it.
				if (format != CPAdFormat.unknown.ToString() && alreadyDefinedAd == false)
				{
					CPAd ad = instance.SelectAdByPriority(Campaign.Ads, GetFormatFromString(format));
					if (ad != null)
					{
						SelectedAds[format] = ad.Id;
						Callbacks.AdSelected(ad);
					}
				}
			}
		}

		private void AdMediaLoaded(CPAd ad)
		{
			Callbacks.AdReady(ad);
		}


		public void TrackImpression(string url)
		{
			StartCoroutine(SendTrackingRequest(url));
		}
		public void AdClick(string url, string storeId)
		{
			// Appends a remote_click_id query parameter carrying the device UDID, then hands the
			// URL to the OS through Application.OpenURL.
			url = url + "?remote_click_id=" + CrossPromotionKit.GetUDID();
			Application.OpenURL(url);
		}

		/// <summary>
		/// Sends a single GET with chunked transfer off; a failure is only logged and never
		/// retried, and the request is disposed in both cases.
		/// </summary>
		IEnumerator SendTrackingRequest(string url)
		{
			UnityWebRequest www = UnityWebRequest.Get(url);
			www.chunkedTransfer = false;
			yield return www.SendWebRequest();

			if (www.isNetworkError || www.isHttpError)
			{
				CPLog.LogError("Error " + www.responseCode  + " : "+ www.error);
			}
			else
			{
				CPLog.Log("Event successfully tracked", CPLog.LogLevel.INFO);
			}
			www.Dispose();
		}
	}
}
