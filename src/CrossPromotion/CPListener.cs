using UnityEngine;
using UnityEngine.UI;

namespace CrossPromotion
{
    //Interface pour callback du kit et donc des canvas : 
    public interface ICPAdCallbacks
    {
        /// <summary>
        /// Events from the ad manager to the kit: an ad was selected, became ready, or was shown.
        /// </summary>
        void AdSelected(CPAd ad);
        void AdReady(CPAd ad);
        void AdShown(CPAd ad);
    }

    public delegate void AdMediaReady(CPAd ad);

    public delegate void MediaReady();

    /// <summary>
    /// The JSON manager reports the result of loading the campaign to the kit.
    /// </summary>
    public interface ICPJSONCallbacks
    {
        void JSONLoaded();
        void JSONFailedLoading();
    }
}
