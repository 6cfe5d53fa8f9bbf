using UnityEngine;

/// <summary>
/// The A/B test variant of this install: layout, upgrade and prestige flags the scripts branch on.
/// </summary>
public class ABTest_Save : MonoBehaviour
{
    public static ABTest_Save _Instance;

    public bool IsGunOrder;
    public int GunsOrder;
    public bool InstantRVBonus;
    public bool NoReloadButton;
    public bool OneUpgradeButton;
    public bool boostPosition;
    public bool popUpAndMainScreen;
    public bool multiUpgrade;
    public bool manager;
    public bool subscriptionIsActive;
    public bool prestige_enabled;
    public bool prestige_limited_to_3;
    public bool colored_targets_for_prestige;

    void Awake()
    {
        _Instance = this;
    }
}
