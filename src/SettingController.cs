/*
 * Backs a settings screen. On enable it syncs the vibration icon, the subscription, restore and
 * cheat controls to flags from GameMaster and the AB test singletons, and writes the current
 * colours of the first two lines and the top bars into hex input fields. ChangeColor reads those
 * fields back and applies them. ToggleSetting flips and saves vibration. ChangeTopPanel swaps the
 * old and new top panels and rebinds GameController and LinesCalculator UI references, so their
 * updates land on the visible panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingController : MonoBehaviour
{
    public Sprite vibrateOn, vibrateOff;
    public Image sp;
    public Color onColor, offColor;
    public Image button;
    public InputField first, second, topBar, topBarMoney;
    public GameObject vipButton;
    public GameObject restoreButton;

    [Header("Top Panel Old")]
    public GameObject topPanelOld;
    public Image topBGOld, topBGMoneyOld;
    public TextMeshProUGUI mainTextOld, perSecTextOld, levelTextOld;
    public Button levelUpBtnOld;
    public Image levelBarOld;

    [Header("Top Panel New")]
    public GameObject topPanelNew;
    public Image topBGNew;
    public TextMeshProUGUI mainTextNew, perSecTextNew, levelTextNew;
    public Button levelUpBtnNew;
    public Image levelBarNew;

    [Header("Cheat Panel")]
    public GameObject cheats;
    /// <summary>
    /// These hold hex strings: OnEnable stores them without a leading '#', ChangeColor with one.
    /// </summary>
    private string firstColor = "FFFFFF";
    private string secondColor = "FFFFFF";
    private string topBarColor = "FFFFFF";
    private string topBarMoneyColor = "FFFFFF";

    void OnEnable()
    {
        if (GameMaster.vibration)
        {
            sp.sprite = vibrateOn;
            button.color = onColor;
        }
        else
        {
            sp.sprite = vibrateOff;
            button.color = offColor;
        }
        if(ABTest_Save._Instance.subscriptionIsActive)
        {
            vipButton.SetActive(true);
        }
        else
        {
            vipButton.SetActive(false);
        }

        if (ABTest_Save._Instance.manager)
            restoreButton.SetActive(true);
        else
            restoreButton.SetActive(false);

        // Indexes 0 and 1 are read unconditionally, so LinesCalculator must hold at least two
        // lines whenever this screen opens.
        firstColor = ColorUtility.ToHtmlStringRGB(LinesCalculator._Instance.lines[0].GetComponent<Image>().color);
        first.text = firstColor;

        secondColor = ColorUtility.ToHtmlStringRGB(LinesCalculator._Instance.lines[1].GetComponent<Image>().color);
        second.text = secondColor;
        // The top bar field reflects whichever panel is active.
        if(topPanelNew.activeInHierarchy)
        {
            topBarColor = ColorUtility.ToHtmlStringRGB(topBGNew.color);
            topBar.text = topBarColor;
        }
        else
        {
            topBarColor = ColorUtility.ToHtmlStringRGB(topBGOld.color);
            topBar.text = topBarColor;
        }

        // The money field always comes from the old panel's money background, even while the new
        // panel is shown.
        topBarMoneyColor = ColorUtility.ToHtmlStringRGB(topBGMoneyOld.color);
        topBarMoney.text = topBarMoneyColor;

        if (ABTest_3_Save._Instance.TEST_ON_OR_OFF)
        {
            cheats.SetActive(true);
        }
        else
        {
            cheats.SetActive(false);
        }
    }

    public void ToggleSetting()
    {
        if (GameMaster.vibration)
        {
            GameMaster.vibration = false;
            sp.sprite = vibrateOff;
            button.color = offColor;
        }
        else
        {
            GameMaster.vibration = true;
            sp.sprite = vibrateOn;
            button.color = onColor;
        }
        GameMaster._Instance.Save();
    }

    public void ChangeColor()
    {
        // Text that fails to parse leaves the colour as it was.
        Color c = new Color();
        // Fields are expected to hold hex without '#', as OnEnable writes them; for example
        // "FF0000" becomes "#FF0000".
        firstColor = "#" + first.text;
        secondColor = "#" + second.text;
        topBarColor = "#" + topBar.text;
        topBarMoneyColor = "#" + topBarMoney.text;

        // The new panel has a single background, so the money colour is applied only while the old
        // panel is active.
        if (topPanelNew.activeInHierarchy)
        {
            if (ColorUtility.TryParseHtmlString(topBarColor, out c))
                topBGNew.color = c;
        }
        else
        {
            if (ColorUtility.TryParseHtmlString(topBarColor, out c))
                topBGOld.color = c;
            if (ColorUtility.TryParseHtmlString(topBarMoneyColor, out c))
                topBGMoneyOld.color = c;
        }
        for (int i = 0; i < LinesCalculator._Instance.lines.Count; i++)
        {
            // Lines alternate colours. With 5 lines, indexes 0, 2 and 4 take the first colour and
            // 1 and 3 the second.
            if (i % 2 == 0)
            {
                if (ColorUtility.TryParseHtmlString(firstColor, out c))
                    LinesCalculator._Instance.lines[i].GetComponent<Image>().color = c;
            }
            else
            {
                if (ColorUtility.TryParseHtmlString(secondColor, out c))
                    LinesCalculator._Instance.lines[i].GetComponent<Image>().color = c;
            }
        }
    }

    public void BuySub()
    {
        Purchaser._Instance.BuySubscription();
    }

    /// <summary>
    /// Decided by activeInHierarchy, so if neither panel is active in the hierarchy (for example an
    /// inactive parent) this falls to the else branch and shows the old panel.
    /// </summary>
    public void ChangeTopPanel()
    {
        if(topPanelOld.activeInHierarchy)
        {
            topPanelOld.SetActive(false);
            topPanelNew.SetActive(true);
            GameController._Instance.mainMoneyTxt = mainTextNew;
            LinesCalculator._Instance.perSecTxt = perSecTextNew;
            GameController._Instance.levelTxt = levelTextNew;
            GameController._Instance.levelUpBtn = levelUpBtnNew;
            GameController._Instance.levelBar = levelBarNew;

        }
        else
        {
            topPanelOld.SetActive(true);
            topPanelNew.SetActive(false);
            GameController._Instance.mainMoneyTxt = mainTextOld;
            LinesCalculator._Instance.perSecTxt = perSecTextOld;
            GameController._Instance.levelTxt = levelTextOld;
            GameController._Instance.levelUpBtn = levelUpBtnOld;
            GameController._Instance.levelBar = levelBarOld;
        }
    }

    public void Restore()
    {
        Purchaser._Instance.RestorePurchases();
    }
}
