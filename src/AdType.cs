/// <summary>
/// Three ad kinds, interstitial, rewarded video and banner, numbered from zero.
/// </summary>
public enum AdType
{
    INTERSTITIAL,
    REWARDEDVIDEO,
    BANNER,
}
