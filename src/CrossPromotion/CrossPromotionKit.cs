/*
 * A Unity component that is the single entry point of the cross-promotion kit. Awake keeps one
 * instance alive across scenes. InitializeCrossPromo restores saved state and a device id,
 * registers the kit with the ads and JSON managers, and then hands the JSON manager the app id.
 * JSONLoaded rebuilds the campaign, applies capping and loads ads, and each ad's progress comes
 * back through AdSelected and AdReady. AskCreative turns a placement request into a display asset,
 * routed by format to the game's IPublicCallbacks, and state is saved when the application quits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CrossPromotion
{
    public class CrossPromotionKit : MonoBehaviour, ICPAdCallbacks, ICPJSONCallbacks
    {
        /// <summary>
        /// Created only in Start, and only outside the editor. openAppInStore calls it, so on a
        /// device a kit's Start must have run first.
        /// </summary>
        private static AndroidJavaObject jo;

        void Start()
        {
            if (!Application.isEditor)
            {
                jo = new AndroidJavaObject("com.purplelilgirl.nativeappstore.NativeAppstore");
            }
            else
            {
                Debug.Log("AppstoreHandler:: Cannot open Appstore in Editor.");
            }
        }

        // Method to show a specific app page in google play store

        public static void openAppInStore(string appID)
        {
            if (!Application.isEditor)
            {
                // Prefixes the id with the market details scheme that the Play Store app opens.
                jo.Call("OpenInAppStore", "market://details?id=" + appID);
            }
            else
            {
                // Editor debug info
                Debug.Log("AppstoreHandler:: Cannot open Appstore in Editor.");
            }

        }


        // Callback when user leaves appstore and returns to application
        public void appstoreClosed()
        {
            Debug.Log("AppstoreHandler:: Appstore closed.");
        }

        //ANDROID UDID

        static string udid = null;

        /// <summary>
        /// Resolves a device id once and caches it in udid. It tries Unity's deviceUniqueIdentifier
        /// first, unless that equals unsupportedIdentifier, then the Android TelephonyManager
        /// device id, and finally a generated id. When InternalInit has already filled udid from
        /// the save, this returns the saved value.
        /// </summary>
        public static String GetUDID()
        {
            if (udid != null)
                return udid;
           
            String uniqueID = SystemInfo.deviceUniqueIdentifier;
            if (uniqueID != SystemInfo.unsupportedIdentifier)
            {
                return udid = uniqueID;
            }
            

            // try getting unique ID from android phone
            string id = new AndroidJavaObject("android.telephony.TelephonyManager").Call<string>("getDeviceId");
            if (id != null)
            {
                return udid = id;
            }
           
            return GetCustomUDID();

        }

        private static string GetCustomUDID()
        {
            // Format "N" gives 32 hex digits without hyphens, so the result is 34 characters
            // starting with "cp".
            return "cp" + Guid.NewGuid().ToString("N");
        }

        public static readonly int KitVersion = 2;

        /// <summary>
        /// -1 marks an unset id. InitializeCrossPromo overrides the inspector value only with an
        /// appId of 0 or more.
        /// </summary>
        [SerializeField] private int AppId = -1;
        /// <summary>
        /// If InitializeCrossPromo is given UNDEFINED, this inspector value, PREPROD by default,
        /// stays in place.
        /// </summary>
        [SerializeField] public REQUEST_SERVER TargetServer = REQUEST_SERVER.PREPROD;

        /// <summary>
        /// These four managers must be assigned in the inspector, because init calls into each of
        /// them.
        /// </summary>
        [SerializeField] private CPFileManager files = null;
        [SerializeField] private CPAdsManager ads = null;
        [SerializeField] private CPConfigManager config = null;
        [SerializeField] private CPJSONManager json = null;

        private IPublicCallbacks Callbacks;



        #region ICPAdCallbacks Implementation

        void ICPAdCallbacks.AdSelected(CPAd ad)
        {
            // Media that is not ready yet is loaded through the file manager. Media that is
            // already ready goes straight to ad.MediaReady.
            if (!ad.AdMedia.IsReady())
            {
                files.LoadAsset(ad.AdMedia);
            }
            else
            {
                ad.MediaReady();
            }
        }

        void ICPAdCallbacks.AdReady(CPAd ad)
        {
            CPLog.Log("Ad with id " + ad.Id + " is ready.", CPLog.LogLevel.INFO);
            // Formats without a case, such as unknown, are logged but the game is told nothing.
            switch (ad.Format)
            {
                case CPAdFormat.interstitial:
                    Callbacks?.InterstitialReady();
                    break;

                case CPAdFormat.native:
                    Callbacks?.NativeAdReady();
                    break;

                case CPAdFormat.square:
                    Callbacks?.SquareVideoReady();
                    break;
            }
        }

        void ICPAdCallbacks.AdShown(CPAd ad)
        {
            CPLog.Log("Ad with id " + ad.Id + " has been shown.", CPLog.LogLevel.INFO);
            switch (ad.Format)
            {
                case CPAdFormat.interstitial:
                    Callbacks?.InterstitialShown();
                    break;

                default:
                    CPLog.Log("Other format than Fullscreen does not need anything from 'Shown'", CPLog.LogLevel.INFO);
                    break;
            }
        }
        #endregion

        #region Callback functions
        /// <summary>
        /// The handlers are static, so the kit instance is passed as an argument to reach its
        /// Callbacks.
        /// </summary>
        delegate void AssetReceived(CPDisplayAsset asset, string placement, bool success, CrossPromotionKit instance);

        /// <summary>
        /// Maps each displayable format to its handler. AskCreative does nothing for a format
        /// missing here, such as unknown.
        /// </summary>
        readonly Dictionary<CPAdFormat, AssetReceived> DisplayAssetHandling = new Dictionary<CPAdFormat, AssetReceived>()
        {
            { CPAdFormat.native, NativeDisplay },
            { CPAdFormat.square, SquareDisplay },
            { CPAdFormat.interstitial, InterDisplay },
        };

        static void SquareDisplay(CPDisplayAsset asset, string placement, bool success, CrossPromotionKit instance)
        {
            if (success)
                instance.Callbacks?.SquareVideoReceived(asset);
            else
                instance.Callbacks?.SquareVideoFailed(placement);
        }

        static void NativeDisplay(CPDisplayAsset asset, string placement, bool success, CrossPromotionKit instance)
        {
            if (success)
                instance.Callbacks?.NativeAdReceived(asset);
            else
                instance.Callbacks?.NativeAdFailed(placement);
        }

        static void InterDisplay(CPDisplayAsset asset, string placement, bool success, CrossPromotionKit instance)
        {
            // InterstitialStart is raised before the prefab is built, so the game hears of the
            // start before the canvas appears.
            if (success)
            {
                instance.Callbacks?.InterstitialStart();
                instance.ShowInterstitial(asset);

            }
            else
            {
                instance.Callbacks?.InterstitialFailed(placement);

            }
        }
        #endregion



        #region Public Kit Functions

        static CrossPromotionKit _instance = null;

        public static CrossPromotionKit Instance
        {
            get
            {
                return _instance;
            }
        }


        void Awake()
        {

            // A second kit, for example one in a later scene, destroys its own GameObject and
            // keeps the first instance.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;

            // Passing the component makes Unity keep its GameObject across scene loads.
            DontDestroyOnLoad(_instance);
        }

        /// <summary>
        /// Call this on the kept instance after Awake. server and appId replace the inspector
        /// values only when they are not UNDEFINED and not negative.
        /// </summary>
        public void InitializeCrossPromo(IPublicCallbacks callback = null, REQUEST_SERVER server = REQUEST_SERVER.UNDEFINED, int appId = -1)
        {
            InternalInit(server, appId);
            // Assigned before SetAppId. Without a callback the kit still loads, and tells the game
            // nothing.
            Callbacks = callback;

            // Only a non-negative id reaches the JSON manager. With -1 the kit logs an error and
            // goes no further.
            if (AppId > -1)
                json.SetAppId(AppId, config);
            else
                CPLog.LogError("Appid is not correct : " + AppId + ". Please update it to a correct value");
        }

        public void SetCallback(IPublicCallbacks callback = null)
        {
            Callbacks = callback;
        }

        /// <summary>
        /// Picking the ad counts a display and swaps the selected ad, and then the format's handler
        /// runs. A null asset takes that handler's failure path with the placement name.
        /// </summary>
        public void AskCreative(string placement, CPAdFormat format)
        {
            CPDisplayAsset adForPlacement = GetAdForPlacement(placement, format);

            if (DisplayAssetHandling.ContainsKey(format))
                DisplayAssetHandling[format](adForPlacement, placement, adForPlacement != null, this);
        }

        /// <summary>
        /// This is a read-only check: unlike AskCreative, it neither counts a display nor replaces
        /// the selected ad.
        /// </summary>
        public bool CreativeReady(string placement, CPAdFormat format)
        {
            CPAd ad = ads.GetSelectedAdForFormat(format);

            if (ad != null && ad.Placements.ContainsKey(placement))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Internal functions

        private void InternalInit(REQUEST_SERVER server = REQUEST_SERVER.UNDEFINED, int appId = -1)
        {
            if (server != REQUEST_SERVER.UNDEFINED)
                TargetServer = server;

            if (appId > -1)
                AppId = appId;

            // The save is loaded first so a saved UDID takes priority over a freshly resolved one
            // and stays the same across sessions.
            CPSaveSystem.LoadCPData();
            
            // If a save exists but its UDID is null, udid stays null and GetUDID resolves it again
            // later.
            udid = (CPSaveSystem.savedData != null) ? CPSaveSystem.savedData.UDID : GetUDID();

            ads.LoadSavedAds();
            files.LoadSavedData();

            // Callbacks and the server are set here, before InitializeCrossPromo calls SetAppId.
            json.SetCallbacks(this);
            ads.SetCallbacks(this);
            json.SetServer(TargetServer);
        }

        void OnApplicationQuit()
        {
            SaveCrosspromotion();
        }

        private void SaveCrosspromotion()
        {
            // CreateSave reads ads.Campaign.Ads and json.JSONSource. Without both, nothing is
            // written and any earlier save file stays as it was.
            if (ads.Campaign == null || json.JSONSource == null)
                return;

            // GetUDID returns the udid already set during init, so the saved id is carried
            // forward.
            CPSaveSystem.SaveCPData(ads, files, json, AppId, TargetServer.ToString(), GetUDID());
        }

        #endregion

        #region ICPJSONCallbacks Implementation

        void ICPJSONCallbacks.JSONFailedLoading()
        {
            CPLog.LogError("JSON Failed loading, try to init the Kit again.");
            Callbacks?.CPKitFailedInitialized();
        }
        void ICPJSONCallbacks.JSONLoaded()
        {
            // The campaign is rebuilt from the new JSON before capping reads its Ads and
            // CappingDuration, and ads load only after capping has run.
            ads.RefreshCampaign(json);
            config.CheckCapping(ads.Campaign.Ads, ads.Campaign.CappingDuration);
            ads.LoadAds( config);
            Callbacks?.CPKitInitialized();

        }



        #endregion

        #region privates methods

        CPDisplayAsset GetDisplayAssetForFormat(CPAdFormat format, CPAd selectedAd, CPAdPlacementLinks links)
        {
            CPDisplayAsset displayAsset = null;
            switch (format)
            {
                case CPAdFormat.interstitial:
                    // Interstitials carry no app name, so an empty string fills that slot.
                    displayAsset = new CPDisplayInterstitial(selectedAd.AdMedia.Path, "", links, selectedAd.StoreId, ads);
                    break;

                case CPAdFormat.native:
                    Native nativeMedia = selectedAd.AdMedia as Native;
                    displayAsset = new CPDisplayNative(nativeMedia.Path, nativeMedia.AppName, links, selectedAd.StoreId, ads);
                    break;

                case CPAdFormat.square:
                    SquareVideo squareMedia = selectedAd.AdMedia as SquareVideo;
                    displayAsset = new CPDisplaySquare(squareMedia.Path, squareMedia.AppName, links, selectedAd.StoreId, ads,
                        squareMedia.CallToAction, squareMedia.VideoTitle, squareMedia.UrgentStamp);
                    break;
            }
            // Formats without a case, such as unknown, return null.
            return displayAsset;
        }

        CPDisplayAsset GetAdForPlacement(string placement, CPAdFormat format)
        {
            CPAd ad = ads.GetSelectedAdForFormat(format);

            // A missing ad, or a placement the ad does not list, gives null, which AskCreative
            // reports as a failure for that placement.
            if (ad == null || !ad.Placements.ContainsKey(placement))
            {
                CPLog.LogWarning("Placement " + placement + " does not exist in current context, returning NULL.");
                return null;
            }

            CPAdPlacementLinks links = ad.Placements[placement];
            // The display is counted and the selected ad replaced before the asset is built. The
            // asset still uses the ad captured above, so the caller gets the ad just counted while
            // the next request may get another.
            ad.AddDisplay();
            ads.ReplaceAdForFormat(config, ad.Format);

            return GetDisplayAssetForFormat(format, ad, links);
        }

        void ShowInterstitial(CPDisplayAsset adInfos)
        {
            // This is reached only from InterDisplay, with an asset built for the interstitial
            // format, so the cast holds.
            CPDisplayInterstitial interInfo = (CPDisplayInterstitial)adInfos;
            // The prefab is loaded from Resources at Prefabs/InterCanvas and must carry an
            // InterDisplayer on its root.
            GameObject prefab = Resources.Load("Prefabs/InterCanvas") as GameObject;
            GameObject instantiatedPrefab = Instantiate(prefab);

            InterDisplayer displayer = instantiatedPrefab.transform.GetComponent<InterDisplayer>();
           
            displayer.Init(interInfo, false);

        }
        #endregion


    }
}
