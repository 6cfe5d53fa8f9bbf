using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Opens and closes the game's windows: upgrade, offline time, manager, level-up, bonus offers,
/// gift, RV bonus, daily Fire Frenzy, rating and loading.
/// </summary>
public class WindowManager : MonoBehaviour
{
    public static WindowManager _Instance;

    public UpgradePanel upgradePanelNew;
    public GameObject timePanel;
    public GameObject timePanelNew;
    public TextMeshProUGUI timeNewEarningTxt;
    public TextMeshProUGUI timeNewRewardTxt;
    public GameObject managerPanel;
    public GameObject managerBtn;
    public GameObject levelUpPanel;
    public LevelUpScript levelUpScript;
    public GameObject furryPanel;
    public GameObject noReloadPanel;
    public GameObject allShotPanel;
    public GameObject nuclearPanel;
    public GameObject giftPanel;
    public GameObject rvBonusPanel;
    public TextMeshProUGUI rvBonusAmountTxt;
    public TextMeshProUGUI rvBonusTitleTxt;
    public GameObject dailyFFPanel;
    public GameObject ratingPanel;
    public GameObject loadingPanel;
    public Transform windowBottom;

    LineManager upgradeLine;

    /// <summary>True while any window is open.</summary>
    public bool windowIsOpen
    {
        get
        {
            return new[] { upgradePanelNew.gameObject, timePanel, timePanelNew, managerPanel, levelUpPanel, furryPanel, noReloadPanel, allShotPanel,
                nuclearPanel, giftPanel, rvBonusPanel, dailyFFPanel, ratingPanel, loadingPanel }.Any(w => w.activeInHierarchy);
        }
    }

    void Awake()
    {
        _Instance = this;
    }

    public void ShowUpgradePanel(LineManager lm)
    {
        upgradeLine = lm;
        upgradePanelNew.gameObject.SetActive(true);
    }

    public void CloseUpgradePanel()
    {
        upgradePanelNew.OnClose();
        upgradeLine.upgradePanelOpen = false;
        upgradePanelNew.gameObject.SetActive(false);
    }

    /// <summary>
    /// The offline amount is credited once here; GetTimeMoney then adds twice as much for the
    /// rewarded choice, which makes the three times the panel shows.
    /// </summary>
    public void ShowTimePanel(BigInteger amount)
    {
        GameController._Instance.AddMoney(amount, true);
        timePanel.SetActive(true);
    }

    public void ShowTimePanelNew()
    {
        PowerUpsHandler handler = PowerUpsHandler._Instance;
        GameController._Instance.AddMoney(handler.moneyToGet, true);
        timeNewEarningTxt.text = GameController._Instance.GetNumber(handler.moneyToGet.ToString());
        timeNewRewardTxt.text = GameController._Instance.GetNumber((handler.moneyToGet * 3).ToString());
        CheckManagerBtn();
        timePanelNew.SetActive(true);
    }

    public void CloseTimePanel()
    {
        timePanel.SetActive(false);
        timePanelNew.SetActive(false);
    }

    public void ShowManagerPanel() { managerPanel.SetActive(true); }
    public void CloseManagerPanel() { managerPanel.SetActive(false); }

    /// <summary>The manager offer is shown until the manager is bought.</summary>
    public void CheckManagerBtn()
    {
        managerBtn.SetActive(!GameMaster.manager);
    }

    public void ShowLevelUpPanel()
    {
        levelUpPanel.SetActive(true);
        levelUpScript.SetLevelUpPanel(GameController._Instance.LevelUp(false, 1));
    }

    public void CloseLevelUpPanel() { levelUpPanel.SetActive(false); }
    public void CloseFurryPanel() { furryPanel.SetActive(false); }
    public void CloseNoReloadPanel() { noReloadPanel.SetActive(false); }
    public void CloseAllShotPanel() { allShotPanel.SetActive(false); }
    public void CloseNuclearPanel() { nuclearPanel.SetActive(false); }
    public void CloseGiftPanel() { giftPanel.SetActive(false); }

    public void ShowRVBonus(string amountText, string title)
    {
        rvBonusAmountTxt.text = amountText;
        rvBonusTitleTxt.text = title;
        rvBonusPanel.SetActive(true);
    }

    public void CloseRVBonus() { rvBonusPanel.SetActive(false); }
    public void ShowDailyFF() { dailyFFPanel.SetActive(true); }
    public void CloseDailyFF() { dailyFFPanel.SetActive(false); }
    public void ShowRating() { ratingPanel.SetActive(true); }
    public void CloseRating() { ratingPanel.SetActive(false); }
}
