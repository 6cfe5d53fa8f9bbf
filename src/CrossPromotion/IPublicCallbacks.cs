/*
 * The contract the game implements to hear from CrossPromotionKit: whether init succeeded,
 * per-format ready events, delivered assets, interstitial start and shown, and per-placement
 * failures.
 */
using UnityEngine;

namespace CrossPromotion
{
    public interface IPublicCallbacks 
    {
        //Functions called to notify of functions responses 
        void CPKitInitialized();
        /// <summary>
        /// Raised from JSONFailedLoading. The kit can be initialized again afterwards.
        /// </summary>
        void CPKitFailedInitialized();
        void InterstitialReady();
        void SquareVideoReady();
        void NativeAdReady();
        void InterstitialStart();
        void InterstitialShown();
        /// <summary>
        /// Square and native assets are handed to the game to display, whereas interstitials are
        /// shown by the kit itself.
        /// </summary>
        void SquareVideoReceived(CPDisplayAsset squareInfos);
        void NativeAdReceived(CPDisplayAsset nativeInfos);
        void InterstitialFailed(string placement);
        void SquareVideoFailed(string placement);
        void NativeAdFailed(string placement);
    }
}
