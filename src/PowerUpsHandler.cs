/*
 * Runs the game's timed boosts: the four timed power-up modes, the 5- and 15-minute double-coin
 * boost, offline earnings and a once-a-day panel for VIP members. Start resumes any double-coin
 * boost saved in GameMaster and clears the saved timed-mode flags. Each frame, Update measures
 * every active countdown against DateTime.Now, ends modes that have run out, and shakes the camera
 * during a nuclear mode. Once no mode is active, it waits out a cooldown and then rolls which
 * power-up to offer. CheckTargetSprite then takes that choice and ShowPowerUpButton reveals its
 * button. Active-mode flags are kept both here and in GameMaster's static fields, and each pair is
 * set and cleared together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.Purchasing;

public class PowerUpsHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so each new instance replaces the previous one.
    /// </summary>
    public static PowerUpsHandler _Instance;
    /// <summary>
    /// While true, the cooldown timer is held at 0 and no new power-up is rolled.
    /// </summary>
    public bool buttonShows;
    /// <summary>
    /// Start time that Update's double-coin countdown measures from; it can differ from
    /// GameMaster.doubleCoinTimer while a saved boost is being resumed.
    /// </summary>
    DateTime doubleCoin;
    bool isDouble;
    bool isDouble15min;

    public GameObject old5MinBtn;
    public GameObject new5MinBtn;
    public GameObject doubleBtn;
    public Sprite doubleBtnSprite;
    public Sprite doubleBtnNewSprite;
    public GameObject dollarSign;
    public GameObject newDoubleBtn;
    public GameObject doubleTimer;
    public TextMeshProUGUI doubleTimerTxt;
    public GameObject doubleHolder;
    public GameObject newDoubleTimer;
    public TextMeshProUGUI newDoubleTimerTxt;
    public GameObject newDoubleHolder;
    /// <summary>
    /// One start time shared by all four timed modes, so starting any mode also restarts the
    /// countdown of any mode still running.
    /// </summary>
    public DateTime powerUpsStartTime;

    //double powers
    bool isFurry;
    bool isDoubleFurry;
    bool isNoReload;
    bool isDoubleNoReload;
    bool isAllShot;
    bool isDoubleAllShot;
    bool isNucleared;
    bool isDoubleNucleared;
    /// <summary>
    /// The pre flags mark the rolled power-up waiting to be shown; CheckTargetSprite clears them
    /// one at a time.
    /// </summary>
    public bool preFurry;
    public bool preGifted;
    public bool preNoReload;
    public bool preAllShooting;
    public bool preNuclear;

    /// <summary>
    /// Time of the latest frame; Awake sets it so StartCheck has a value before the first Update.
    /// </summary>
    DateTime current;

    public Sprite allShotSprite;
    public Sprite nuclearSprite;
    public Sprite noReloadSprite;
    public Sprite dollarSprite;
    public Sprite furrySprite;
    public Sprite defaultSprite;

    public GameObject furryButton;
    public GameObject dollarButton;
    public GameObject noReloadButton;
    public GameObject allShotButton;
    public GameObject nuclearButton;

    public PowerUpTimers furryShowTime;
    public PowerUpTimers noReloadShowTime;
    public PowerUpTimers allShotShowTime;
    public PowerUpTimers nuclearShowTime;

    /// <summary>
    /// -1 until CheckTargetSprite picks a power-up; ShowPowerUpButton does nothing for values
    /// outside 0 to 4.
    /// </summary>
    int powerNumber = -1;

    /// <summary>
    /// Offline minutes shown in the new time panel, capped at 600 (10 hours).
    /// </summary>
    public float currentMinute;
    /// <summary>
    /// Raw offline earnings, computed in CheckTimeMoney.
    /// </summary>
    public BigInteger timeMoney = new BigInteger();
    /// <summary>
    /// Copy of timeMoney taken when a time panel is shown; GetTimeMoney pays from it.
    /// </summary>
    public BigInteger startTimeMoney = new BigInteger();
    /// <summary>
    /// Amount GetTimeMoneyNew pays from; without a manager it is capped at two hours of earnings.
    /// </summary>
    public BigInteger moneyToGet = new BigInteger();
    /// <summary>
    /// Two hours (7200 seconds) of current earnings.
    /// </summary>
    public BigInteger TwoHrsMoney = new BigInteger();

    /// <summary>
    /// Seconds of cooldown counted while no mode is active and no button shows.
    /// </summary>
    float timer;
    /// <summary>
    /// The first roll comes after 30 seconds; after each roll this is set to 40.
    /// </summary>
    public float timeToShowPowerUp = 30f;
    /// <summary>
    /// Cleared once a power-up is rolled, which stops further rolls until it is set true again.
    /// </summary>
    public bool allowToCount = true;

    /// <summary>
    /// When true, Update skips the camera, all countdowns and the cooldown, but the daily timer
    /// keeps running.
    /// </summary>
    public bool inInterstitial;
    int powerUpRandom;

    public ParticleSystem sparks;
    public GameObject redScreen;

    void Awake()
    {
        // In the editor, runInBackground set to false stops the game from running while it is
        // unfocused.
        _Instance = this;
        current = DateTime.Now;
        if(Application.isEditor)
            Application.runInBackground = false;
    }


    /// <summary>
    /// The boostPosition test decides which 5-minute button is visible. The popUpAndMainScreen test
    /// decides the look of the double button.
    /// </summary>
    void Start()
    {

        if(ABTest_Save._Instance.boostPosition) {
            old5MinBtn.SetActive(false);
            new5MinBtn.SetActive(true);
        } else {
            old5MinBtn.SetActive(true);
            new5MinBtn.SetActive(false);
        }



        StartCheck();

        ResetDailyTimer();

        if(ABTest_Save._Instance.popUpAndMainScreen) {
            doubleBtn.GetComponent<Image>().sprite = doubleBtnNewSprite;
            doubleBtn.GetComponent<Image>().color = Color.white;
            dollarSign.SetActive(true);
        } else {
             doubleBtn.GetComponent<Image>().sprite = doubleBtnSprite;
            ColorUtility.TryParseHtmlString("#FFE44E", out Color theColor);
            doubleBtn.GetComponent<Image>().color = theColor;
            dollarSign.SetActive(false);
        }
    }

    /// <summary>
    /// Arms the daily panel only for VIP members on their first session of a new calendar day;
    /// Update shows it after 60 seconds.
    /// </summary>
    public void ResetDailyTimer() {
        if(GameMaster.lastSessionDate.Date != DateTime.Now.Date && PurchaseHandler._Instance.IsVIPMember()) {
            showDaily = true;
            dailyTimer = 0;
        }
    }

    /// <summary>
    /// Runs the offline-earnings check, then clears every saved timed-mode flag, so timed modes do
    /// not carry over a restart. It then resumes a saved double-coin boost if time is left. VIP
    /// members get the boost UI hidden and its flags cleared.
    /// </summary>
    void StartCheck()
    {
        CheckTimeMoney();
        System.TimeSpan result = new System.TimeSpan(0,0,0);
        GameMaster.isFurry = false;
        GameMaster.isDoubleFurry = false;
        GameMaster.isNoReload = false;
        GameMaster.isDoubleNoReload = false;
        GameMaster.isAllShot = false;
        GameMaster.isDoubleAllShot = false;
        GameMaster.isNucleared = false;
        GameMaster.isDoubleNucleared = false;
        GameMaster.powerUpModeTimer = DateTime.Now;

        if(PurchaseHandler._Instance.IsVIPMember()) {
            doubleHolder.SetActive(false);
            newDoubleHolder.SetActive(false);
            GameMaster.isDoubleCoin = false;
            GameMaster.isDoubleCoin15min = false;
            return;
        }

        if (GameMaster.isDoubleCoin) {
            result = new System.TimeSpan(0,5,0);
        } else if (GameMaster.isDoubleCoin15min) {
            result = new System.TimeSpan(0,15,0);
        }
        
        // Time left is the duration minus the time since the saved start. A 5-minute boost started
        // 3 minutes ago leaves 2 minutes; one started 7 minutes ago gives -2 minutes and is ended
        // below.
        result -= current - GameMaster.doubleCoinTimer;

        if (result.TotalSeconds >= 0) 
        {
            if(GameMaster.isDoubleCoin) {
                StartDoubleCoin(false);
            } else if(GameMaster.isDoubleCoin15min) {
                StartDoubleCoin15min(false);
            } else {
                EndDoubleCoin();
            }
            
            // StartDoubleCoin(false) sets doubleCoin to now; putting it back to the saved start
            // makes Update count down only the time left, not a fresh full period.
            doubleCoin = GameMaster.doubleCoinTimer;
            
        } else
        {
            GameMaster.isDoubleCoin = false;
            GameMaster.isDoubleCoin15min = false;
            EndDoubleCoin();
        }
    }

    /// <summary>
    /// Offline earnings are the seconds since GameMaster.currentTime, which Update writes each
    /// frame, multiplied by the current earnings per second. Nothing is paid if money is "0" or the
    /// gap is under 30 minutes.
    /// </summary>
    void CheckTimeMoney()
    {
        System.TimeSpan timeDifference = DateTime.Now - GameMaster.currentTime;

         if (GameMaster.money == "0" || timeDifference.TotalMinutes < 30)
            return;

        // Manager test: more than 10 hours is capped at 36000 seconds. Between 2 and 10 hours,
        // every second counts. Players without a bought manager get only 7200 seconds' worth as
        // moneyToGet. For example, at 5 per second and 4 hours away, timeMoney is 72000 but
        // moneyToGet is 36000.
        if(ABTest_Save._Instance.manager) {
            if(timeDifference.TotalHours > 2) {
                if(timeDifference.TotalHours > 10) {
                    currentMinute = 600;
                    timeMoney = 36000 * LinesCalculator._Instance.earningPerSec;
                } else {
                    timeMoney =  Mathf.FloorToInt((float)timeDifference.TotalSeconds) * LinesCalculator._Instance.earningPerSec;
                }
                if(GameMaster.manager) {
                    moneyToGet = timeMoney;
                } else {
                    moneyToGet = 7200 * LinesCalculator._Instance.earningPerSec;
                }
                
            } else {
                timeMoney = Mathf.FloorToInt((float)timeDifference.TotalSeconds) * LinesCalculator._Instance.earningPerSec;
                moneyToGet = timeMoney;
            }
            

            TwoHrsMoney = 7200 * LinesCalculator._Instance.earningPerSec;

            if (timeMoney > 0 && timeDifference.TotalMinutes >= 30)
            {
                currentMinute = Mathf.Min((float)timeDifference.TotalMinutes, 600);
                startTimeMoney = timeMoney;
                WindowManager._Instance.ShowTimePanelNew();
            }

        } else {
            // Without the manager test, the gap is capped at 48 hours (172800 seconds).
            if(timeDifference.TotalHours > 48) {
                timeMoney = 172800  * LinesCalculator._Instance.earningPerSec;
                
            } else {
                timeMoney = Mathf.FloorToInt((float)timeDifference.TotalSeconds) * LinesCalculator._Instance.earningPerSec;
            }
            if (timeMoney > 0 && timeDifference.TotalMinutes >= 30)
            {
                startTimeMoney = timeMoney;
                WindowManager._Instance.ShowTimePanel(timeMoney);
            }
        }
    }

    /// <summary>
    /// Records today as the last session date and saves it, so ResetDailyTimer does not arm the
    /// panel again the same day.
    /// </summary>
    public void CheckDailyFireFrenzy()
    {
        WindowManager._Instance.ShowDailyFF();
        GameMaster.lastSessionDate = DateTime.Now;
        GameMaster._Instance.Save();
    }




    

    float tapticTimer;
    public float orthoSize;
    public bool showDaily;
    float dailyTimer;
    /// <summary>
    /// Order matters. The daily timer runs first, so it keeps counting during interstitials. Expiry
    /// checks come before the cooldown, because the cooldown section returns early while any mode
    /// is active.
    /// </summary>
    void Update()
    {
        new5MinBtn.transform.position = WindowManager._Instance.windowBottom.position;
        
        if(showDaily) {
            dailyTimer += Time.deltaTime;
        } 

        // If a window is open after 60 seconds, the timer drops back to 50, so the panel is tried
        // again 10 seconds later.
        if(dailyTimer >= 60) {
            if(WindowManager._Instance.windowIsOpen) {
                dailyTimer = 50;
            } else {
                showDaily = false;
                CheckDailyFireFrenzy();
                dailyTimer = 0;
            }
        }
        
        //adjusting the camera when a nuclear is active
        if(inInterstitial)
            return;

        if(isNucleared || isDoubleNucleared) {
            // Nuclear shake: each frame, zoom is pulled toward orthoSize ±0.5 and the camera
            // toward a random offset within ±0.4, at 15 times the frame time.
            Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, orthoSize + UnityEngine.Random.Range(-0.5f,0.5f), Time.deltaTime * 15f);

            Camera.main.gameObject.transform.position = Vector3.Lerp(Camera.main.gameObject.transform.position, new Vector3(UnityEngine.Random.Range(-0.4f,0.4f),UnityEngine.Random.Range(-0.4f,0.4f),0), Time.deltaTime * 15f);
            tapticTimer += Time.deltaTime;
            // A random haptic pattern fires every 0.2 seconds while the shake lasts.
            if(tapticTimer >= .2f) {
                tapticTimer = 0;
                switch(UnityEngine.Random.Range(0,6)) {
                    case 0: VibrationManager._instance.Vibrate(TapticModel.light); break;
                    case 1: VibrationManager._instance.Vibrate(TapticModel.medium); break;
                    case 2: VibrationManager._instance.Vibrate(TapticModel.heavy); break;
                    case 3: VibrationManager._instance.Vibrate(TapticModel.error); break;
                    case 4: VibrationManager._instance.Vibrate(TapticModel.success); break;
                    case 5: VibrationManager._instance.Vibrate(TapticModel.warning); break;
                }
            }
        } else {
            // With no nuclear mode, zoom and position ease back to orthoSize and the origin at one
            // times the frame time, so the return is slower than the shake.
            Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, orthoSize, Time.deltaTime);
            Camera.main.gameObject.transform.position = Vector3.Lerp(Camera.main.gameObject.transform.position, new Vector3(0,0,0), Time.deltaTime);
        }

        current = DateTime.Now;
        // Saved each frame so that CheckTimeMoney can measure offline time from the last frame
        // that ran.
        GameMaster.currentTime = current;


        //here we start the differences on each counter

        #region Furry
        if(isFurry || isDoubleFurry) {
            
            // Single and double furry both last 120 seconds; only furryPower differs, and ending
            // restores it to 1.
            System.TimeSpan result = new System.TimeSpan(0,2,0);
            result -= current - powerUpsStartTime;
            if(result.TotalSeconds >= 0) {
                furryShowTime.SetTime(result, 120);
            } else {
                isFurry = false;
                isDoubleFurry = false;
                GameMaster.isFurry = false;
                GameMaster.isDoubleFurry = false;
                GameController._Instance.furryPower = 1f;
                furryShowTime.gameObject.SetActive(false);
            }
        }
        #endregion

        #region x2 Coin

        if (isDouble || isDouble15min)
        {
            // The 5-minute flag is checked first; StartDoubleCoin15min clears it, so only one
            // length applies.
            System.TimeSpan result = new System.TimeSpan();
            if(isDouble)
                result = new System.TimeSpan(0,5,0);
            else if(isDouble15min)
                result = new System.TimeSpan(0,15,0);

            result -= current - doubleCoin;
            if (result.TotalSeconds >= 0)
            {
                // Fractional seconds are cut off as in PowerUpTimers.SetTime.
                doubleTimerTxt.text = result.ToString().Split('.')[0];
                newDoubleTimerTxt.text = result.ToString().Split('.')[0];
            }
            else
            {
                EndDoubleCoin();
            }
        }

        #endregion

        #region noReload
        if(isNoReload || isDoubleNoReload) {
            // value is the total duration passed to SetTime for the fill bar, e.g. 45 seconds left
            // of 180 fills a quarter.
            System.TimeSpan result = new System.TimeSpan(0,0,0);
            float value = 0;
            if(isNoReload) {
                result = new System.TimeSpan(0,1,0);
                value = 60;
            } else {
                result = new System.TimeSpan(0,3,0);
                value = 180;
            }

            result -= current - powerUpsStartTime;
            if(result.TotalSeconds >= 0) {
                noReloadShowTime.SetTime(result, value);
            } else {
                isNoReload = false;
                isDoubleNoReload = false;
                GameMaster.isNoReload = false;
                GameMaster.isDoubleNoReload = false;
                LinesCalculator._Instance.reload = true;
                
                noReloadShowTime.gameObject.SetActive(false);
            }
        }
        #endregion

        #region allShot
        if(isAllShot || isDoubleAllShot) {
            System.TimeSpan result = new System.TimeSpan(0,0,0);
            float value = 0;
            if(isAllShot) {
                result = new System.TimeSpan(0,1,0);
                value = 60;
            } else {
                result = new System.TimeSpan(0,3,0);
                value = 180;
            }

            result -= current - powerUpsStartTime;
            if(result.TotalSeconds >= 0) {
                allShotShowTime.SetTime(result, value);
            } else {
                isAllShot = false;
                isDoubleAllShot = false;
                GameMaster.isAllShot = false;
                GameMaster.isDoubleAllShot = false;
                LinesCalculator._Instance.AllShot = false;
               
                allShotShowTime.gameObject.SetActive(false);
            }
        }
        #endregion

        #region nucleared
        // Nuclear lasts 10 or 30 seconds. Ending it reverses each change Nucleared made: reload,
        // earnings display, furryPower, sparks and red screen.
        if(isNucleared || isDoubleNucleared) {
            System.TimeSpan result = new System.TimeSpan(0,0,0);
            float value = 0;
            if(isNucleared) {
                result = new System.TimeSpan(0,0,10);
                value = 10;
            } else {
                result = new System.TimeSpan(0,0,30);
                value = 30;
            }

            result -= current - powerUpsStartTime;
            if(result.TotalSeconds >= 0) {
                nuclearShowTime.SetTime(result, value);
            } else {
                isNucleared = false;
                isDoubleNucleared = false;
                GameMaster.isNucleared = false;
                GameMaster.isDoubleNucleared = false;
                LinesCalculator._Instance.reload = true;
                LinesCalculator._Instance.CheckAllEarningsNuclearedToShow(1);
                GameController._Instance.furryPower = 1f;
                nuclearShowTime.gameObject.SetActive(false);
                sparks.Stop(true);
                redScreen.SetActive(false);
            }
        }
        #endregion

        #region powerCooldown

        if (allowToCount)
        {
            // Any active mode or a visible offer button resets the cooldown to 0, so the wait
            // starts over only after all of them end.
            if (GameMaster.isDoubleNucleared
                || GameMaster.isNucleared
                || GameMaster.isFurry
                || GameMaster.isDoubleFurry
                || GameMaster.isAllShot
                || GameMaster.isDoubleAllShot
                || GameMaster.isNoReload
                || GameMaster.isDoubleNoReload
                || buttonShows)
            {
                timer = 0;
                return;
            }

            timer += Time.deltaTime;

            if (timer >= timeToShowPowerUp)
            {
                timer = 0;
                // Rolls after the first one wait 40 seconds.
                timeToShowPowerUp = 40;

                // In the InstantRVBonus test with no connection, this roll is skipped; the timer
                // is already reset, so the next try comes after another 40 seconds.
                if(!AdvertisementManager._Instance.CheckConnection() && ABTest_Save._Instance.InstantRVBonus) {
                    return;
                }

                // Random.Range with ints excludes the upper bound, so with either test flag only 0
                // to 3 can come up and No Reload is never offered.
                if(ABTest_Save._Instance.NoReloadButton || ABTest_Save._Instance.OneUpgradeButton) {
                    powerUpRandom = UnityEngine.Random.Range(0, 4);
                } else {
                    powerUpRandom = UnityEngine.Random.Range(0, 5);
                }
                
                if (powerUpRandom == 0) // furry power up
                {
                    preFurry = true;
                    allowToCount = false;
                }
                else if (powerUpRandom == 1) // gifted power up
                {
                    preGifted = true;
                    allowToCount = false;
                }
                else if (powerUpRandom == 2) // All Shot
                {
                    preAllShooting = true;
                    allowToCount = false;
                }
                else if (powerUpRandom == 3) // Nuclear
                {
                    preNuclear = true;
                    allowToCount = false;
                }
                else if (powerUpRandom == 4) // No Reload
                {
                    preNoReload = true;
                    allowToCount = false;
                }
            }
        }
        #endregion

    }

    

    #region PowerModes
    /// <summary>
    /// Starts furry for 120 seconds, with furryPower 0.15 for double and 0.5 for single. It sets
    /// the GameMaster flags and writes the shared start time to GameMaster.powerUpModeTimer.
    /// </summary>
    public void FurryMode(bool doubleFurry = false)
    {
        if(doubleFurry)
        {
            isDoubleFurry = true;
            GameMaster.isDoubleFurry = true;
            GameController._Instance.furryPower = 0.15f;
        }
        else
        {
            isFurry = true;
            GameMaster.isFurry = true;
            GameController._Instance.furryPower = 0.5f;
        }
        powerUpsStartTime = DateTime.Now;
        GameMaster.powerUpModeTimer = powerUpsStartTime;
        furryShowTime.gameObject.SetActive(true);
        WindowManager._Instance.CloseFurryPanel();
    }

    /// <summary>
    /// Unlike the one-argument overload, this one leaves the GameMaster furry flags unset, so the
    /// cooldown check keeps running during this furry. It also writes powerUpModeTimer only when
    /// set is true.
    /// </summary>
    public void FurryMode(bool doubleFurry = false, bool set = false)
    {
        if(doubleFurry)
        {
            isDoubleFurry = true;
            GameController._Instance.furryPower = 0.15f;
        }
        else
        {
            isFurry = true;
            GameController._Instance.furryPower = 0.5f;
        }
        powerUpsStartTime = DateTime.Now;

        if(set) {
            GameMaster.powerUpModeTimer = powerUpsStartTime;
        }
        
        furryShowTime.gameObject.SetActive(true);
        WindowManager._Instance.CloseFurryPanel();
    }

    /// <summary>
    /// Turns off LinesCalculator reloading for 60 seconds, or 180 when double; the countdown in
    /// Update turns it back on.
    /// </summary>
    public void NoReload(bool doubleReload = false)
    {
        if(doubleReload) {
            isDoubleNoReload = true;
            GameMaster.isDoubleNoReload = true;
            LinesCalculator._Instance.reload = false;
        } else {
            isNoReload = true;
            GameMaster.isNoReload = true;
            LinesCalculator._Instance.reload = false;
        }
        powerUpsStartTime = DateTime.Now;
        GameMaster.powerUpModeTimer = powerUpsStartTime;
        noReloadShowTime.gameObject.SetActive(true);
        WindowManager._Instance.CloseNoReloadPanel();
    }

    /// <summary>
    /// Same as the one-argument overload, except powerUpModeTimer is written only when set is true.
    /// </summary>
    public void NoReload(bool doubleReload = false, bool set = false)
    {
        if(doubleReload) {
            isDoubleNoReload = true;
            GameMaster.isDoubleNoReload = true;
            LinesCalculator._Instance.reload = false;
        } else {
            isNoReload = true;
            GameMaster.isNoReload = true;
            LinesCalculator._Instance.reload = false;
        }
        powerUpsStartTime = DateTime.Now;
        if(set) {
            GameMaster.powerUpModeTimer = powerUpsStartTime;
        }
        
        noReloadShowTime.gameObject.SetActive(true);
        WindowManager._Instance.CloseNoReloadPanel();
    }

    /// <summary>
    /// Forwards with set true, so the start time is also written to GameMaster.
    /// </summary>
    public void AllShot(bool doubleShot = false)
    {
        AllShot(doubleShot, true);
    }
    public void AllShot(bool doubleShot = false, bool set = false)
    {
        if(doubleShot) {
            isDoubleAllShot = true;
            GameMaster.isDoubleAllShot = true;
            LinesCalculator._Instance.AllShot = true;
        } else {
            isAllShot = true;
            GameMaster.isAllShot = true;
            LinesCalculator._Instance.AllShot = true;
        }
        powerUpsStartTime = DateTime.Now;
        if(set) {
            GameMaster.powerUpModeTimer = powerUpsStartTime;
        }
        
        allShotShowTime.gameObject.SetActive(true);
        WindowManager._Instance.CloseAllShotPanel();
    }

    /// <summary>
    /// Forwards with set true, so the start time is also written to GameMaster.
    /// </summary>
    public void Nucleared(bool doubleNuc = false)
    {
        Nucleared(doubleNuc, true);
    }
    /// <summary>
    /// Besides the flags, it turns off reloading, shows earnings at 10 times, sets furryPower to
    /// 0.15 and starts the sparks and red screen. It then closes the nuclear panel and the daily
    /// panel.
    /// </summary>
    public void Nucleared(bool doubleNuc, bool set = false)
    {
        if(doubleNuc == false) {
            GameMaster.isNucleared = true;
            isNucleared = true;
        } else {
            isDoubleNucleared = true;
            GameMaster.isDoubleNucleared = true;
        }
        
        powerUpsStartTime = DateTime.Now;
        if(set) {
            GameMaster.powerUpModeTimer = powerUpsStartTime;
        }
     
        LinesCalculator._Instance.reload = false;
        LinesCalculator._Instance.CheckAllEarningsNuclearedToShow(10);
        GameController._Instance.furryPower = 0.15f;
        sparks.Play(true);
        redScreen.SetActive(true);
        nuclearShowTime.gameObject.SetActive(true);
        WindowManager._Instance.CloseNuclearPanel();
        WindowManager._Instance.CloseDailyFF();
    }

    #endregion
    #region TimerScripts
    /// <summary>
    /// Order-free gap in seconds, e.g. 10:00:05 and 10:00:00 give 5 either way.
    /// </summary>
    float TimeDiff(DateTime first, DateTime second)
    {
        return Math.Abs((float)(first - second).TotalSeconds);
    }
    #endregion

    /// <summary>
    /// Consumes at most one pending offer, in the order furry, gifted, no reload, all shot,
    /// nuclear. The powerNumber codes differ from powerUpRandom's: the roll uses 2 for all shot and
    /// 4 for no reload. With nothing pending, it returns the target's own sprite, or defaultSprite
    /// when no target is given.
    /// </summary>
    public Sprite CheckTargetSprite(TargetObject to = null)
    {
        if(preFurry)
        {
            powerNumber = 0;
            preFurry = false;
            return furrySprite;
        }
        else if(preGifted)
        {
            powerNumber = 1;
            preGifted = false;
            return dollarSprite;
        }
        else if(preNoReload)
        {
            powerNumber = 2;
            preNoReload = false;
            return noReloadSprite;
        }
        else if(preAllShooting)
        {
            powerNumber = 3;
            preAllShooting = false;
            return allShotSprite;
        }
        else if(preNuclear)
        {
            powerNumber = 4;
            preNuclear = false;
            return nuclearSprite;
        }
        else
        {
            if(to == null)
                return defaultSprite;
            return to.mainSprite;
        }
    }

    /// <summary>
    /// Shows the button for the last picked power and logs an analytics event naming it.
    /// </summary>
    public void ShowPowerUpButton()
    {
        switch (powerNumber)
        {
            case 0:
            furryButton.SetActive(true);
            FBManager._Instance.LogSimple_Event("Bonus_Furry_Displayed");
            break;
            case 1:
            dollarButton.SetActive(true);
            FBManager._Instance.LogSimple_Event("Bonus_Dollar_Displayed");
            break;
            case 2:
            noReloadButton.SetActive(true);
            FBManager._Instance.LogSimple_Event("Bonus_NoReload_Displayed");
            break;
            case 3:
            allShotButton.SetActive(true);
            FBManager._Instance.LogSimple_Event("Bonus_AllShot_Displayed");
            break;
            case 4:
            nuclearButton.SetActive(true);
            FBManager._Instance.LogSimple_Event("Bonus_Nuclear_Displayed");
            break;
            
        }
    }

    /// <summary>
    /// Adds twice the value of one GameController LevelUp(false, 1) call. The bonus panel shows
    /// three times the value of a second such call.
    /// </summary>
    public void GiveGift()
    {
        BigInteger result, result2;
        result = GameController._Instance.LevelUp(false, 1) * 2;
        result2 = GameController._Instance.LevelUp(false, 1) * 3;

        GameController._Instance.AddMoney(result, false);

        if(WindowManager._Instance.giftPanel.activeInHierarchy) {
            FBManager._Instance.LogSimple_Event("RV_Gift");
        } else {
            FBManager._Instance.LogSimple_Event("RV_CoinBonus");
        }
        WindowManager._Instance.CloseGiftPanel();
        WindowManager._Instance.CloseLevelUpPanel();
        WindowManager._Instance.ShowRVBonus(GameController._Instance.GetNumber(result2.ToString()), "Bonus Earning");
    }

    /// <summary>
    /// Pass set true for a new boost, so its start is saved to GameMaster. Pass false when
    /// resuming, which keeps the saved start.
    /// </summary>
    public void StartDoubleCoin(bool set = true)
    {
        doubleCoin = DateTime.Now;
        if(set) {
            GameMaster.doubleCoinTimer = doubleCoin;
        }

        isDouble = true;
        GameMaster.isDoubleCoin = true;

        if(ABTest_Save._Instance.boostPosition) {
            newDoubleBtn.SetActive(false);
            newDoubleTimer.SetActive(true);
            // Placeholder text; Update replaces it with the real time left on the next frame.
            newDoubleTimerTxt.text = "01:00:00";
        } else {
            doubleBtn.SetActive(false);
            doubleTimer.SetActive(true);
            doubleTimerTxt.text = "01:00:00";
        }

        // Earnings are shown at 2 times while the boost runs, and both holder variants slide into
        // their active positions.
        LinesCalculator._Instance.CheckAllEarningsToShow(2);
        Go.to(doubleHolder.transform, .5f, new GoTweenConfig().anchoredPosition(new Vector2(-150,0), false).setEaseType(GoEaseType.SineOut));
        Go.to(newDoubleHolder.transform, .5f, new GoTweenConfig().anchoredPosition(new Vector2(0,-30), false).setEaseType(GoEaseType.SineOut));

        // The expiry notification is scheduled for what is left of the boost's 5 minutes.
        TimeSpan reward = new TimeSpan(0,0,5,0) - (doubleCoin - GameMaster.doubleCoinTimer);
        // Resumed 3 minutes into a boost, doubleCoin is now and the saved start is 3 minutes
        // earlier, so the notice fires in 2 minutes; a new boost gets the full 5.
        GameController._Instance.ScheduleCustom(reward, 1, "X2 bonus has just expired! 🔥🧨", "Enjoy this reward again!");
    }

    public void StartDoubleCoin15min(bool set = true)
    {
        doubleCoin = DateTime.Now;
        if(set) {
            GameMaster.doubleCoinTimer = doubleCoin;
        }

        // Clears the 5-minute flags so that only the 15-minute variant counts.
        isDouble = false;
        GameMaster.isDoubleCoin = false;
        isDouble15min = true;
        GameMaster.isDoubleCoin15min = true;

        if(ABTest_Save._Instance.boostPosition) {
            newDoubleBtn.SetActive(false);
            newDoubleTimer.SetActive(true);
            newDoubleTimerTxt.text = "01:00:00";
        } else {
            doubleBtn.SetActive(false);
            doubleTimer.SetActive(true);
            doubleTimerTxt.text = "01:00:00";
        }
        LinesCalculator._Instance.CheckAllEarningsToShow(2);
        Go.to(doubleHolder.transform, .5f, new GoTweenConfig().anchoredPosition(new Vector2(-150,0), false).setEaseType(GoEaseType.SineOut));
        Go.to(newDoubleHolder.transform, .5f, new GoTweenConfig().anchoredPosition(new Vector2(0,-30), false).setEaseType(GoEaseType.SineOut));

        TimeSpan reward = new TimeSpan(0,0,15,0) - (doubleCoin - GameMaster.doubleCoinTimer);
        GameController._Instance.ScheduleCustom(reward, 1, "X2 bonus has just expired! 🔥🧨", "Enjoy this reward again!");
    }

    /// <summary>
    /// Resets the coin coefficient to 1 and puts both button variants and holders back to their
    /// idle state, whichever variant was in use.
    /// </summary>
    public void EndDoubleCoin()
    {
        isDouble = false;
        isDouble15min = false;
        GameMaster.isDoubleCoin = false;
        GameMaster.isDoubleCoin15min = false;
        LinesCalculator._Instance.coeficient = 1;
       
        doubleBtn.SetActive(true);
        doubleTimer.SetActive(false);
        doubleTimerTxt.text = "";

        newDoubleBtn.SetActive(true);
        newDoubleTimer.SetActive(false);
        newDoubleTimerTxt.text = "";

        LinesCalculator._Instance.CheckAllEarningsToShow(1);
        Go.to(doubleHolder.transform, .6f, new GoTweenConfig().anchoredPosition(new Vector2(0,0), false).setEaseType(GoEaseType.BackOut));
        Go.to(newDoubleHolder.transform, .5f, new GoTweenConfig().anchoredPosition(new Vector2(0,43.62f), false).setEaseType(GoEaseType.SineOut));
    }

    /// <summary>
    /// Pays startTimeMoney times 2 and shows times 3 only when doubleM is true; otherwise it just
    /// closes the panel. It saves in both cases.
    /// </summary>
    public void GetTimeMoney(bool doubleM)
    {
        BigInteger result, result2;
        result = startTimeMoney * 2;
        result2 = startTimeMoney * 3;

        if(doubleM) {
            GameController._Instance.AddMoney(result, true);
        }
        
        WindowManager._Instance.CloseTimePanel();

         if(doubleM) {
            WindowManager._Instance.ShowRVBonus(GameController._Instance.GetNumber(result2.ToString()), "Offline Earning");
        }
      
        GameMaster._Instance.Save();
    }

    /// <summary>
    /// Pays moneyToGet times 3 when doubleM is true, and the bonus panel shows that same amount.
    /// </summary>
    public void GetTimeMoneyNew(bool doubleM)
    {
         BigInteger result2 = moneyToGet * 3;

        if(doubleM) {
            GameController._Instance.AddMoney(result2, true);
        }
        
        WindowManager._Instance.CloseTimePanel();

         if(doubleM) {
            WindowManager._Instance.ShowRVBonus(GameController._Instance.GetNumber(result2.ToString()), "Offline Earning");
        }
        GameMaster._Instance.Save();
    }

    /// <summary>
    /// Regaining focus re-runs the offline check against the last saved frame time, resets
    /// gameTimer and logs a session start. Losing focus logs the session end with gameTimer.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if(focus) {
            CheckTimeMoney();
            GameController._Instance.TenjinConnect();
            GameController._Instance.gameTimer = 0;
            GameController._Instance.AmplitudeLogEvent("session_start");
        } else {
            GameController._Instance.AmplitudeLogEvent("session_end", new Dictionary<string, object>(){ { "time", GameController._Instance.gameTimer }});
        }
    }
}
