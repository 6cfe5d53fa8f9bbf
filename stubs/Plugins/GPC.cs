// Stand-in for the GPC cross-promotion SDK (GPCManager, GPCPlacement, GPCLogs): answers from the promo data set on the GPCManager component.
using System.Collections.Generic;
using UnityEngine;

public class GPCManager : MonoBehaviour
{
    public interface GPCDelegate
    {
        void SdkReady();
        void PlacementReady(GPCPlacement readyPlacement);
        void WillShowAd(GPCPlacement placement);
        void DidShowAd(GPCPlacement placement);
        void DidClickOnAd(GPCPlacement placement);
        void DidCloseAd(GPCPlacement placement);
    }

    // The promotion to answer with (set by the scene); no video url means no square video data.
    public string promoTitle;
    public string promoAppName;
    public string promoButton;
    public string promoVideoUrl;
    public string promoStoreUrl;

    // Test record: names of the placements shown.
    public readonly List<string> shownPlacements = new List<string>();

    GPCDelegate gpcDelegate;

    // SdkReady comes a frame later; each placement created then reports ready a frame after that.
    public void Init(GPCDelegate d, int frequency, int pacing, bool testMode)
    {
        gpcDelegate = d;
        Debug.Log("GPC: init (frequency " + frequency + ", pacing " + pacing + ", test " + testMode + ")");
        PluginRunner.NextFrame(() =>
        {
            if (this != null)
            {
                gpcDelegate.SdkReady();
            }
        });
    }

    public GPCPlacement CreateFullscreenPlacement(string name)
    {
        return Create(name);
    }

    public GPCPlacement CreateSquareVideoPlacement(string name)
    {
        return Create(name);
    }

    GPCPlacement Create(string name)
    {
        var placement = new GPCPlacement(name);
        PluginRunner.NextFrame(() =>
        {
            if (this != null)
            {
                gpcDelegate?.PlacementReady(placement);
            }
        });
        return placement;
    }

    public void ShowInterstitial(GPCPlacement placement)
    {
        gpcDelegate?.WillShowAd(placement);
        shownPlacements.Add(placement.GetName());
        Debug.Log("GPC: showing " + placement.GetName() + " (" + promoAppName + ")");
        gpcDelegate?.DidShowAd(placement);
    }

    public GPCPlacement.SquareInfos GetSquareVideoInfos(GPCPlacement placement)
    {
        if (string.IsNullOrEmpty(promoVideoUrl))
        {
            return null;
        }
        return new GPCPlacement.SquareInfos
        {
            title = promoTitle, app_name = promoAppName, button = promoButton, video_url = promoVideoUrl, placement = placement
        };
    }

    public void HandleVideoClick(GPCPlacement.SquareInfos infos)
    {
        gpcDelegate?.DidClickOnAd(infos.placement);
        Application.OpenURL(promoStoreUrl);
    }
}

public class GPCPlacement
{
    public class SquareInfos
    {
        public string title, app_name, button, video_url;
        internal GPCPlacement placement;
    }

    readonly string name;

    internal GPCPlacement(string name)
    {
        this.name = name;
    }

    public string GetName()
    {
        return name;
    }
}

public static class GPCLogs
{
    public enum LogLevel
    {
        NONE, ERROR, WARNING, INFO, DEBUG
    }

    public static LogLevel level;

    public static void SetLevel(LogLevel logLevel)
    {
        level = logLevel;
    }
}
