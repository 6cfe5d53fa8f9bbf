/*
 * Plain typed holders for a parsed campaign payload. At campaign level they keep the durations,
 * the minimum version and the ads. For each ad they keep its id, store id, placement links,
 * minimum version, format name, capping limit, priority and media map. The parsing code checks
 * each field's type before it builds these objects.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CrossPromotion
{
    /// <summary>
    /// Impression and click URL of one placement, as read from the payload.
    /// </summary>
    public class CPJSONAdPlacement
    {
        public string Impression_Link { get; private set; }
        public string Click_Link { get; private set; }

        public CPJSONAdPlacement(string impression_link, string click_link)
        {
            Impression_Link = impression_link;
            Click_Link = click_link;
        }
    }

    public class CPJSONAd
    {
        public int Id { get; private set; }
        public string StoreId { get; private set; }
        public Dictionary<string, CPJSONAdPlacement> Placements { get; private set; }
        public int Min_Version { get; private set; }
        public string Format { get; private set; }
        public int Capping_Limit { get; private set; }
        public int Priority { get; private set; }
        /// <summary>
        /// Media entries are kept as raw string key-value pairs.
        /// </summary>
        public Dictionary<string,string> Media { get; private set; }

        public CPJSONAd(int id, string storeId, Dictionary<string, CPJSONAdPlacement> placements, int min_version,
            string format, int capping_limit, int priority, Dictionary<string, string> media)
        {
            Id = id;
            StoreId = storeId;
            Placements = placements;
            Min_Version = min_version;
            Format = format;
            Capping_Limit = capping_limit;
            Priority = priority;
            Media = media;
        }
    }

    public class CPJSON
    {
        public int Capping_Duration { get; private set; }
        public int Cache_Duration { get; private set; }
        public int Min_Version { get; private set; }
        public CPJSONAd[] Ads { get; private set; }

        /// <summary>
        /// Ads is not a constructor argument; it stays null until SetAds is called.
        /// </summary>
        public CPJSON(int capping_duration, int cache_duration, int min_version)
        {
            Capping_Duration = capping_duration;
            Cache_Duration = cache_duration;
            Min_Version = min_version;
        }

        public void SetAds(CPJSONAd[] ads)
        {
            Ads = ads;
        }
    }
}
