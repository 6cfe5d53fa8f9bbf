using UnityEngine;

/// <summary>
/// The ad networks test panel: one cell per MoPub test unit, whose button shows that unit.
/// AdsManager adds these units in networks test mode.
/// </summary>
public class MoPubTestPopup : MonoBehaviour
{
    public MoPubPopupCell cellPrefab;
    public Transform content;

    static readonly string[] interstitials = { "test-interstitial-unit" };
    static readonly string[] banners = { "test-banner-unit" };
    static readonly string[] rewardedVideos = { "test-rewarded-video-unit" };

    public static string[] InterstitialsUnits() { return interstitials; }
    public static string[] BannerUnits() { return banners; }
    public static string[] RVUnits() { return rewardedVideos; }

    void Start()
    {
        AddCells("Interstitial", InterstitialsUnits(), AdType.INTERSTITIAL);
        AddCells("Banner", BannerUnits(), AdType.BANNER);
        AddCells("Rewarded video", RVUnits(), AdType.REWARDEDVIDEO);
    }

    void AddCells(string label, string[] units, AdType type)
    {
        foreach (string unit in units)
        {
            MoPubPopupCell cell = Instantiate(cellPrefab, content);
            cell.name = unit;
            cell.SetAdUnitInfos(label + " " + unit, unit, type);
        }
    }
}
