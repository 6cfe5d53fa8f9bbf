/*
 * Drives one firing line each frame. Time builds up while the line may fire, is touched, or is in
 * all-shot mode. When the time reaches the shot interval, one shot pays money through
 * GameController, hits the target and counts toward the magazine. An empty magazine either reloads
 * through a tween or, in some test modes, refills at once. Touching shortens the interval through
 * touchPower, and a flame effect appears when the nuke coefficient is not 1.
 */
using System.Collections.Generic;
using UnityEngine;
using belnoVex;

public class LineController : MonoBehaviour {

    public int bulletCount;
    int tmpBullet;
    public float tmpRate;

    [Header("Game Objects")]
    public LineManager lManager;
    public TartgetsClass target;
    public ParticleSystem bulletsParticle;
    public Gun gun;
    public bool isDoubleGun;
    private int doubleCounter;

    public List<Gun> doubleGun;

    public GameObject flame;

    [Header("Reloading")]
    public GameObject reloadHolder;
    public GameObject reloadBar;

    [Header("Not For Public Show")]
    public float rateTime;
    public float reloadTime;
    public BigInteger earning;
    public string earningToShow;
    public bool allowToShoot;
    public bool reloading;
    public bool touched;
    public bool allShot;

    [Header("Variables")]
    public int bulletShootAtSameTimeCount = 1;
    public float touchPower = 1f;
    private float bulletCountFromStartTouching = 1;
    GameObject randomUAButton;
    GameObject allOneUAButton;

    // Use this for initialization
    void Awake() {
        // Magazine size comes from the first gun of a pair, or from the single gun.
        if (isDoubleGun) {
            bulletCount = doubleGun[0].bulletCount;
        }
        else {
            bulletCount = gun.bulletCount;
        }
    }

    void Start() {
        // The test buttons are created as children of this line only when the test is on.
        if (ABTest_3_Save._Instance.TEST_ON_OR_OFF) {
            randomUAButton = Instantiate(LinesCalculator._Instance.randomUAButtonPrefab, transform);
            allOneUAButton = Instantiate(LinesCalculator._Instance.allOneUAButtonPrefab, transform);
        }
	}

    public void CheckEarningToShow() {
        // Displayed income per shot. Earning 10, coefficient 2 and nuke coefficient 3 give "+"
        // followed by GetNumber("60").
        BigInteger tmp = earning * LinesCalculator._Instance.coeficient * LinesCalculator._Instance.nukeCoeficient;
        earningToShow = "+" + GameController._Instance.GetNumber(tmp.ToString());
        if(LinesCalculator._Instance.nukeCoeficient != 1) {
            if (flame == null) {
                if (isDoubleGun) {
                    flame = Instantiate(GameController._Instance.flameParticle, doubleGun[0].transform);
                }
                else {
                    flame = Instantiate(GameController._Instance.flameParticle, gun.transform);
                }
            }
            if (isDoubleGun) {
                flame.transform.position = doubleGun[0].gunShotParticle.transform.position;
            }
            else {
                flame.transform.position = gun.gunShotParticle.transform.position;
            }
            flame.GetComponent<ParticleSystem>().Play(true);
        }
        else {

            // Playing and then stopping with children included ends emission on the whole flame
            // hierarchy without destroying it, so it can be reused.
            if(flame != null) {
                flame.GetComponent<ParticleSystem>().Play(true);
                flame.GetComponent<ParticleSystem>().Stop(true);
            }
        }
    }

    void Update() {
        // Because && binds tighter than ||, time builds up only when not reloading and at least
        // one of allowToShoot, touched or allShot is set.
        if (!reloading && allowToShoot || (!reloading && touched) || (!reloading &&  allShot )) {
            tmpRate += Time.deltaTime;
        }

        // Shot interval. rateTime 0.5 with touchPower 0.3 and furryPower 1 gives 0.15 s. The 0.025
        // s floor caps a line at 40 shots per second, and at one shot per frame in any case.
        float rateTimeTmp = rateTime * touchPower * GameController._Instance.furryPower;
        if(rateTimeTmp <= 0.025f) {
            rateTimeTmp = 0.025f;
        }

        if (LinesCalculator._Instance.nukeCoeficient != 1) {
            if (lManager.isInView) {
                if (!flame.GetComponent<ParticleSystem>().isPlaying) {
                    flame.GetComponent<ParticleSystem>().Play(true);
                }
            }
            else {
                flame.GetComponent<ParticleSystem>().Pause(true);
            }
        }

        // Leftover time is discarded when tmpRate resets, so slow frames never produce extra
        // shots.
        if (tmpRate >= rateTimeTmp) {

            tmpRate = 0;

            // The touchPower chosen here affects the next interval. While touched, the touch count
            // passed to the gun animations grows by 0.02 per shot and returns to 1 when the
            // magazine empties.
            if (touched) {
                bulletCountFromStartTouching = bulletCountFromStartTouching + 0.02f;
                touchPower = 0.3f;
            } else if (allShot) {
                touchPower = 0.3f;
            }
            else {
                touchPower = 1;
            }

            if (!reloading) {
                int difference = 1;
                if (target.frontTarget.GetComponent<TargetObject>() != null) {
                    difference = target.frontTarget.GetComponent<TargetObject>().multiplier;
                }

                int VIPPower = 1;
                if (PurchaseHandler._Instance.IsVIPMember()) {
                    VIPPower = 2;
                }

                // Pays only when the line is visible or is one of the last three. With 10 lines,
                // line numbers 7 and above always pay.
                if (lManager.isInView || GameMaster.levelsInfo.Count - 3 <= lManager.lineNumber) {
                    // Example: VIP 2, prestige 1, target multiplier 3, one bullet, earning 10 and
                    // both coefficients 1 give 60.
                    BigInteger tmp = VIPPower * GameMaster.prestigeLevel[lManager.lineNumber] * difference * bulletShootAtSameTimeCount * earning * LinesCalculator._Instance.coeficient*LinesCalculator._Instance.nukeCoeficient;
                    GameController._Instance.AddMoney(tmp, true);
                    tmpBullet++;
                    bool flameIsPlaying = false;
                    if (flame != null) { if (flame.GetComponent<ParticleSystem>().isPlaying) { flameIsPlaying = true; } else { flameIsPlaying = false; } };
                    // The last argument is true only when the line is visible and no flame is
                    // playing.
                    target.Hited(bulletShootAtSameTimeCount, bulletCount, reloadTime, "+" + GameController._Instance.GetNumber(tmp.ToString()), lManager.isInView && !flameIsPlaying);
                }

                if (tmpBullet >= bulletCount) {

                    // In these test modes the magazine refills at once with no reload bar.
                    if (ABTest_Save._Instance.NoReloadButton ||
                        ABTest_Save._Instance.OneUpgradeButton) {

                        AfterReload();
                    }
                    else {
                        reloading = true;
                        reloadHolder.SetActive(true);

                        // With reloading off, AfterReload runs right away, hiding the bar that was
                        // just shown.
                        if (LinesCalculator._Instance.reload) {
                            Reload();
                        }
                        else {
                            AfterReload();
                        }
                    }
                    bulletCountFromStartTouching = 1;

                }

                if (lManager.isInView) {
                    if (!isDoubleGun) {
                        gun.GunShot(bulletCountFromStartTouching);
                    }
                    else {
                        doubleGun[doubleCounter].GunShot(bulletCountFromStartTouching);
                        // Switches between guns 0 and 1 on each shot.
                        doubleCounter = doubleCounter + 1 > 1 ? 0 : 1;
                    }
                }

                if (touched) {
                    VibrationManager._instance.Vibrate(TapticModel.heavy);
                    // Money is parsed as a base-10 BigInteger to compare with the line's rate
                    // upgrade price.
                    if(GameMaster.tutLevel == 0 && lManager.ratePrice <= new BigInteger(GameMaster.money, 10)) {
                        Tutorial._Instance.CheckNextTutorial(1, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Old tweens on the bar are killed first so a restart does not stack them. The bar then grows
    /// linearly from 0 to 62 in x over reloadTime × furryPower and calls AfterReload at the end.
    /// </summary>
    void Reload() {

        Go.killAllTweensWithTarget(reloadBar.transform);

        reloadBar.transform.localScale = new Vector3(0, reloadBar.transform.localScale.y, 1);
        Go.to(reloadBar.transform, reloadTime * GameController._Instance.furryPower, new GoTweenConfig().scale(new Vector3(62, reloadBar.transform.localScale.y, 1)).onComplete(AfterReload).setEaseType(GoEaseType.Linear));

    }

    /// <summary>
    /// The unused object parameter lets this method serve as the tween's completion callback.
    /// </summary>
    public void AfterReload(object obj = null) {
        reloading = false;
        reloadHolder.SetActive(false);
        tmpBullet = 0;
        tmpRate = 0;


    }

    public void OnTouchGun() {
        touched = true;
        // A value of 5 exceeds any shot interval, so the next Update passes the check at once and
        // fires unless the line is reloading.
        tmpRate = 5;

        if (LinesCalculator._Instance.AllShot) {
            LinesCalculator._Instance.SetAllLineControl(lManager.lineNumber,true);
        }
        else {
            touchPower = 0.3f;
        }
    }

    public void OnReleaseGun() {
        touched = false;
        touchPower = 1f;
        // Turns off all-line control for this line on every release, whether or not AllShot was
        // on.
        LinesCalculator._Instance.SetAllLineControl(lManager.lineNumber,false);
    }
}
