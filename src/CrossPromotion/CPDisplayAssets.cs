/*
 * Describes an ad ready to show: the media path, the app name and the tracking links for the
 * placement being shown. It has square, native and interstitial variants. Tracking calls are
 * passed on to the CPAdsManager given at construction. The square variant also carries its call to
 * action, video title and urgent stamp.
 */
namespace CrossPromotion
{
    public abstract class CPDisplayAsset
    {
        public string Path { get; protected set; }
        public string AppName { get; protected set; }

        protected CPAdPlacementLinks TrackingLinks;
        protected string StoreId { get; private set; }

        protected bool ImpressionTracked;
        protected bool ClickTracked;

        protected CPAdsManager Instance;

        /// <summary>
        /// Copies the two link strings into a new links object instead of keeping the caller's; a
        /// null links argument throws here.
        /// </summary>
        protected CPDisplayAsset(string path, string appName, CPAdPlacementLinks links, string storeId, CPAdsManager instance)
        {
            Path = path;
            AppName = appName;
            TrackingLinks = new CPAdPlacementLinks(links.ImpressionLink, links.ClickLink);
            StoreId = storeId;
            Instance = instance;
        }

        /// <summary>
        /// Hands this placement's impression link to the manager. The click path below sends the
        /// click link together with the store id.
        /// </summary>
        public void TrackImpression()
        {
            Instance.TrackImpression(TrackingLinks.ImpressionLink);
        }

        public void TrackClick()
        {
            Instance.AdClick(TrackingLinks.ClickLink, StoreId);
        }
    }

    public class CPDisplaySquare : CPDisplayAsset
    {
        public string CallToAction { get; private set; }
        public string VideoTitle { get; private set; }
        public bool UrgentStamp { get; private set; }

        public CPDisplaySquare(string path, string appName, CPAdPlacementLinks links, string storeId, CPAdsManager instance,
            string callToAction, string videoTitle, bool urgentStamp) : base(path, appName, links, storeId, instance)
        {
            CallToAction = callToAction;
            VideoTitle = videoTitle;
            UrgentStamp = urgentStamp;
        }
    }

    public class CPDisplayNative : CPDisplayAsset
    {
        public CPDisplayNative(string path, string appName, CPAdPlacementLinks links, string storeId, CPAdsManager instance)
            : base(path, appName, links, storeId, instance) {  }
    }

    public class CPDisplayInterstitial : CPDisplayAsset
    {
        public CPDisplayInterstitial(string path, string appName, CPAdPlacementLinks links, string storeId, CPAdsManager instance) :
            base(path, appName, links, storeId, instance) { }
    }
}
