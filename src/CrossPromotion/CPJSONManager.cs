/*
 * Fetches the campaign JSON for one app id, validates it and turns it into a CPJSON. It reuses the
 * copy saved in CPSaveSystem when it can, and otherwise posts to the selected server. SetCallbacks
 * and SetServer must be called before SetAppId, because SetAppId starts the refresh at once, and
 * the refresh reads Server and reports through Callbacks. On success LoadedJSON stores the text
 * and content and calls JSONLoaded; network, parse, version and type failures call
 * JSONFailedLoading. The host and request URL are static, so all instances share them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrossPromotion
{
    public class CPJSONManager : MonoBehaviour
    {
        private static readonly string PROD_URL = "https://crosspromotion.example";
        private static readonly string PREPROD_URL = "https://xpromo.example";
        /// <summary>
        /// Starts on the production host until a server is set; the Server setter rewrites it.
        /// </summary>
        private static string DESIRED_URL = PROD_URL;
        private static readonly string CONTENT_URL = "/api/v1/campaigns/placements";

        /// <summary>
        /// Computed once when the type is initialised. UpdateRequestURL recomputes it on each
        /// server change, and DownloadJSON reads the current value.
        /// </summary>
        private static string REQUEST_URL = DESIRED_URL + CONTENT_URL;

        /* ----- Identifiers ----- */
        private static readonly string Results = "results";

        private static readonly string MinimumVersion = "version_min";

        private static readonly string CappingDuration = "capping_duration";
        private static readonly string CacheDuration = "cache_duration";

        private static readonly string Ads = "ads";

        private static readonly string Id = "id";
        private static readonly string StoreId = "app_id";
        private static readonly string Placements = "placement";
        private static readonly string Format = "format";
        private static readonly string CappingLimit = "capping";
        private static readonly string Priority = "priority";
        private static readonly string Media = "media";

        private static readonly string ImpressionLink = "impression_link";
        private static readonly string ClickLink = "click_link";

        /// <summary>
        /// Raw text of the last loaded JSON, from cache or download; LoadedJSON sets it together
        /// with JSONContent.
        /// </summary>
        public string JSONSource { get; private set; }
        public CPJSON JSONContent { get; private set; }
        /// <summary>
        /// Takes the saved date when the cache is used, and the current UTC time after a download.
        /// </summary>
        public string JSONRetrievalDate { get; private set; }
        public ICPJSONCallbacks Callbacks { get; private set; }

        private REQUEST_SERVER server;
        /// <summary>
        /// Stores the id and refreshes at once, so the server and callbacks must already be set.
        /// The config manager is used only to decide whether the cached JSON has expired.
        /// </summary>
        public void SetAppId(int appId, CPConfigManager instance)
        {
            AppId = appId;

            CPLog.Log("AppId set to " + appId + " loading data for session...", CPLog.LogLevel.INFO);

            JSONRefresh(instance);
        }
        /// <summary>
        /// Goes through the private setter, which rebuilds the shared request URL before the log
        /// line prints it.
        /// </summary>
        public void SetServer(REQUEST_SERVER value)
        {
            Server = value;

            CPLog.Log("Target server changed, new request url is " + REQUEST_URL, CPLog.LogLevel.INFO);
        }
        public void SetCallbacks(ICPJSONCallbacks value)
        {
            Callbacks = value;
        }
        public int AppId { get; private set; }
        public REQUEST_SERVER Server
        {
            get
            {
                return server;
            }
            private set
            {
                server = value;
                // UNDEFINED leaves only the path as the request URL. Any value other than
                // PROD goes to the preprod host.
                DESIRED_URL = (value == REQUEST_SERVER.UNDEFINED ? "" : (value == REQUEST_SERVER.PROD ? PROD_URL : PREPROD_URL));
                // REQUEST_URL is a plain static string that is not recomputed on read; without
                // this call it would keep the old host.
                UpdateRequestURL();
            }
        }

        private void UpdateRequestURL()
        {
            REQUEST_URL = DESIRED_URL + CONTENT_URL;
        }

        /// <summary>
        /// The app id is the only request parameter, sent as form field gameId.
        /// </summary>
        private WWWForm GetStandardForm()
        {
            CPLog.Log("Preparing WWW request with infos : GameId=" + AppId, CPLog.LogLevel.INFO);

            WWWForm form = new WWWForm();
            form.AddField("gameId", AppId);

            return form;
        }

        // Coroutines

        private IEnumerator DownloadJSON()
        {
            // Network or HTTP errors and unparsable text call JSONFailedLoading here;
            // ParseDownloaded reports every other outcome.
            WWWForm form = GetStandardForm();

            UnityWebRequest request = UnityWebRequest.Post(REQUEST_URL, form);
            // Turns off chunked transfer encoding, so the form body is sent with a known length.
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                CPLog.LogError("JSON Request failed : " + request.responseCode + " - " + request.error);
                Callbacks.JSONFailedLoading();
            }

            else
            {
                // Text that is no JSON object is a format failure too.
                try
                {
                    ParseDownloaded(request.downloadHandler.text);
                }
                catch (JsonReaderException)
                {
                    CPLog.LogError("Failed to parse JSON, incorrect format");
                    Callbacks.JSONFailedLoading();
                }
            }
            // Frees the request's resources once the response has been handled.
            request.Dispose();
        }

        /// <summary>
        /// Uses the saved JSON only if it still parses and validates, has not expired, and was
        /// fetched for the same app id and server. Otherwise it downloads.
        /// </summary>
        private void JSONRefresh(CPConfigManager instance)
        {
            bool needDownload = false;

            // An undefined server would leave no host in the URL, so initialisation stops and
            // reports failure instead of requesting a bare path.
            if (Server == REQUEST_SERVER.UNDEFINED)
            {
                CPLog.LogError("Target server : UNDEFINED, unable to initialize CPKit.");
                Callbacks.JSONFailedLoading();
                return;
            }

            CPLog.Log("Refreshing JSON", CPLog.LogLevel.INFO);
            if (CPSaveSystem.savedData != null)
            {
                string storedJSON = CPSaveSystem.savedData.LastJSON;

                if (storedJSON != null)
                {
                    // A stored JSON that no longer matches the expected format gives null here,
                    // and is then downloaded again.
                    CPJSON storedJSONContent = LoadJSON(storedJSON);

                    // The cache is used only when the refresh check returns false for the saved
                    // date and cache duration. The environment is saved as the enum name and
                    // parsed back for comparison. Example: a cache saved for app 12 on PROD is
                    // reused for app 12 on PROD; another app id or server forces a download.
                    if (storedJSONContent != null && !instance.CheckJSONRefresh(CPSaveSystem.savedData.LastJSONSavedDate, storedJSONContent.Cache_Duration) && CPSaveSystem.savedData.JSONAppId == AppId &&
                        (REQUEST_SERVER)System.Enum.Parse(typeof(REQUEST_SERVER), CPSaveSystem.savedData.JSONEnvironment) == Server)
                    {
                        CPLog.Log("Cached JSON will be used", CPLog.LogLevel.INFO);
                        JSONRetrievalDate = CPSaveSystem.savedData.LastJSONSavedDate;
                        LoadedJSON(storedJSON, storedJSONContent);
                        // Set once the cached JSON has been used; the check below then skips the
                        // download.
                        needDownload = true;
                    }
                }
            }

            if (!needDownload)
            {
                CPLog.Log("JSON needs to be downloaded", CPLog.LogLevel.INFO);
                StartCoroutine(DownloadJSON());
            }
        }

        /// <summary>
        /// The single success point for both the cache and download paths. Content is stored before
        /// JSONLoaded fires, so the callback can read it.
        /// </summary>
        private void LoadedJSON(string source, CPJSON content)
        {
            JSONSource = source;
            JSONContent = content;

            Callbacks.JSONLoaded();
        }

        /// <summary>
        /// Runs only after a successful HTTP response. JObject.Parse throws JsonReaderException on
        /// malformed text, which DownloadJSON catches. Text that parses but fails validation
        /// reports failure here.
        /// </summary>
        private void ParseDownloaded(string source)
        {
            CPLog.Log("JSON Source : " + source, CPLog.LogLevel.INFO);

            JObject jsonObject = JObject.Parse(source);

            CPJSON content = TranslateJSON(jsonObject);

            if (content != null)
            {
                // Set only on success, so a failed download leaves the previous value.
                JSONRetrievalDate = CPDateHandler.CurrentDate();
                LoadedJSON(source, content);
            }
            else
            {
                Callbacks.JSONFailedLoading();
            }
        }

        //Processing

        private CPJSON LoadJSON(string source)
        {
            // Same parse and validation as the download path, without logging the source or
            // setting the retrieval date.
            JObject jsonObject = JObject.Parse(source);

            return TranslateJSON(jsonObject);
        }

        /// <summary>
        /// Returns null on any failure, so callers only need a null check.
        /// </summary>
        private CPJSON TranslateJSON(JObject source)
        {
            // The whole payload sits under "results"; a missing, empty or non-object value is a
            // format failure.
            if (TypeMatched(source[Results], JTokenType.Object) && source[Results].HasValues)
            {
                JObject results = (JObject)source[Results];

                // A missing version_min fails cleanly. A campaign that needs a newer kit is
                // rejected as a whole.
                if (TypeMatched(results[MinimumVersion], JTokenType.Integer) && results[MinimumVersion].Value<int>() <= CrossPromotionKit.KitVersion)
                {
                    CPLog.Log("JSON Minimum version matched for : " + results[MinimumVersion].Value<int>() + " parsing json now.", CPLog.LogLevel.INFO);

                    CPJSON campaign = TranslateCampaign(results);

                    if (campaign != null)
                    {
                        return campaign;
                    }
                }
            }

            CPLog.LogError("Failed to parse JSON, incorrect format");

            return null;
        }

        /// <summary>
        /// Checks the campaign fields first. Each ad with an integer version_min no higher than the
        /// kit version is then translated; ads that fail this version check are skipped without
        /// error.
        /// </summary>
        private CPJSON TranslateCampaign(JObject campaign)
        {
            if (!CheckCampaignType(campaign))
            {
                CPLog.LogError("Mismatched type in campaign attributes");
                return null;
            }

            int cappingDuration = campaign[CappingDuration].Value<int>();
            int cacheDuration = campaign[CacheDuration].Value<int>();
            int minimumVersion = campaign[MinimumVersion].Value<int>();

            CPJSON  result = new CPJSON(cappingDuration, cacheDuration, minimumVersion);

            List<JObject> source_ads = campaign[Ads].ToObject<List<JObject>>();

            List<CPJSONAd> ads = new List<CPJSONAd>();

            // Example with kit version 3: ads with version_min 2, 5 and 3 keep the first and third
            // ad. If either of those two is malformed, the whole campaign becomes null.
            for (int i = 0; i < source_ads.Count; i++)
            {
                if (TypeMatched(source_ads[i][MinimumVersion], JTokenType.Integer) && source_ads[i][MinimumVersion].Value<int>() <= CrossPromotionKit.KitVersion)
                {
                    CPJSONAd ad = TranslateAd(source_ads[i]);

                    if (ad == null)
                    {
                        return null;
                    }

                    ads.Add(ad);
                }
            }

            result.SetAds(ads.ToArray());

            return result;
        }

        /// <summary>
        /// Checks each field's type, then requires both links in every placement before building
        /// the ad; any failure returns null.
        /// </summary>
        private CPJSONAd TranslateAd(JObject adSource)
        {
            if (!CheckAdSource(adSource))
            {
                CPLog.LogError("Mismatched type in ad source attributes");
                return null;
            }

            // The same conversion already succeeded inside CheckAdSource, so it does not throw
            // here.
            Dictionary<string, Dictionary<string, string>> placements = adSource[Placements].ToObject<Dictionary<string, Dictionary<string, string>>>();
            Dictionary<string, CPJSONAdPlacement> _placements = new Dictionary<string, CPJSONAdPlacement>();

            foreach (string key in placements.Keys)
            {
                // Each placement must have both link keys; a missing one makes the ad malformed.
                if (!placements[key].ContainsKey(ImpressionLink) || !placements[key].ContainsKey(ClickLink))
                {
                    return null;
                }
                // The keys come from a dictionary, so Add never meets a duplicate.
                _placements.Add(key, new CPJSONAdPlacement(placements[key][ImpressionLink], placements[key][ClickLink]));
            }

            int id = adSource[Id].Value<int>();
            string storeId = adSource[StoreId].Value<string>();
            int minimumVersion = adSource[MinimumVersion].Value<int>();
            string format = adSource[Format].Value<string>();
            int cappingLimit = adSource[CappingLimit].Value<int>();
            int priority = adSource[Priority].Value<int>();
            Dictionary<string, string> media = adSource[Media].ToObject<Dictionary<string, string>>();

            return new CPJSONAd(id, storeId, _placements, minimumVersion, format, cappingLimit, priority, media);
        }

        private bool TypeMatched(JToken element, JTokenType type)
        {
            if (element != null && element.Type == type)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires integer capping_duration, cache_duration and version_min plus an ads array; the
        /// first failed check returns false.
        /// </summary>
        private bool CheckCampaignType(JObject campaign)
        {
            if (!TypeMatched(campaign[CappingDuration], JTokenType.Integer))
            {
                return false;
            }

            if (!TypeMatched(campaign[CacheDuration], JTokenType.Integer))
            {
                return false;
            }

            if (!TypeMatched(campaign[MinimumVersion], JTokenType.Integer))
            {
                return false;
            }

            if (!TypeMatched(campaign[Ads], JTokenType.Array))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Media must convert to a string map and placements to a map of string maps, not just be
        /// JSON objects.
        /// </summary>
        private bool CheckAdSource(JObject adSource)
        {
            if (!TypeMatched(adSource[Id], JTokenType.Integer) ||
                !TypeMatched(adSource[StoreId], JTokenType.String) ||
                !TypeMatched(adSource[MinimumVersion], JTokenType.Integer) ||
                !TypeMatched(adSource[Format], JTokenType.String) ||
                !TypeMatched(adSource[CappingLimit], JTokenType.Integer) ||
                !TypeMatched(adSource[Priority], JTokenType.Integer) ||
                !CheckDictObject<string, string>(adSource[Media], JTokenType.Object))
            {
                return false;
            }

            if (!CheckDictObject<string, Dictionary<string, string>>(adSource[Placements], JTokenType.Object))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the token is missing, has another type, or does not convert.
        /// </summary>
        private bool CheckDictObject<T, Y>(JToken element, JTokenType type)
        {
            if (TypeMatched(element, type))
            {
                try
                {
                    // The converted value is thrown away; only whether the conversion throws
                    // matters.
                    element.ToObject<Dictionary<T, Y>>();
                }

                catch (System.Exception e)
                {
                    Debug.Log("Exception " + e);
                    return false;
                }
            }

            // Reached after a successful conversion or when the token is missing or has the wrong
            // type, so repeating the type test gives the result.
            return TypeMatched(element, type);
        }
    }
}
