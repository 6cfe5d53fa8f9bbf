using UnityEngine;

/// <summary>
/// Receives the service's callbacks; only SdkReady acts, and the others just log.
/// </summary>
public class GPCP_Integration_Velvofen_Delegate : GPCManager.GPCDelegate
{
    // Keep app reference
    private GPCP_Integration_Velvofen appRef;

    // Initialization
    public GPCP_Integration_Velvofen_Delegate(GPCP_Integration_Velvofen app)
    {
        appRef = app;
    }

    public void SdkReady()
    {
        // Placements can only be created after the service is ready.
        appRef.CreatePlacements();
    }

    // Placement is ready to be shown
    public void PlacementReady(GPCPlacement readyPlacement)
    {
        Debug.Log ("Placement " + readyPlacement.GetName () + " is ready");
    }

    // Called when an ad will be displayed, after a user clicked on it
    public void WillShowAd(GPCPlacement placement) {
        Debug.Log ("Ad " + placement.GetName () + " will be displayed");
    }

    // Called when an ad is effectively shown
    public void DidShowAd(GPCPlacement placement) {
        Debug.Log ("Ad " + placement.GetName () + " is displayed");
    }

    // Called when user has clicked on an ad
    public void DidClickOnAd(GPCPlacement placement) {
        Debug.Log ("User clicked on ad " + placement.GetName ());
    }

    // Called when user has closed an ad
    public void DidCloseAd(GPCPlacement placement) {
        Debug.Log ("User cancelled ad " + placement.GetName ());
    }
}
