/*
 * Drives the upgrade popup for one production line, in one of two layouts picked by
 * ABTest_Save.popUpAndMainScreen: an older panel filled by SetOld and a newer one filled by
 * SetNew. SetUpgradePanelTexts is the entry point, and on the new layout it goes through
 * SetByMulti, which highlights a multiplier choice and then rebuilds the texts for buying 1, 5, 10
 * or a "max" count of levels. SetNew caches the price and level count that UpgradePressed later
 * hands to the LineManager. It also moves the line's gun under gunHolder with raised sorting
 * orders and saves the gun's parent and position so that OnClose can put it back. Update re-checks
 * once a second whether the cached price is affordable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradePanel : MonoBehaviour
{
    public GameObject oldPanel;
    public GameObject newPanel;

    [Header("Upgrade Button")]
    public Button upgradeBtn;
    public Button resetBtn;
    public TextMeshProUGUI resetInfoTxt;
    public TextMeshProUGUI upgradeBtnTxt;
    public TextMeshProUGUI rateTxtNow;
    public TextMeshProUGUI rateTxtNext;
    public TextMeshProUGUI priceTxtNow;
    public TextMeshProUGUI priceTxtNext;
    public TextMeshProUGUI nameAndLevel;

    public GameObject prestigeHolder;
    public TextMeshProUGUI prestigeNumber;
    [Header("New Upgrade Button")]
    public Button upgradeBtnNew;
    public Button resetBtnNew;
    public Button closeBtnNew;
    public Button xBtnNew;
    public TextMeshProUGUI nextLevelTxtNew;
    public TextMeshProUGUI upgradeBtnTxtNew;
    public TextMeshProUGUI rateTxtNowNew;
    public TextMeshProUGUI rateTxtNextNew;
    public TextMeshProUGUI priceTxtNowNew;
    public TextMeshProUGUI priceTxtNextNew;
    public TextMeshProUGUI nameAndLevelNew;
    public TextMeshProUGUI levelNew;

    public GameObject prestigeHolderNew;
    public TextMeshProUGUI prestigeNumberNew;

    /// <summary>
    /// SetNew reads indexes 0 to 2 of offPrestiges and onPrestiges, so each array needs at least
    /// three entries, and entries with the same index are shown as alternatives.
    /// </summary>
    public GameObject[] offPrestiges;
    public GameObject[] onPrestiges;

    public Transform gunHolder;

    [Header("MultiModels")]
    public GameObject multiHolder;
    /// <summary>
    /// The position of each image in this list is the multiModel value it stands for, and
    /// SetByMulti colours the image at that position with onColor.
    /// </summary>
    public List<Image> buttons;
    public Color onColor;
    public Color offColor;
    /// <summary>
    /// A value of 0, 1, 2 or 3 selects 1, 5, 10 or the max count in GetMultiNumber, and any other
    /// value falls back to a count of 1.
    /// </summary>
    int multiModel = 0;
    /// <summary>
    /// Recolours the choice images and then calls SetNew on currentLM, so currentLM must already be
    /// set, which SetUpgradePanelTexts does. For example, _model 2 lights buttons[2], dims the rest
    /// and reprices for 10 levels.
    /// </summary>
    public void SetByMulti(int _model)
    {
        multiModel = _model;
        for(int i = 0; i < buttons.Count; i++)
        {
            if(i == multiModel)
            {
                buttons[i].color = onColor;
            }
            else
            {
                buttons[i].color = offColor;
            }
        }
        SetNew(currentLM);
    }
    /// <summary>
    /// Gives the number of levels one press buys. In case 3 the count comes from
    /// currentLM.GetMultiRatePriceMax, and a result of 0 becomes 1 so a zero-level purchase is
    /// never priced.
    /// </summary>
    private int GetMultiNumber()
    {
        switch (multiModel)
        {
            case 0:
                return 1;
            case 1:
                return 5;
            case 2:
                return 10;
            case 3:
                int i = currentLM.GetMultiRatePriceMax();
                return i != 0 ? i : 1;
            default:
                break;
        }
        return 1;
    }

    /// <summary>
    /// True while the gun sits in its own line and false while the panel holds it. This guards the
    /// one-time capture of the gun's parent and position and the sorting shift.
    /// </summary>
    bool sendBackGun = true;
    private void Update()
    {
        if (!ABTest_Save._Instance.popUpAndMainScreen) return;
        if (GameMaster.levelsInfo[currentLM.lineNumber].rateLevel >= 100) return;
        // The leftover time is dropped when the timer resets, so the button's state can lag a
        // change in money by a little over a second.
        tmpTimer += Time.deltaTime;
        if (tmpTimer > 1)
        {
            tmpTimer = 0;
            // Compares against upgradeMoney, the price cached by the last SetNew for the chosen
            // count, not against the single-level price.
            if (upgradeMoney > GameController._Instance.money)
            {
                upgradeBtnNew.interactable = false;
            }
            else
            {
                upgradeBtnNew.interactable = true;
            }
        }
    }
    private float tmpTimer = 0;

    public LineManager currentLM;

    /// <summary>
    /// Hides both panels first, so only the layout chosen below ends up visible.
    /// </summary>
    public void SetUpgradePanelTexts(LineManager _clm)
    {
        currentLM = _clm;
        oldPanel.SetActive(false);
        newPanel.SetActive(false);
        if (ABTest_Save._Instance.popUpAndMainScreen)
        {
            // multiModel returns to 1x only when the gun has been sent back, that is after
            // OnClose. Reopening without closing keeps the previous multiplier choice.
            if (sendBackGun)
            {
                multiModel = 0;
            }
            SetByMulti(multiModel);
            return;
        }
        SetOld(_clm);
    }

    public void UpgradePressed()
    {
        // upgradeMoney and upgradeCount were computed by the last SetNew, so the charged amount and
        // the levels bought match the price and level shown, even if money changed since.
        currentLM.UpgradeButton(upgradeMoney, upgradeCount);
        // After a max purchase the choice falls back to 1x, and SetByMulti refreshes the texts.
        // For the other choices, this method itself leaves the texts as they are.
        if(multiModel == 3)
        {
            SetByMulti(0);
        }
        // Reaching level 100 closes the panel through WindowManager instead of showing the maxed
        // state.
        if (GameMaster.levelsInfo[currentLM.lineNumber].rateLevel >= 100)
        {
            WindowManager._Instance.CloseUpgradePanel();
        }
    }

    /// <summary>
    /// Holds the price of the chosen upgrade count. SetNew sets it only in the affordable and
    /// unaffordable branches, so at level 100 it keeps its last value.
    /// </summary>
    BigInteger upgradeMoney = new BigInteger("0",10);
    int upgradeCount = 1;
    /// <summary>
    /// Rates are shown per minute as 60 divided by RateTimeValueForPanel. For example, a value of
    /// 2.5 displays "24.0/min", and the next-level text uses the level plus one.
    /// </summary>
    public void SetOld(LineManager _clm)
    {
        oldPanel.SetActive(true);

        float value = 0f;

        value = 60 / _clm.RateTimeValueForPanel(GameMaster.levelsInfo[_clm.lineNumber].rateLevel);
        rateTxtNow.text = value.ToString("0.0") + "<size=50%>/min";

        value = 60 / _clm.RateTimeValueForPanel(GameMaster.levelsInfo[_clm.lineNumber].rateLevel + 1);
        rateTxtNext.text = value.ToString("0.0") + "<size=50%>/min";

        priceTxtNow.text = GameController._Instance.GetNumber(_clm.GetPerShotEarningValueForPanel(GameMaster.levelsInfo[_clm.lineNumber].earningLevel).ToString());
        priceTxtNext.text = GameController._Instance.GetNumber(_clm.GetPerShotEarningValueForPanel(GameMaster.levelsInfo[_clm.lineNumber].earningLevel + 1).ToString());

        nameAndLevel.text = _clm.lineControll.transform.Find("GunName").GetComponent<TextMeshPro>().text;
        nameAndLevel.text += "\n<size=150%>Level " + GameMaster.levelsInfo[_clm.lineNumber].rateLevel;

        upgradeBtn.gameObject.SetActive(false);
        resetBtn.gameObject.SetActive(false);
        resetInfoTxt.gameObject.SetActive(false);

        // The button state depends on money and level in three ways. If the player can afford one
        // level below 100, the button is enabled and shows the price. At level 100 the panel shows
        // MAX or the reset offer. Otherwise the price is shown on a disabled button.
        if (GameController._Instance.money >= _clm.ratePrice && GameMaster.levelsInfo[_clm.lineNumber].rateLevel < 100)
        {
            upgradeBtn.gameObject.SetActive(true);
            upgradeBtnTxt.text = GameController._Instance.GetNumber(_clm.ratePrice.ToString());
            upgradeBtn.interactable = true;
        }
        else if (GameMaster.levelsInfo[_clm.lineNumber].rateLevel >= 100)
        {
            rateTxtNext.text = "MAX";
            priceTxtNext.text = "MAX";
            if (_clm.IsPrestigeComplete())
            {
                upgradeBtn.gameObject.SetActive(true);
                upgradeBtnTxt.text = "MAX";
                upgradeBtn.interactable = false;

            }
            else
            {
                // For VIP members the grandchild at index 0,0 of the reset button is hidden;
                // otherwise it is shown.
                if (PurchaseHandler._Instance.IsVIPMember())
                {
                    resetBtn.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    resetBtn.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                }
                    resetBtn.gameObject.SetActive(true);
                resetInfoTxt.gameObject.SetActive(true);
                // The promised multiplier is the current prestige level plus one, so prestige
                // level 2 reads "x3".
                resetInfoTxt.text = "You will earn x" + (GameMaster.prestigeLevel[_clm.lineNumber] + 1) + " more money per shoot";
            }
        }
        else
        {
            upgradeBtn.gameObject.SetActive(true);
            upgradeBtnTxt.text = GameController._Instance.GetNumber(_clm.ratePrice.ToString());
            upgradeBtn.interactable = false;
        }
        if (ABTest_Save._Instance.prestige_enabled)
        {
            prestigeHolder.SetActive(true);
            // This panel shows the prestige level minus one, while SetNew shows it unchanged.
            // Prestige level 3 appears as x2 here and as x3 in the new panel.
            prestigeNumber.text = "x" + (GameMaster.prestigeLevel[_clm.lineNumber] - 1).ToString();
        }
        else
        {
            prestigeHolder.SetActive(false);
        }
    }
    public void SetNew(LineManager _clm)
    {
        // The multiplier row appears only when both multiUpgrade and popUpAndMainScreen are set,
        // and the upgrade button moves to one of two fixed anchored positions to match.
        if (ABTest_Save._Instance.multiUpgrade && ABTest_Save._Instance.popUpAndMainScreen)
        {
            multiHolder.SetActive(true);
            upgradeBtnNew.GetComponent<RectTransform>().anchoredPosition = new Vector2(250.3f, -70.2f);
        }
        else
        {
            multiHolder.SetActive(false);
            upgradeBtnNew.GetComponent<RectTransform>().anchoredPosition = new Vector2(277.38f, -55.45f);
        }
        newPanel.SetActive(true);
        // upgradeCount is stored here for UpgradePressed, so the purchase uses the count chosen
        // when the texts were built.
        upgradeCount = GetMultiNumber();

        float value = 0f;

        value = 60 / _clm.RateTimeValueForPanel(GameMaster.levelsInfo[_clm.lineNumber].rateLevel);
        rateTxtNowNew.text = value.ToString("0.0") + "<size=50%>/min";
        // The preview level is not clamped. With rateLevel 97 and the 10x choice, the rate and
        // earning previews are computed for level 107, while the level text below is capped at
        // 100.
        value = 60 / _clm.RateTimeValueForPanel(GameMaster.levelsInfo[_clm.lineNumber].rateLevel + GetMultiNumber());
        rateTxtNextNew.text = value.ToString("0.0") + "<size=50%>/min";

        priceTxtNowNew.text = GameController._Instance.GetNumber(_clm.GetPerShotEarningValueForPanel(GameMaster.levelsInfo[_clm.lineNumber].earningLevel).ToString());
        priceTxtNextNew.text = GameController._Instance.GetNumber(_clm.GetPerShotEarningValueForPanel(GameMaster.levelsInfo[_clm.lineNumber].earningLevel + GetMultiNumber()).ToString());

        nameAndLevelNew.text = _clm.lineControll.transform.Find("GunName").GetComponent<TextMeshPro>().text;
        levelNew.text = "level. " + GameMaster.levelsInfo[_clm.lineNumber].rateLevel;
        nextLevelTxtNew.text = "level. " + (GameMaster.levelsInfo[_clm.lineNumber].rateLevel + GetMultiNumber() > 100 ? 100 : GameMaster.levelsInfo[_clm.lineNumber].rateLevel + GetMultiNumber());

        upgradeBtnNew.gameObject.SetActive(false);
        resetBtnNew.gameObject.SetActive(false);

        xBtnNew.gameObject.SetActive(false);
        closeBtnNew.gameObject.SetActive(false);

        // Entering this branch tests money against the single-level ratePrice, but whether the
        // button is interactable here is decided by upgradeMoney, the price for the chosen count.
        if (GameController._Instance.money >= _clm.ratePrice && GameMaster.levelsInfo[_clm.lineNumber].rateLevel < 100)
        {
            upgradeBtnNew.gameObject.SetActive(true);
            if (ABTest_Save._Instance.multiUpgrade && ABTest_Save._Instance.popUpAndMainScreen)
            {
                xBtnNew.gameObject.SetActive(true);
            }
            else
            {
                closeBtnNew.gameObject.SetActive(true);
            }

            // The multi-level price is used only when the multiplier row is visible; otherwise one
            // level at ratePrice is charged.
            if (ABTest_Save._Instance.multiUpgrade && ABTest_Save._Instance.popUpAndMainScreen)
            {
                upgradeMoney = _clm.GetMultiRatePrice(GetMultiNumber());
                upgradeBtnTxtNew.text = GameController._Instance.GetNumber(upgradeMoney.ToString());
            }
            else
            {
                upgradeMoney = _clm.ratePrice;
                upgradeBtnTxtNew.text = GameController._Instance.GetNumber(_clm.ratePrice.ToString());
            }
            if(upgradeMoney> GameController._Instance.money)
            {
                upgradeBtnNew.interactable = false;
            }
            else
            {
                upgradeBtnNew.interactable = true;
            }
        }
        else if (GameMaster.levelsInfo[_clm.lineNumber].rateLevel >= 100)
        {
            rateTxtNextNew.text = "MAX";
            priceTxtNextNew.text = "MAX";
            if (_clm.IsPrestigeComplete())
            {
                upgradeBtnNew.gameObject.SetActive(true);
                upgradeBtnTxtNew.text = "MAX";
                nextLevelTxtNew.text = "level. Complete";
                upgradeBtnNew.interactable = false;
                if (ABTest_Save._Instance.multiUpgrade && ABTest_Save._Instance.popUpAndMainScreen)
                {
                    xBtnNew.gameObject.SetActive(true);
                }
                else
                {
                    closeBtnNew.gameObject.SetActive(true);
                }
            }
            else
            {
                if (PurchaseHandler._Instance.IsVIPMember())
                {
                    resetBtnNew.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    resetBtnNew.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                }
                resetBtnNew.gameObject.SetActive(true);
                // In the reset state the multiplier row is hidden and only the x button is offered
                // for closing.
                multiHolder.SetActive(false);
                closeBtnNew.gameObject.SetActive(false);
                xBtnNew.gameObject.SetActive(true);
            }
        }
        else
        {
            // One level is unaffordable here, yet upgradeMoney is still computed below so Update
            // can enable the button once money reaches it.
            upgradeBtnNew.gameObject.SetActive(true);
            if (ABTest_Save._Instance.multiUpgrade && ABTest_Save._Instance.popUpAndMainScreen)
            {
                xBtnNew.gameObject.SetActive(true);
            }
            else
            {
                closeBtnNew.gameObject.SetActive(true);
            }

            upgradeBtnTxtNew.text = GameController._Instance.GetNumber(_clm.ratePrice.ToString());
            upgradeBtnNew.interactable = false;
            
            if(ABTest_Save._Instance.multiUpgrade && ABTest_Save._Instance.popUpAndMainScreen)
            {
                upgradeMoney = _clm.GetMultiRatePrice(GetMultiNumber());
                upgradeBtnTxtNew.text = GameController._Instance.GetNumber(upgradeMoney.ToString());
            }
            else
            {
                upgradeMoney = _clm.ratePrice;
                upgradeBtnTxtNew.text = GameController._Instance.GetNumber(_clm.ratePrice.ToString());
            }
        }
        if (ABTest_Save._Instance.prestige_enabled)
        {
            prestigeHolderNew.SetActive(true);
            prestigeNumberNew.text = "x" + (GameMaster.prestigeLevel[_clm.lineNumber]).ToString();

            // Prestige level p lights the first p minus one markers. For example, p equal to 3
            // lights indexes 0 and 1, and p equal to 1 lights none.
            for (int i = 0; i < 3; i++)
            {
                if (i < GameMaster.prestigeLevel[_clm.lineNumber] - 1)
                {
                    offPrestiges[i].SetActive(false);
                    onPrestiges[i].SetActive(true);
                }
                else
                {
                    offPrestiges[i].SetActive(true);
                    onPrestiges[i].SetActive(false);
                }
            }
        }
        else
        {
            prestigeHolderNew.SetActive(false);
        }

        // For double-gun lines the first entry of doubleGun is the one moved. OnClose uses the
        // same rule to find the gun it puts back.
        GameObject _gun;
        if (_clm.lineControll.isDoubleGun)
        {
            _gun = _clm.lineControll.doubleGun[0].gameObject;
        }
        else
        {
            _gun = _clm.lineControll.gun.gameObject;
        }
        // The sorting shift and the capture happen only on the first SetNew since the last
        // OnClose. Otherwise each multiplier change would add another 10 to the sorting orders and
        // save gunHolder as the gun's home.
        if (sendBackGun) SetAllSortings(_gun, "FrontCanvas", 10);
        if (sendBackGun)
        {
            gunPos = _gun.transform.localPosition;
            lineGunHolder = _gun.transform.parent;
            sendBackGun = false;
        }

        // Assigning transform.parent keeps the world position, so localPosition is set explicitly
        // afterwards.
        _gun.transform.parent = gunHolder;
        // Gun names are lowercased to choose a per-gun offset inside gunHolder, and names that
        // don't match use (-50, -20). Because a Vector2 is assigned, the local z becomes 0.
        if (_clm.lineControll.transform.Find("GunName").GetComponent<TextMeshPro>().text.ToLower() == "camera")
        {
            _gun.transform.localPosition = new Vector2(-50, 2);
            return;
        }
        if (_clm.lineControll.transform.Find("GunName").GetComponent<TextMeshPro>().text.ToLower() == "robot")
        {
            _gun.transform.localPosition = new Vector2(-50, 45);
            return;
        }
        if (_clm.lineControll.transform.Find("GunName").GetComponent<TextMeshPro>().text.ToLower() == "double action revolver")
        {
            _gun.transform.localPosition = new Vector2(-50, -10);
            return;
        }
        if (_clm.lineControll.transform.Find("GunName").GetComponent<TextMeshPro>().text.ToLower() == "antique gun")
        {
            _gun.transform.localPosition = new Vector2(-50, 0);
            return;
        }
        _gun.transform.localPosition = new Vector2(-50, -20);
    }

    Vector3 gunPos;
    Transform lineGunHolder;

    /// <summary>
    /// Changes every active sprite, particle and line renderer under the gun. The order is shifted
    /// relative to its current value, so +10 followed by -10 restores the order, while the layer
    /// name is replaced outright.
    /// </summary>
    private void SetAllSortings(GameObject _gun, string sortingName, int frontCount)
    {
        var spriteRenderers = _gun.GetComponentsInChildren<SpriteRenderer>();
        foreach (var item in spriteRenderers)
        {
            item.sortingLayerName = sortingName;
            item.sortingOrder = item.sortingOrder + frontCount;
        }
        var particleRenderers = _gun.GetComponentsInChildren<ParticleSystemRenderer>();
        foreach (var item in particleRenderers)
        {
            item.sortingLayerName = sortingName;
            item.sortingOrder = item.sortingOrder + frontCount;
        }

        var lineRenderers = _gun.GetComponentsInChildren<LineRenderer>();
        foreach (var item in lineRenderers)
        {
            item.sortingLayerName = sortingName;
            item.sortingOrder = item.sortingOrder + frontCount;
        }
    }

    /// <summary>
    /// On the new layout this returns currentLM's gun to the saved parent and local position and
    /// undoes the +10 sorting shift. Setting sendBackGun makes the next open capture the position
    /// again and reset the multiplier.
    /// </summary>
    public void OnClose()
    {
        if (ABTest_Save._Instance.popUpAndMainScreen)
        {
            GameObject _gun;
            if (currentLM.lineControll.isDoubleGun)
            {
                _gun = currentLM.lineControll.doubleGun[0].gameObject;
            }
            else
            {
                _gun = currentLM.lineControll.gun.gameObject;
            }

            _gun.transform.parent = lineGunHolder;
            _gun.transform.localPosition = gunPos;

            SetAllSortings(_gun, "Main", -10);
            sendBackGun = true;
        }
    }
}
