/*
 * Describes one downloadable media item by type and URL, with a local path that stays null until
 * SetPath stores it. SetPath records the path and then fires the callback given at construction,
 * so IsReady is already true when that notification goes out. Subclasses add the texts each format
 * shows: the square video's call to action, title, app name and urgent stamp, and the native ad's
 * app name.
 */
namespace CrossPromotion
{
    public abstract class CPMedia
    {
        public MediaType Type { get; private set; }
        public string Url { get; private set; }
        public string Path { get; private set; }

        private MediaReady Callback;

        public void SetPath(string path)
        {
            Path = path;
            Callback.Invoke();
        }

        /// <summary>
        /// Only a null path counts as not ready.
        /// </summary>
        public bool IsReady()
        {
            return (Path != null);
        }

        protected CPMedia(MediaType type, string url, MediaReady callback)
        {
            Type = type;
            Url = url;
            Callback = callback;
        }
    }

    public class SquareVideo : CPMedia
    {
        public string CallToAction { get; private set; }
        public string VideoTitle { get; private set; }
        public string AppName { get; private set; }
        public bool UrgentStamp{ get; private set; }

        public SquareVideo(MediaType type, string url, string callToAction, string videoTitle, string appName, bool urgentStamp, MediaReady callback) :
            base(type, url, callback)
        {
            CallToAction = callToAction;
            VideoTitle = videoTitle;
            AppName = appName;
            UrgentStamp = urgentStamp;
        }
    }

    public class Interstitial : CPMedia
    {
        public Interstitial(MediaType type, string url, MediaReady callback) : base(type, url, callback)
        {
        }
    }

    public class Native : CPMedia
    {
        public string AppName { get; private set; }

        public Native(MediaType type, string url, string appName, MediaReady callback) : base(type, url, callback)
        {
            AppName = appName;
        }
    }
}
