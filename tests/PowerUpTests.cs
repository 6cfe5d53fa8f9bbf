/*
 * Checks the bonus offers, timed shooting modes, the x2 coin boost and the VIP daily Fire Frenzy
 * through PowerUpsHandler's shared singleton, plus offline earnings in a second class. Offer tests
 * let time run until the handler picks one pre-flag, wait for a target to carry its sprite and for
 * the button to show, then take the mode and check what it changed. Mode and x2 tests move
 * powerUpsStartTime, the private doubleCoin field or saved timers into the past instead of waiting
 * out real minutes. Offline tests quit, move the saved leave time back and restart on the same
 * save, then compare credited money with earningPerSec multiplied by the paid seconds.
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>Bonus offers, timed modes, x2 coin and the VIP daily Fire Frenzy.</summary>
[Collection("Engine")]
public class PowerUpTests
{
    /// <summary>
    /// Gun here is row 0's UnlockHolder, so paths below append LineController or Buttons to it.
    /// </summary>
    const string PU = "Canvas/PowerUps/", W = "Canvas/Windows/", Gun = "Canvas/Lines/Line_Gun/UnlockHolder/";
    const string X2 = PU + "DoubleHolder/Old5Min/";

    static PowerUpsHandler P => PowerUpsHandler._Instance;
    static bool Picked => P.preFurry || P.preGifted || P.preNoReload || P.preAllShooting || P.preNuclear;

    [Fact]
    public void OfferRidesOnTheNextTargetAndItsButtonOpensTheMode()
    {
        Start();
        // Fixes the random seed so that the same offer is picked on each run.
        UnityEngine.Random.InitState(7);
        Earn(1000);
        Click(Gun + "Buttons/RateButton");
        // The rate upgrade makes row 0 fire by itself so targets keep exploding; just before 30 s
        // no offer is picked yet.
        Frames(29);
        Assert.False(Picked);
        // allowToCount turning false within 1.5 s marks the pick that happens at the 30 s mark.
        Assert.True(RunUntil(() => !P.allowToCount, 1.5f));
        var offer = new[]
        {
            (on: P.preFurry, sprite: P.furrySprite, name: "Furry", panel: "FurryPanel"),
            (on: P.preGifted, sprite: P.dollarSprite, name: "Dollar", panel: "GiftPanel"),
            (on: P.preNoReload, sprite: P.noReloadSprite, name: "NoReload", panel: "NoReloadPanel"),
            (on: P.preAllShooting, sprite: P.allShotSprite, name: "AllShot", panel: "AllShotPanel"),
            (on: P.preNuclear, sprite: P.nuclearSprite, name: "Nuclear", panel: "NuclearPanel"),
        }.Single(o => o.on);
        var targets = Find(Gun + "LineController/Targets").GetComponent<belnoVex.TartgetsClass>();
        Func<Sprite> front = () => targets.frontTarget.GetComponent<SpriteRenderer>().sprite;

        // The offer sprite rides on a front target; the button only appears after that target
        // explodes, and by then the front target has a different sprite.
        Assert.True(RunUntil(() => front() == offer.sprite, 15), "no target carried the offer");
        string button = PU + offer.name + "Button";
        Assert.False(Active(button));
        Assert.True(RunUntil(() => Active(button), 15), "the offer button did not show");
        Assert.NotEqual(offer.sprite, front());
        Assert.True(P.allowToCount);
        Frames(5);
        // After 5 of the button's 10 seconds the fill must be near half, which is why the range is
        // 0.45 to 0.55.
        Assert.InRange(Find(button + "/Fill").GetComponent<Image>().fillAmount, 0.45f, 0.55f);

        Click(button);
        Assert.False(Active(button));
        Assert.True(Active(W + offer.panel));
        Click(W + offer.panel + "/TakeButton");
        Frames(0.1f);
        Assert.False(Active(W + offer.panel));
        // Taking the Dollar offer pays out and opens the reward panel; every other offer starts
        // its own timer.
        Assert.True(Active(offer.name == "Dollar" ? W + "RVBonusPanel" : PU + offer.name + "Timer"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OffersComeAfter30sThen40sAndWaitWhileAButtonShowsOrAModeRuns()
    {
        Start();
        // Counting stops between 29.8 s and 30.2 s, when an offer is picked.
        Frames(29.8f);
        Assert.True(P.allowToCount);
        Frames(0.4f);
        Assert.False(P.allowToCount);
        Assert.True(Picked);

        // What TartgetsClass does: the next target takes the offer, its explosion shows the button.
        Assert.NotEqual(P.defaultSprite, P.CheckTargetSprite());
        // Calling these two directly stands in for the targets, and counting is re-enabled by hand
        // to check that the button alone holds back the next offer.
        P.ShowPowerUpButton();
        P.allowToCount = true;
        Assert.True(P.buttonShows);
        // The button stays up until somewhere between 9.8 s and 10.2 s have passed.
        Frames(9.8f);
        Assert.True(P.buttonShows);
        Frames(0.4f);
        Assert.False(P.buttonShows);

        // A running mode pauses offers for the whole 45 s. Moving its start 61 s back lets it end,
        // and the next offer then needs between 39.7 s and 40.2 s more.
        P.AllShot(false);
        Frames(45);
        Assert.False(Picked);
        P.powerUpsStartTime = DateTime.Now.AddSeconds(-61);
        Frames(39.7f);
        Assert.False(Picked);
        Frames(0.5f);
        Assert.True(Picked);
        Assert.False(Active(W + "DailyFFPanel")); // members only
    }

    [Fact]
    public void NoOfferIsPickedWhileOfflineWithInstantRVBonus()
    {
        Start((ab, ab3, gp) => ab.InstantRVBonus = true);
        // With GAME_NETWORK set to none and the instant rewarded bonus on, no offer is picked even
        // after 75 s; clearing the variable allows a pick within 40.5 s.
        Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
        Frames(75);
        Assert.True(P.allowToCount);
        Assert.False(Picked);
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);
        Assert.True(RunUntil(() => Picked, 40.5f));
    }

    [Theory]
    [InlineData("Furry", false, 120)]
    [InlineData("NoReload", false, 60)]
    [InlineData("NoReload", true, 180)]
    [InlineData("AllShot", true, 180)]
    [InlineData("Nuclear", false, 10)]
    [InlineData("Nuclear", true, 30)]
    public void TakenModeCountsDownThenEndsRestoringWhatItChanged(string mode, bool twice, int seconds)
    {
        Start();
        LinesCalculator lines = LinesCalculator._Instance;
        Find(W + mode + "Panel").SetActive(true);
        Click(W + mode + "Panel/" + (twice ? "DoubleButton" : "TakeButton"));
        Frames(0.1f); // the double one pays after its rewarded video
        Player.Run("press " + Gun + "LineController", null); // in All Shot a held gun fires the other rows too
        Assert.False(Active(W + mode + "Panel"));
        // Checks the effect of each mode while it runs: Furry sets furryPower to 0.5, NoReload
        // turns reload off, AllShot sets the flag, and Nuclear uses coefficient 10 with no reload
        // and the red screen shown.
        Assert.True(mode switch
        {
            "Furry" => GameController._Instance.furryPower == 0.5f,
            "NoReload" => !lines.reload,
            "AllShot" => lines.allShot,
            _ => lines.nukeCoeficient == 10 && !lines.reload && Active(PU + "RedScreen"),
        });

        string timer = PU + mode + "Timer";
        // Moves the start so that 5 s remain. After 0.1 s the timer reads 4 s, and the fill lies
        // between 4/seconds and 5/seconds, for example 0.033 to 0.042 for 120 s.
        P.powerUpsStartTime = DateTime.Now.AddSeconds(5 - seconds);
        Frames(0.1f);
        Assert.True(Active(timer));
        Assert.Equal("00:00:04", Text(timer + "/Text"));
        Assert.InRange(Find(timer + "/Fill").GetComponent<Image>().fillAmount, 4f / seconds, 5f / seconds);

        // One second past the end, every changed value must be back to its default and each saved
        // mode flag cleared.
        P.powerUpsStartTime = DateTime.Now.AddSeconds(-seconds - 1);
        Frames(0.1f);
        Assert.False(Active(timer));
        Assert.Equal(1f, GameController._Instance.furryPower);
        Assert.True(lines.reload);
        Assert.False(lines.allShot);
        Assert.DoesNotContain(lines.lines, l => l.lineControll.allShot);
        Assert.Equal(1, lines.nukeCoeficient);
        Assert.False(Active(PU + "RedScreen"));
        Assert.False(GameMaster.isFurry || GameMaster.isNoReload || GameMaster.isDoubleNoReload || GameMaster.isAllShot
            || GameMaster.isDoubleAllShot || GameMaster.isNucleared || GameMaster.isDoubleNucleared);
    }

    [Fact]
    public void GiftCreditsTwiceTheLevelRewardAndShowsThreeTimes()
    {
        Start();
        Find(W + "GiftPanel").SetActive(true);
        Click(W + "GiftPanel/TakeButton");
        Frames(0.1f);
        // Taking the gift credits 80, twice the level 1 reward of 40, and resets levelCounter to
        // 0. The reward panel shows $120, three times 40.
        Assert.Equal("80", GameMaster.money); // level 1 reward: 80 / 2
        Assert.Equal("0", GameMaster.levelCounter);
        Assert.False(Active(W + "GiftPanel"));
        Assert.True(Active(W + "RVBonusPanel"));
        Assert.Equal("$120", Text(W + "RVBonusPanel/Amount"));
    }

    [Fact]
    public void DoubleCoinDoublesShownEarningsCountsDownAndExpires()
    {
        Start();
        LineController line = Find(Gun + "LineController").GetComponent<LineController>();
        // Formats the row's earning times a factor in the same way as earningToShow, so shown text
        // can be compared with either one or two times the earning.
        string Shown(int times) => "+" + GameController._Instance.GetNumber((line.earning * times).ToString());
        Click(X2 + "DoubleButton");
        Frames(0.1f);
        Assert.Equal(2, LinesCalculator._Instance.coeficient);
        Assert.Equal(Shown(2), line.earningToShow);
        Assert.False(Active(X2 + "DoubleButton"));
        // Taking x2 schedules notification 1 to fire after exactly 5 minutes.
        Assert.Equal(TimeSpan.FromMinutes(5), NotificationManager.scheduled.Single(n => n.Id == 1).Delay);
        Frames(1);
        // One second into the 5-minute boost the timer reads 00:04:5x.
        Assert.StartsWith("00:04:5", Text(X2 + "DoubleTimer/Text"));

        // doubleCoin is private, so reflection moves its start 301 s back, just past the 5-minute
        // length, to end the boost on the next frame.
        typeof(PowerUpsHandler).GetField("doubleCoin", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(P, DateTime.Now.AddSeconds(-301));
        Frames(0.1f);
        Assert.Equal(1, LinesCalculator._Instance.coeficient);
        Assert.Equal(Shown(1), line.earningToShow);
        Assert.True(Active(X2 + "DoubleButton"));
        Assert.False(Active(X2 + "DoubleTimer"));
        Assert.False(GameMaster.isDoubleCoin);
    }

    [Theory]
    [InlineData(false, 3, true)]
    [InlineData(false, 6, false)]
    [InlineData(true, 12, true)]
    [InlineData(true, 16, false)]
    [InlineData(false, 3, false, true)]
    public void SavedDoubleCoinResumesOrEndsOnRestart(bool fifteen, int minutesAgo, bool resumes, bool vip = false)
    {
        Start();
        GameMaster.isDoubleCoin = !fifteen;
        GameMaster.isDoubleCoin15min = fifteen;
        GameMaster.doubleCoinTimer = DateTime.Now.AddMinutes(-minutesAgo);
        GameMaster.isNoReload = true; // shooting modes never survive a restart
        Restart(vip ? (ab, ab3, gp) => StoreStandIn.GrantForTest("vip_weekly") : null);
        Frames(0.1f);
        Assert.False(GameMaster.isNoReload);
        Assert.Equal(!vip, Active("Canvas/PowerUps/DoubleHolder")); // VIP members never get x2 coin
        Assert.Equal(resumes, Active(X2 + "DoubleTimer"));
        Assert.Equal(resumes ? 2 : 1, LinesCalculator._Instance.coeficient);
        Assert.Equal(resumes && fifteen, GameMaster.isDoubleCoin15min);
        // Worked example: a 5-minute boost started 3 minutes ago has (5 − 3) × 60 = 120 s left,
        // and 3 s of slack covers the restart, giving 117 to 120.
        if (resumes)
            Assert.InRange(TimeSpan.Parse(Text(X2 + "DoubleTimer/Text")).TotalSeconds,
                ((fifteen ? 15 : 5) - minutesAgo) * 60 - 3, ((fifteen ? 15 : 5) - minutesAgo) * 60);
    }

    [Fact]
    public void VipDailyFireFrenzyOpensAfter60sOncePerDayWaitingForOpenWindows()
    {
        Action<ABTest_Save, ABTest_3_Save, GPJSON> vip = (ab, ab3, gp) => StoreStandIn.GrantForTest("vip_weekly");
        Start(vip);
        // At 59 s the daily panel is still closed for a member. While another window is open it
        // stays shut, and after that window closes it shows between 8.5 and 9.5 seconds later.
        Frames(59);
        Assert.True(PurchaseHandler._Instance.IsVIPMember());
        Assert.False(Active(W + "DailyFFPanel"));
        Find(W + "GiftPanel").SetActive(true);
        Frames(2);
        Assert.False(Active(W + "DailyFFPanel"));
        Click(W + "GiftPanel/CloseButton");
        Frames(8.5f);
        Assert.False(Active(W + "DailyFFPanel"));
        Frames(1);
        Assert.True(Active(W + "DailyFFPanel"));
        // Showing the panel stores today as the last session date; after a restart on that date
        // the panel must not open again, even past 60 s.
        Assert.Equal(DateTime.Today, GameMaster.lastSessionDate.Date);

        Click(W + "DailyFFPanel/TakeButton");
        Assert.False(Active(W + "DailyFFPanel"));
        Assert.True(GameMaster.isDoubleNucleared);
        Restart(vip);
        Frames(62);
        Assert.False(Active(W + "DailyFFPanel"));
        Assert.Empty(EngineLoop.Exceptions);
    }
}

/// <summary>Offline earnings on start and on focus, old and new time panels, caps.</summary>
[Collection("Engine")]
public class PowerUpOfflineTests
{
    /// <summary>
    /// Offline earnings are credited on Start itself, so money is already raised when the time
    /// panel first shows.
    /// </summary>
    const string W = "Canvas/Windows/";

    /// <summary>Quits, moves the saved leave time back and starts again on the same save.</summary>
    static void ComeBackAfter(double hours, Action<ABTest_Save, ABTest_3_Save, GPJSON> variant = null)
    {
        Player.Quit();
        // The leave time is read from the save on the next start, so it has to be saved after it
        // is moved back.
        GameMaster.currentTime = DateTime.Now.AddHours(-hours);
        GameMaster._Instance.Save();
        Start(variant, Harness.DataPath);
    }

    static BigInteger Money => GameController._Instance.money;
    static string Number(BigInteger amount) => GameController._Instance.GetNumber(amount.ToString());

    [Fact]
    public void ComingBackAfterAnHourOpensTheClockPanelAndTheRewardPaysThreeTimes()
    {
        Start();
        Earn(100);
        BigInteger perSec = LinesCalculator._Instance.earningPerSec;
        ComeBackAfter(1);
        Assert.True(Active(W + "TimePanel"));
        BigInteger offline = PowerUpsHandler._Instance.timeMoney;
        // Offline pay is earningPerSec times the seconds away. One hour gives at least 3600 s,
        // plus up to 5 s for the restart.
        Assert.True(offline >= perSec * 3600 && offline <= perSec * 3605);
        Assert.Equal(new BigInteger(100) + offline, Money);
        Assert.Equal("$0", Text(W + "TimePanel/Earning"));
        Assert.False(Find(W + "TimePanel/OkButton").GetComponent<Button>().interactable);
        // The panel counts its earning text up from $0 and keeps OK disabled until that count
        // finishes, which takes under 3.5 s.
        Frames(3.5f);
        Assert.Equal(Number(offline), Text(W + "TimePanel/Earning"));
        Assert.True(Find(W + "TimePanel/OkButton").GetComponent<Button>().interactable);
        Assert.Equal(Number(offline * 3), Text(W + "TimePanel/RewardButton/Text"));

        Click(W + "TimePanel/RewardButton");
        Frames(0.1f);
        Assert.False(Active(W + "TimePanel"));
        // The reward pays three times the offline amount in total: the single amount is already
        // credited, so only two more are added at the click.
        Assert.Equal(new BigInteger(100) + offline * 3, Money);
        Assert.Equal(Number(offline * 3), Text(W + "RVBonusPanel/Amount"));
        Assert.Equal("Offline Earning", Text(W + "RVBonusPanel/Title"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(false, false, 0.45, 0)]       // under 30 minutes: nothing
    [InlineData(false, false, 60, 172800)]    // old panel: 48-hour cap
    [InlineData(true, false, 1, 3600)]        // new panel, under 2 hours: every second
    [InlineData(true, false, 4, 7200)]        // without the manager: 2-hour cap
    [InlineData(true, true, 4, 14400)]        // with it: every second
    [InlineData(true, true, 12, 36000)]       // with it: 10-hour cap
    public void OfflineEarningsFollowTheCaps(bool managerTest, bool managerBought, double hours, int paidSeconds)
    {
        // Cases: under 30 minutes pays nothing, the old panel caps at 48 h, and the new panel pays
        // every second up to 2 h without the manager and up to 10 h with it.
        Start();
        Earn(100);
        GameMaster.manager = managerBought;
        BigInteger perSec = LinesCalculator._Instance.earningPerSec;
        ComeBackAfter(hours, (ab, ab3, gp) => ab.manager = managerTest);
        BigInteger credited = Money - new BigInteger(100);
        int slack = paidSeconds >= hours * 3600 ? 5 : 0; // uncapped: the seconds the restart takes
        Assert.True(credited >= perSec * paidSeconds && credited <= perSec * (paidSeconds + slack), "credited " + credited);
        // The old time panel shows when the manager variant is off, the new one when it is on, and
        // neither shows when nothing was paid.
        Assert.Equal(paidSeconds > 0 && !managerTest, Active(W + "TimePanel"));
        Assert.Equal(paidSeconds > 0 && managerTest, Active(W + "TimePanelNew"));
        if (managerTest)
        {
            Assert.Equal(Number(credited), Text(W + "TimePanelNew/Earning"));
        }
    }

    [Fact]
    public void NewPanelRewardAddsThreeTimesAndTheBoughtManagerLiftsTheCapOnReturn()
    {
        Start();
        Earn(100);
        BigInteger perSec = LinesCalculator._Instance.earningPerSec;
        ComeBackAfter(4, (ab, ab3, gp) => ab.manager = true);
        // Four hours away without the manager pays the 2-hour cap of 7200 s.
        BigInteger capped = perSec * 7200;
        Assert.Equal(new BigInteger(100) + capped, Money);

        Click(W + "TimePanelNew/ManagerButton");
        StoreStandIn.GrantForTest("offline_manager");
        Click(W + "ManagerPanel/BuyButton");
        Frames(0.2f);
        Assert.True(GameMaster.manager);
        Assert.False(Active(W + "ManagerPanel"));
        Assert.False(Active(W + "TimePanelNew/ManagerButton"));
        Click(W + "TimePanelNew/RewardButton");
        Frames(0.1f);
        // Worked balance: 100 + capped from the return + 3 × capped from the reward = 100 + 4 ×
        // capped.
        Assert.Equal(new BigInteger(100) + capped * 4, Money);
        Assert.Equal(Number(capped * 3), Text(W + "RVBonusPanel/Amount"));
        Click(W + "RVBonusPanel/OkButton");
        // Losing and regaining focus also credits offline time. With the manager now bought, 4 h
        // pays all 14400 s, and collecting adds nothing further.
        Player.Run("focus false", null);
        GameMaster.currentTime = DateTime.Now.AddHours(-4);
        BigInteger before = Money;
        Player.Run("focus true", null);
        Assert.True(Active(W + "TimePanelNew"));
        BigInteger credited = Money - before;
        Assert.True(credited >= perSec * 14400 && credited <= perSec * 14402, "credited " + credited);
        Click(W + "TimePanelNew/CollectButton");
        Assert.False(Active(W + "TimePanelNew"));
        Assert.Equal(before + credited, Money);
    }
}
