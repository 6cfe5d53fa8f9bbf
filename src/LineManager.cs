using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using Facebook.Unity;

public class LineManager : MonoBehaviour
{
    #region Variables

    //Variables
    [Header("Variables")]
    public int lineNumber = 1;
    public int levelToOpen = 1;

    public BigInteger unlockPrice = new BigInteger(), ratePrice , reloadPrice, earningPrice, earningPerSec = new BigInteger();
    private BigInteger perSecBase = new BigInteger("5", 10), rateBase = new BigInteger("5", 10), reloadBase = new BigInteger("25", 10), priceBase = new BigInteger("250",10);
    public bool isInView = true, upgradePanelOpen;

    float rateMax = 1.3f, rateMin = 0.15f, reloadMax = 0.6f, reloadMin = 0.15f;

    //Game Object

    [Header("Game Objects")]
    public LineClass line;
    public LineController lineControll;
    public GameObject lockHolder, unLockHolder;

    //Buttons
    [Header("Buttons")]
    public GameObject upgradeBtnHolder;
    public Button upgradeBtn;
    public GameObject threeButtonsHolder;
    public Button rateBtn, reloadBtn, priceBtn, lockBtn,
    multiRateBtn, multiReloadBtn, multiPriceBtn;

    //Texts
    [Header("Texts")]
    public TMPro.TextMeshProUGUI rateTxt;
    public TMPro.TextMeshProUGUI reloadTxt, priceTxt;
    public TMPro.TextMeshPro lockText;
    private int customMulti;
    public TMPro.TextMeshProUGUI multiRateTxt, multiReloadTxt, multiPriceTxt;
    public TMPro.TextMeshProUGUI earningButtonLevelTxt,
    reloadingButtonLevelTxt,
    ratingButtonLevelTxt;

    public Renderer checker;
    bool positionComplete;
    GameObject linePrestige;
    #endregion

    void OnEnable()
    {
        GameController.moneyChecker += CheckButtons;
    }

    void OnDisable()
    {
        GameController.moneyChecker -= CheckButtons;
    }

    void CheckPositionABTest()
    {
        if (ABTest_Save._Instance.popUpAndMainScreen && !positionComplete)
        {
            positionComplete = true;
            float moveValue = -60;
            upgradeBtn.transform.parent.localPosition = new Vector3(upgradeBtn.transform.parent.localPosition.x, 93f, 0);
            lineControll.target.transform.localPosition = new Vector3(lineControll.target.transform.localPosition.x, lineControll.target.transform.localPosition.y + moveValue, 0);
            if (lineControll.isDoubleGun)
            {

                if (gameObject.name == "Line_Robot")
                {                    
                    moveValue = -38;
                }
                for (int i = 0; i < lineControll.doubleGun.Count; i++)
                {                    
                    lineControll.doubleGun[i].transform.localPosition = new Vector3(lineControll.doubleGun[i].transform.localPosition.x, lineControll.doubleGun[i].transform.localPosition.y + moveValue, 0);
                }
            }
            else
            {
                lineControll.gun.transform.localPosition = new Vector3(lineControll.gun.transform.localPosition.x, lineControll.gun.transform.localPosition.y + moveValue, 0);
            }
            lineControll.GetComponent<BoxCollider2D>().offset = new Vector2(-140, -14.7f);
            lineControll.GetComponent<BoxCollider2D>().size = new Vector2(287, 221);
        }
    }

    void Start()
    {
        if (ABTest_Save._Instance.OneUpgradeButton)
        {
            threeButtonsHolder.SetActive(false);
            upgradeBtnHolder.SetActive(true);

        }
        else if (ABTest_Save._Instance.NoReloadButton)
        {
            threeButtonsHolder.SetActive(true);
            upgradeBtnHolder.SetActive(false);

            reloadBtn.gameObject.SetActive(false);
            priceBtn.transform.position = reloadBtn.transform.position;
        }
        else
        {
            threeButtonsHolder.SetActive(true);
            upgradeBtnHolder.SetActive(false);
        }

        ColorBlock cb = lockBtn.colors;
        cb.highlightedColor = new Color(0.2870239f, 0.8113208f, 0.6656731f);
        lockBtn.colors = cb;

        CheckForLinePrestige();
    }    

    private void Update()
    {
        isInView = checker.isVisible;
    }

    public void CheckForLinePrestige()
    {
        if (ABTest_Save._Instance.popUpAndMainScreen && GameMaster.prestigeLevel.ContainsKey(lineNumber))
        {
            if (GameMaster.prestigeLevel[lineNumber] > 1 && linePrestige == null)
            {
                linePrestige = Instantiate(GameController._Instance.linePrestiges, lineControll.transform);
                linePrestige.transform.localPosition = Vector2.zero;
            }

            if (GameMaster.prestigeLevel[lineNumber] > 1)
            {
                for (int i = 0; i < 3; i++)
                {
                    if( GameMaster.prestigeLevel[lineNumber] - 1 > i)
                    {
                        linePrestige.transform.GetChild(i).gameObject.SetActive(true);
                    }
                    else
                    {
                        linePrestige.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void CheckButtons()
    {
        if(unLockHolder.activeInHierarchy)
        {
            if (GameController._Instance.money >= ratePrice && GameMaster.levelsInfo[lineNumber].rateLevel < 100)
            {
                rateBtn.interactable = true;
                upgradeBtn.transform.GetChild(0).gameObject.SetActive(false);                
                upgradeBtn.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "UPGRADE";                
                UpgradeButtonHeartBeat(false);
                if (ABTest_Save._Instance.popUpAndMainScreen)
                {
                    upgradeBtn.transform.GetChild(2).gameObject.SetActive(true);
                }

                if(upgradePanelOpen)
                {
                    WindowManager._Instance.upgradePanelNew.upgradeBtn.interactable = true;                    
                }
            }
            else
            {
                rateBtn.interactable = false;
                if (IsPrestigeComplete())
                {
                    upgradeBtn.transform.GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    upgradeBtn.transform.GetChild(0).gameObject.SetActive(false);
                }
                
                if (upgradePanelOpen)
                {
                    WindowManager._Instance.upgradePanelNew.upgradeBtn.interactable = false;
                }

                if(ABTest_Save._Instance.popUpAndMainScreen)
                {
                    upgradeBtn.transform.GetChild(2).gameObject.SetActive(false);
                }
            }

            if (GameController._Instance.money >= reloadPrice && GameMaster.levelsInfo[lineNumber].reloadLevel < 100)
                reloadBtn.interactable = true;
            else
                reloadBtn.interactable = false;

            if (GameController._Instance.money >= earningPrice && GameMaster.levelsInfo[lineNumber].earningLevel < 100)
                priceBtn.interactable = true;
            else
                priceBtn.interactable = false;
        }

        if(lockBtn.gameObject.activeInHierarchy)
        {
            if (GameController._Instance.money >= unlockPrice)
            {
                lockBtn.interactable = true;
            }
            else
                lockBtn.interactable = false;
        }
    }

    //this command will start whole process, need to call it at start
    public void StartChecking()
    {
        switch (lineNumber)
        {
            case 1:
                customMulti = 3;
                break;      
            default:
                customMulti = 1;
                break;
        }

        if (GameMaster.levelsInfo.ContainsKey(lineNumber))
        {            
            lockHolder.SetActive(false);
            unLockHolder.SetActive(true);
            CheckPositionABTest();

            CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
            CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
            CheckForReloadPrice(GameMaster.levelsInfo[lineNumber].reloadLevel);
            GetEarningPerSec();
        }
        else
        {
            lockHolder.SetActive(true);
            SetUnlockPrice();
            unLockHolder.SetActive(false);            

            if(levelToOpen <= GameMaster.level)
            {
                lockBtn.gameObject.SetActive(true);
                lockText.text = GameController._Instance.GetNumber(unlockPrice.ToString());            
            }
            else
            {
                lockBtn.gameObject.SetActive(false);
                lockText.text = "Level " + levelToOpen.ToString();
            }
        }
    }

  
    void SetUnlockPrice()
    {
        switch(lineNumber)
        {
            case 1:
                unlockPrice = new BigInteger(200);
                break;
            case 2:
                unlockPrice = new BigInteger(45000);
                break;
            case 3:
                unlockPrice = new BigInteger(800000);
                break;
            default:
                unlockPrice = new BigInteger(10325000) * Pow(10, lineNumber - 4);
                break;
        }
    }

    //call this function when line is unlocked
    public void BuyLine()
    {
        if (GameController._Instance.money >= unlockPrice)
        {
            if (!GameMaster.prestigeLevel.ContainsKey(lineNumber))
            {
                GameMaster.prestigeLevel.Add(lineNumber, 1);
            }

            GameController._Instance.AmplitudeLogEvent("shelf_bought", new Dictionary<string, object>()
                {
                    {"number", lineNumber }
                });
            GameMaster.levelsInfo.Add(lineNumber, new LineClass());
            StartChecking();
            GameController._Instance.SpendMoney(unlockPrice);
            LinesCalculator._Instance.CheckEarningPerSec();

            

            if(GameMaster.tutLevel == 3)
            {
                Tutorial._Instance.CheckNextTutorial(1, true);
            }

            GameMaster._Instance.Save();

            if(PurchaseHandler._Instance.IsVIPMember())
            {                
                LinesCalculator._Instance.SetAllTargetsProcess();
            }

            CheckPositionABTest();            
        }
    }

    #region Set Earning
    public BigInteger GetEarningPerSec()
    {
        earningPerSec = (lineControll.bulletCount * lineControll.bulletShootAtSameTimeCount) * lineControll.earning / Mathf.CeilToInt(((lineControll.rateTime * lineControll.bulletCount) + lineControll.reloadTime));
        return earningPerSec;
    }

    public BigInteger CheckForRatePrice(int level, bool set = true)
    {
        BigInteger eachLevelIncrese = new BigInteger(17) * Pow(10, lineNumber);
        BigInteger eachLevelMultiStepIncrese = new BigInteger(25) * Pow(10, lineNumber);
        BigInteger eachLevelMultiLevelIncrese = new BigInteger(0);
        ratingButtonLevelTxt.text = "LVL <size=130%><b>" + GameMaster.levelsInfo[lineNumber].rateLevel;

        for (int i = 0; i < level; i++)
        {
            BigInteger level2 = new BigInteger(i + 1 - 2 <= 0?0:(i + 1 - 2));            
            
            if (i == 0)
            {
                BigInteger pow = Pow(10, lineNumber);
                eachLevelMultiLevelIncrese = rateBase *pow;                
            }
            else
            {                
                eachLevelMultiLevelIncrese = eachLevelMultiLevelIncrese + eachLevelIncrese + (eachLevelMultiStepIncrese * level2);                                
            }
        }

        if (set)
        {
            ratePrice = eachLevelMultiLevelIncrese * GameMaster.prestigeLevel[lineNumber];

            if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
            {
                rateTxt.text = "MAX";
                CheckForPrestige();
            }
            else
            {
                rateTxt.text = GameController._Instance.GetNumber(ratePrice.ToString());
            }
            RateTimeValue();
        }

        eachLevelMultiLevelIncrese = eachLevelMultiLevelIncrese * GameMaster.prestigeLevel[lineNumber];
        return eachLevelMultiLevelIncrese;
    }

    public BigInteger CheckForReloadPrice(int level, bool set = true)
    {
        BigInteger eachLevelIncrese = new BigInteger("50" , 10);
        BigInteger pow = Pow(10, lineNumber);
        eachLevelIncrese = eachLevelIncrese * pow;

        BigInteger eachLevelMultiLevelIncrese = reloadBase *pow;
        BigInteger price = new BigInteger(0);
        reloadingButtonLevelTxt.text = "LVL <size=130%><b>" + GameMaster.levelsInfo[lineNumber].reloadLevel;
        for (int i = 0; i < level; i++)
        {
            if (i == 0)
            {
                price = eachLevelMultiLevelIncrese;
            }
            else
            {
                price = price + (eachLevelIncrese * i);
            }
        }

        if (set)
        {
            reloadPrice = price;
            if (GameMaster.levelsInfo[lineNumber].reloadLevel >= 100)
                reloadTxt.text = "MAX";
            else
                reloadTxt.text = GameController._Instance.GetNumber(reloadPrice.ToString());
            ReloadTimeValue();
        }

        return price;
    }

    public BigInteger CheckForEarningPrice(int level, bool set = true)
    {
        BigInteger eachLevelIncrese = new BigInteger("100", 10);
        BigInteger pow = Pow(10, lineNumber);
        eachLevelIncrese = eachLevelIncrese * pow;

        BigInteger eachLevelMultiLevelIncrese = priceBase *pow;
        BigInteger price = new BigInteger(0);
        earningButtonLevelTxt.text = "LVL <size=130%><b>" + GameMaster.levelsInfo[lineNumber].earningLevel;
        for (int i = 0; i < level; i++)
        {
            if (i == 0)
            {
                price = eachLevelMultiLevelIncrese;
            }
            else
            {
                price = price + (eachLevelIncrese * i);
            }
        }

        if (set)
        {
            earningPrice = price;
            if (GameMaster.levelsInfo[lineNumber].earningLevel >= 100)
                priceTxt.text = "MAX";
            else
                priceTxt.text = GameController._Instance.GetNumber(earningPrice.ToString());
            GetPerShotEarningValue(GameMaster.levelsInfo[lineNumber].earningLevel);
        }

        return price;
    }

    public BigInteger GetMultiRatePrice(int _count = 1)
    {
        int i = 0;
        BigInteger tmpPrice = new BigInteger();
        BigInteger rtnPrice = new BigInteger();
        for (i = 0; i < _count; i++)
        {
            if (GameMaster.levelsInfo[lineNumber].rateLevel + i >= 100)
            {
                break;
            }
            else
            {
                tmpPrice = tmpPrice + CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel + i, false);
                rtnPrice = tmpPrice;
            }
                
        }
        
        return rtnPrice;
    }

    public int GetMultiRatePriceMax()
    {
        int cnt = 0;
        BigInteger tmpPrice = new BigInteger();
        for (int i = 0; i < 100; i++)
        {
            if (GameMaster.levelsInfo[lineNumber].rateLevel + i >= 100)
            {
                break;
            }

            tmpPrice = tmpPrice + CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel + i, false);

            if (tmpPrice > GameController._Instance.money)
                break;
            else
                cnt++;
        }

        return cnt;
    }

    void CheckForMultiRatePrice()
    {        
        int cnt = 0;
        BigInteger tmpPrice = new BigInteger();
        LinesCalculator._Instance.multiUpgradePrice = 0;
        if (LinesCalculator._Instance.multiUpgradeBtn != null)
        {
            LinesCalculator._Instance.multiUpgradeBtn.SetActive(false);
        }

        for (int i = 0; i < 10; i++)
        {
            if (GameMaster.levelsInfo[lineNumber].rateLevel + i >= 98)
            {                
                break;
            }

            tmpPrice = tmpPrice + CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel + i, false);

            if (tmpPrice <= GameController._Instance.money) {

                LinesCalculator._Instance.multiUpgradePrice = tmpPrice;
                cnt++;
            }
            else
            {                
                break;
            }
        }

        if (cnt == 10)
        {
            LinesCalculator._Instance.multiCount = cnt;
            LinesCalculator._Instance.multiUpgradeBtn = multiRateBtn.gameObject;
            LinesCalculator._Instance.multiUpgradeBtn.SetActive(true);
            multiRateTxt.text = "x"+ cnt +"\n" + GameController._Instance.GetNumber(LinesCalculator._Instance.multiUpgradePrice.ToString());
        }
    }

    void CheckForMultiReloadPrice()
    {
        int cnt = 0;
        BigInteger tmpPrice = new BigInteger();
        LinesCalculator._Instance.multiUpgradePrice = 0;
        if (LinesCalculator._Instance.multiUpgradeBtn != null)
        {
            LinesCalculator._Instance.multiUpgradeBtn.SetActive(false);
        }

        for (int i = 0; i < 10; i++)
        {
            if (GameMaster.levelsInfo[lineNumber].reloadLevel + i >= 99)
            {
                break;
            }
            
            tmpPrice = tmpPrice + CheckForReloadPrice(GameMaster.levelsInfo[lineNumber].reloadLevel + i, false);

            if (tmpPrice <= GameController._Instance.money)
            {

                LinesCalculator._Instance.multiUpgradePrice = tmpPrice;
                cnt++;

            }
            else
            {                
                break;
            }
        }

        if (cnt == 10)
        {
            LinesCalculator._Instance.multiCount = cnt;
            LinesCalculator._Instance.multiUpgradeBtn = multiReloadBtn.gameObject;
            LinesCalculator._Instance.multiUpgradeBtn.SetActive(true);
            multiReloadTxt.text = "x" + cnt + "\n" + GameController._Instance.GetNumber(LinesCalculator._Instance.multiUpgradePrice.ToString());
        }
    }

    void CheckForMultiEarningPrice()
    {
        int cnt = 0;
        BigInteger tmpPrice = new BigInteger();
        LinesCalculator._Instance.multiUpgradePrice = 0;
        if (LinesCalculator._Instance.multiUpgradeBtn != null)
        {
            LinesCalculator._Instance.multiUpgradeBtn.SetActive(false);
        }

        for (int i = 0; i < 10; i++)
        {
            if (GameMaster.levelsInfo[lineNumber].earningLevel + i >= 99) {                
                break;
            }

            tmpPrice = tmpPrice + CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel + i, false);

            if (tmpPrice <= GameController._Instance.money)
            {

                LinesCalculator._Instance.multiUpgradePrice = tmpPrice;
                cnt++;

            }
            else
            {                                
                break;
            }
        }

        if (cnt == 10)
        {
            LinesCalculator._Instance.multiCount = cnt;
            LinesCalculator._Instance.multiUpgradeBtn = multiPriceBtn.gameObject;
            LinesCalculator._Instance.multiUpgradeBtn.SetActive(true);
            multiPriceTxt.text = "x" + cnt + "\n" + GameController._Instance.GetNumber(LinesCalculator._Instance.multiUpgradePrice.ToString());
        }
    }

    public void RateTimeValue()
    {
        float tmpRateTimeSteps = (rateMax - rateMin) / 100;
        tmpRateTimeSteps = rateMax - (tmpRateTimeSteps * (GameMaster.levelsInfo[lineNumber].rateLevel - 1));
        lineControll.rateTime = tmpRateTimeSteps;

        if (GameMaster.levelsInfo[lineNumber].rateLevel == 1)
        {
            lineControll.allowToShoot = false;
        }
        else
        {
            lineControll.allowToShoot = true;
        }
    }

    public BigInteger GetPerShotEarningValue(int level)
    {
        BigInteger tmpEarningSteps = perSecBase * Pow(10, lineNumber);
        BigInteger tmpEarning = 0;
        if(lineNumber == 0)
        {
            tmpEarning = perSecBase + (level-1);
        }
        else
        {
            tmpEarning = tmpEarningSteps / 10;
            tmpEarning = tmpEarningSteps + (tmpEarning * (level - 1));
        }

        lineControll.earning = tmpEarning * customMulti ;
        lineControll.CheckEarningToShow();
        return tmpEarning * customMulti;
    }

    public void ReloadTimeValue()
    {
        float tmpReloadTimeSteps = (reloadMax - reloadMin) / 100;
        tmpReloadTimeSteps = reloadMax - (tmpReloadTimeSteps * (GameMaster.levelsInfo[lineNumber].reloadLevel - 1));
        lineControll.reloadTime = tmpReloadTimeSteps;
    }
    BigInteger Pow(BigInteger big, int pow)
    {
        BigInteger result = 1;

        if (pow == 0)
            return 1;

        for (int i = 0; i < pow; i++)
        {
            result = result * big;
        }

        return result;
    }

    public void EarningButton(int count = 1)
    {
        if (GameMaster.levelsInfo[lineNumber].earningLevel >= 100)
        {
            priceBtn.interactable = false;
            priceTxt.text = "MAX";
            CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
            GetEarningPerSec();

            if (GameMaster.levelsInfo[lineNumber].earningLevel > 100)
            {
                GameMaster.levelsInfo[lineNumber].earningLevel = 100;
            }
            return;
        }

        if (GameController._Instance.money < earningPrice)
        return;
        #if UNITY_IOS || UNITY_ANDROID
        VibrationManager._instance.Vibrate(TapticModel.light);
        #endif
        Go.killAllTweensWithTarget(earningButtonLevelTxt.transform);
        earningButtonLevelTxt.transform.localScale = Vector3.one;
        Go.to(earningButtonLevelTxt.transform, 1f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.PunchIn));

        GameController._Instance.SpendMoney(earningPrice);
        GameMaster.levelsInfo[lineNumber].earningLevel += count;
        if (GameMaster.levelsInfo[lineNumber].earningLevel > 100)
        {
            GameMaster.levelsInfo[lineNumber].earningLevel = 100;
        }

        CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
        GetEarningPerSec();
        LinesCalculator._Instance.CheckEarningPerSec();

        if (GameMaster.levelsInfo[lineNumber].earningLevel >= 100)
        {
            priceBtn.interactable = false;
            priceTxt.text = "MAX";
        }
        else
        {
            CheckForMultiEarningPrice();
        }

        GameMaster._Instance.Save();
    }

    public void ReloadButton(int count = 1)
    {
        if (GameMaster.levelsInfo[lineNumber].reloadLevel >= 100)
        {
            reloadBtn.interactable = false;
            reloadTxt.text = "MAX";
            CheckForReloadPrice(GameMaster.levelsInfo[lineNumber].reloadLevel);
            GetEarningPerSec();

            if (GameMaster.levelsInfo[lineNumber].reloadLevel > 100)
            {
                GameMaster.levelsInfo[lineNumber].reloadLevel = 100;
            }
            return;
        }

        if (GameController._Instance.money < reloadPrice)
        return;
        #if UNITY_IOS || UNITY_ANDROID
        VibrationManager._instance.Vibrate(TapticModel.light);
        #endif
        Go.killAllTweensWithTarget(reloadingButtonLevelTxt.transform);
        reloadingButtonLevelTxt.transform.localScale = Vector3.one;
        Go.to(reloadingButtonLevelTxt.transform, 1f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.PunchIn));

        GameController._Instance.SpendMoney(reloadPrice);
        GameMaster.levelsInfo[lineNumber].reloadLevel+= count;
        if (GameMaster.levelsInfo[lineNumber].reloadLevel > 100)
        {
            GameMaster.levelsInfo[lineNumber].reloadLevel = 100;
        }
        CheckForReloadPrice(GameMaster.levelsInfo[lineNumber].reloadLevel);
        GetEarningPerSec();
        LinesCalculator._Instance.CheckEarningPerSec();

        if (GameMaster.levelsInfo[lineNumber].reloadLevel >= 100)
        {
            reloadBtn.interactable = false;
            reloadTxt.text = "MAX";
        }
        else
        {
            CheckForMultiReloadPrice();
        }

        GameMaster._Instance.Save();
    }

    public void RateButton(int count = 1)
    {
        if(GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
        {
            rateBtn.interactable = false;
            rateTxt.text = "MAX";
            CheckForPrestige();
            CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
            GetEarningPerSec();

            if (GameMaster.levelsInfo[lineNumber].rateLevel > 100)
            {
                GameMaster.levelsInfo[lineNumber].rateLevel = 100;
            }

            return;
        }

        if (GameController._Instance.money < ratePrice)
        return;
        #if UNITY_IOS || UNITY_ANDROID
        VibrationManager._instance.Vibrate(TapticModel.light);
        #endif
        if ( GameMaster.levelsInfo[lineNumber].rateLevel == 1 && lineNumber == 0 && GameMaster.tutLevel == 1)
        {
            Tutorial._Instance.CheckNextTutorial(1 , false);
        }

        Go.killAllTweensWithTarget(ratingButtonLevelTxt.transform);
        ratingButtonLevelTxt.transform.localScale = Vector3.one;
        Go.to(ratingButtonLevelTxt.transform, 1f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.PunchIn));

        CheckButtons();

        GameController._Instance.SpendMoney(ratePrice);
        GameMaster.levelsInfo[lineNumber].rateLevel += count;
        if (GameMaster.levelsInfo[lineNumber].rateLevel > 100)
        {
            GameMaster.levelsInfo[lineNumber].rateLevel = 100;
        }
        CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
        GetEarningPerSec();
        LinesCalculator._Instance.CheckEarningPerSec();
        
        if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
        {
            rateBtn.interactable = false;
            rateTxt.text = "MAX";
            CheckForPrestige();
        }
        else
        {
            CheckForMultiRatePrice();
        }

        GameMaster._Instance.Save();
    }

    public void MultiEarningButton()
    {
        #if UNITY_IOS || UNITY_ANDROID
        VibrationManager._instance.Vibrate(TapticModel.light);
        #endif
        GameController._Instance.SpendMoney(LinesCalculator._Instance.multiUpgradePrice);

        GameMaster.levelsInfo[lineNumber].earningLevel += LinesCalculator._Instance.multiCount;        
        CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
        GetEarningPerSec();
        LinesCalculator._Instance.CheckEarningPerSec();

        CheckForMultiEarningPrice();
    }

    public void MultiReloadButton()
    {
        #if UNITY_IOS || UNITY_ANDROID
        VibrationManager._instance.Vibrate(TapticModel.light);
        #endif
        GameController._Instance.SpendMoney(LinesCalculator._Instance.multiUpgradePrice);

        GameMaster.levelsInfo[lineNumber].reloadLevel += LinesCalculator._Instance.multiCount;
        CheckForReloadPrice(GameMaster.levelsInfo[lineNumber].reloadLevel);
        GetEarningPerSec();
        LinesCalculator._Instance.CheckEarningPerSec();

        CheckForMultiReloadPrice();
    }

    public void MultiRateButton()
    {
        #if UNITY_IOS || UNITY_ANDROID
        VibrationManager._instance.Vibrate(TapticModel.light);
        #endif
        GameController._Instance.SpendMoney(LinesCalculator._Instance.multiUpgradePrice);

        GameMaster.levelsInfo[lineNumber].rateLevel += LinesCalculator._Instance.multiCount;
        CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
        GetEarningPerSec();
        LinesCalculator._Instance.CheckEarningPerSec();

        CheckForMultiRatePrice();
    }
    #endregion

    #region Upgrade Button
    public void UpgradeButton()
    {        
        if(GameController._Instance.money >= ratePrice)
        {
            RateButtonUpgrade(ratePrice);
            EarningButtonUpgrade();
        }

        WindowManager._Instance.upgradePanelNew.SetUpgradePanelTexts(this);
    }

    public void UpgradeButton(BigInteger _amount, int _cnt)
    {
        if (GameController._Instance.money >= _amount)
        {
            RateButtonUpgrade(_amount, _cnt);
            EarningButtonUpgrade(_cnt);
        }

        WindowManager._Instance.upgradePanelNew.SetUpgradePanelTexts(this);
    }

    public void EarningButtonUpgrade(int _cnt = 1)
    {
        if (GameMaster.levelsInfo[lineNumber].earningLevel >= 100)
        {
            priceBtn.interactable = false;
            priceTxt.text = "MAX";
            CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
            GetEarningPerSec();

            if (GameMaster.levelsInfo[lineNumber].earningLevel > 100)
            {
                GameMaster.levelsInfo[lineNumber].earningLevel = 100;
            }
            return;
        }

        #if UNITY_IOS || UNITY_ANDROID
        VibrationManager._instance.Vibrate(TapticModel.light);
        #endif
        Go.killAllTweensWithTarget(earningButtonLevelTxt.transform);
        earningButtonLevelTxt.transform.localScale = Vector3.one;
        Go.to(earningButtonLevelTxt.transform, 1f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.PunchIn));
        GameMaster.levelsInfo[lineNumber].earningLevel += _cnt;
        if (GameMaster.levelsInfo[lineNumber].earningLevel > 100)
        {
            GameMaster.levelsInfo[lineNumber].earningLevel = 100;
        }

        CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
        GetEarningPerSec();
        LinesCalculator._Instance.CheckEarningPerSec();

        if (GameMaster.levelsInfo[lineNumber].earningLevel >= 100)
        {
            priceBtn.interactable = false;
            priceTxt.text = "MAX";
        }
    }

    public void RateButtonUpgrade( BigInteger _amount , int _cnt = 1)
    {
        if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
        {
            rateBtn.interactable = false;
            rateTxt.text = "MAX";
            CheckForPrestige();
            CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
            GetEarningPerSec();
           

            if (GameMaster.levelsInfo[lineNumber].rateLevel > 100)
            {
                GameMaster.levelsInfo[lineNumber].rateLevel = 100;
            }
            return;
        }

        #if UNITY_IOS || UNITY_ANDROID
        VibrationManager._instance.Vibrate(TapticModel.light);
        #endif
        if (GameMaster.levelsInfo[lineNumber].rateLevel == 1 && lineNumber == 0 && GameMaster.tutLevel == 1)
        {
            Tutorial._Instance.CheckNextTutorial(1, false);
        }

        Go.killAllTweensWithTarget(ratingButtonLevelTxt.transform);
        ratingButtonLevelTxt.transform.localScale = Vector3.one;
        Go.to(ratingButtonLevelTxt.transform, 1f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.PunchIn));

        CheckButtons();
        GameController._Instance.SpendMoney(_amount);
        GameMaster.levelsInfo[lineNumber].rateLevel += _cnt;
        if (GameMaster.levelsInfo[lineNumber].rateLevel > 100)
        {
            GameMaster.levelsInfo[lineNumber].rateLevel = 100;
        }

        CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
        GetEarningPerSec();
        LinesCalculator._Instance.CheckEarningPerSec();
        
        if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
        {
            rateBtn.interactable = false;
            rateTxt.text = "MAX";
            CheckForPrestige();            
        }        

        GameMaster._Instance.Save();
    }

    #endregion

    #region World Upgrade Panel
    public void ShowUpgradePanel()
    {
        if (GameMaster.levelsInfo[lineNumber].rateLevel == 1 && lineNumber == 0 && GameMaster.tutLevel == 1)
        {
            Tutorial._Instance.CheckNextTutorial(1, false);
        }

        upgradePanelOpen = true;

        WindowManager._Instance.upgradePanelNew.SetUpgradePanelTexts(this);
        WindowManager._Instance.ShowUpgradePanel(this);

    }

    public float RateTimeValueForPanel(int level)
    {
        if ( level > 100)
        {
            level = 100;
        }

        float tmpRateTimeSteps = (rateMax - rateMin) / 100;
        tmpRateTimeSteps = rateMax - (tmpRateTimeSteps * (level - 1));
        return tmpRateTimeSteps;
    }

    public BigInteger GetPerShotEarningValueForPanel(int level)
    {
        if (level > 100)
        {
            level = 100;
        }

        BigInteger tmpEarningSteps = perSecBase * Pow(10, lineNumber);
        BigInteger tmpEarning = 0;
        if (lineNumber == 0)
        {
            tmpEarning = perSecBase + (level - 1);
        }
        else
        {            
            tmpEarning = tmpEarningSteps / 10;
            tmpEarning = tmpEarningSteps + (tmpEarning * (level - 1));
        }

        return tmpEarning * customMulti * GameMaster.prestigeLevel[lineNumber];

    }
    #endregion

    #region Prestige
    void CheckForPrestige()
    {
        upgradeBtn.transform.GetChild(2).gameObject.SetActive(false);
        if (GameMaster.prestigeLevel[lineNumber] >= GetMaxPrestige())
        {
            upgradeBtn.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "MAX";
            UpgradeButtonHeartBeat(false);
        }
        else
        {
            upgradeBtn.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "RESET";
            UpgradeButtonHeartBeat(true);
        }
    }

    void UpgradeButtonHeartBeat(bool heart)
    {
        Go.killAllTweensWithTarget(upgradeBtn.transform);
        upgradeBtn.transform.localScale = Vector3.one;

        if(heart)
            Go.to(upgradeBtn.transform, 0.2f, new GoTweenConfig().scale(1.1f).setIterations(-1, GoLoopType.Yoyo).setEaseType(GoEaseType.Linear));
    }

    public bool IsPrestigeComplete()
    {
        bool returnVal = false;
        if (GameMaster.prestigeLevel[lineNumber] >= GetMaxPrestige())
        {
            returnVal = true;            
        }

        return returnVal;
    }

    int GetMaxPrestige()
    {
        if(ABTest_Save._Instance.prestige_enabled)
        {
            if (ABTest_Save._Instance.prestige_limited_to_3)
            {
                return 4;
            }
            else
            {
                return 10000;
            }
        }
        else
        {
            return 1;
        }
    }

    public int GetMainSiblNumber()
    {
        int num = GameMaster.prestigeLevel[lineNumber] - 1;
        if(num >= 3)
        {
            num = 3;
        }

        if(!ABTest_Save._Instance.colored_targets_for_prestige)
        {
            num = 0;
        }
        return num;
        
    }
    #endregion
}
