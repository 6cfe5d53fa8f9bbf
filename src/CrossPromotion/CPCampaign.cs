/*
 * Holds a campaign's capping and cache durations, its retrieval date and its ad array. ReloadAds
 * replaces only the array reference; the other values keep what the constructor set.
 */
namespace CrossPromotion
{
    public class CPCampaign
    {
        public int CappingDuration { get; private set; }
        public string CampaignRetrievalDate { get; private set; }
        public int CacheDuration { get; private set; }
        public CPAd[] Ads { get; private set; }

        public CPCampaign(int cappingDuration, string campaignRetrievalDate, int cacheDuration, CPAd[] ads)
        {
            CappingDuration = cappingDuration;
            CampaignRetrievalDate = campaignRetrievalDate;
            CacheDuration = cacheDuration;
            Ads = ads;
        }

        public void ReloadAds(CPAd[] ads)
        {
            Ads = ads;
        }
    }
}
