/*
 * Drives the game scene through the Harness helpers to check row shooting, upgrade prices and
 * purchases, both upgrade panels, unlocking locked rows, level-ups and tutorial steps. Each test
 * calls Start to load a fresh scene, then sets money with Earn, presses the gun or clicks UI paths
 * built from Row0, Row1 and the constants below, advances time with Frames or RunUntil, and
 * asserts on GameMaster save fields, controller singletons and UI texts. Some tests write
 * GameMaster fields directly and then call CheckAllLines or StartChecking so the rows rebuild from
 * the changed save. Sharing the Engine collection keeps these tests from running in parallel with
 * the other engine tests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>Shooting, upgrades, unlocking rows, levels, through the game scene.</summary>
[Collection("Engine")]
public class PlayTests
{
    /// <summary>
    /// Row 0's gun object; pressing and releasing this path is how the tests touch-fire row 0.
    /// </summary>
    const string Gun = Row0 + "UnlockHolder/LineController";
    const string Buttons = Row0 + "UnlockHolder/Buttons/";
    const string Panel = "Canvas/Windows/UpgradePanel/";

    static BigInteger Money { get { return GameController._Instance.money; } }

    [Fact]
    public void UpgradedRowFiresByItselfPaysEachShotShowsTheHitAndReloads()
    {
        // Start leaves the player at $0. Earn(5) is exactly the level 1 rate price, so the click
        // spends everything and money must read 0 afterwards.
        Start();
        Earn(5);
        Click(Buttons + "RateButton");
        Assert.Equal(new BigInteger(0), Money);

        LineController row = Line(0).lineControll;
        // Raising the rate level makes row 0 fire with no touch; waiting up to 15 s for reloading
        // to turn true means the first magazine was fired automatically.
        Assert.True(RunUntil(() => row.reloading, 15));
        // Six shots of $5 each (target multiplier 1 or 2) before the magazine reloads.
        Assert.True(Money >= new BigInteger(30));
        Assert.Equal(GameMaster.money, Money.ToString());
        Assert.StartsWith("+$", Text(Gun + "/Targets/EarningText"));
        Assert.True(Find(Gun + "/ReloadHolder").activeSelf);
        // At least one target's explosion particle must have played, which shows that the hit is
        // displayed as well as paid.
        Assert.True(row.target.targets.Sum(t => t.explodeParticle.playCount) >= 1);
        // The reload holder must hide again once reloading ends, and reloading must finish within
        // 2 s.
        Assert.True(RunUntil(() => !row.reloading, 2));
        Assert.False(Find(Gun + "/ReloadHolder").activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TouchingFiresFasterAndAllShotMakesTheOtherRowsFire()
    {
        Start();
        // Opens row 1 by writing it straight into the save and giving it prestige level 1;
        // CheckAllLines then rebuilds the rows from that save.
        GameMaster.levelsInfo.Add(1, new LineClass());
        GameMaster.prestigeLevel[1] = 1;
        LinesCalculator._Instance.CheckAllLines();
        LineController row0 = Line(0).lineControll, row1 = Line(1).lineControll;
        // Rate level 1 rows don't fire by themselves; a touch fires at once, then every 0.39 s.
        Player.Run("press " + Gun, null);
        Frames(1);
        Assert.Equal(3, Line(0).lineControll.gun.gunShotParticle.playCount);
        Player.Run("release " + Gun, null);
        Frames(1);
        Assert.Equal(3, row0.gun.gunShotParticle.playCount);

        // With AllShot on, pressing row 0 flags row 1 as firing too, and releasing clears the flag
        // again.
        LinesCalculator._Instance.AllShot = true;
        Player.Run("press " + Gun, null);
        Assert.True(row1.allShot);
        Frames(1);
        Assert.True(row1.gun.gunShotParticle.playCount >= 2);
        Player.Run("release " + Gun, null);
        Assert.False(row1.allShot);
    }

    [Fact]
    public void EachShotPaysTargetMultiplierTimesDoubleCoinTimesEarning()
    {
        Start();
        LineController row = Line(0).lineControll;
        // Worked example: front target multiplier 3 × double-coin coefficient 2 × row 0's $5
        // earning = $30 for one touched shot, both in the balance and in the earning text.
        row.target.frontTarget.GetComponent<TargetObject>().multiplier = 3;
        LinesCalculator._Instance.coeficient = 2;
        Player.Run("press " + Gun, null);
        Frames(0.1f);
        Assert.Equal(new BigInteger(30), Money);
        Assert.Equal("+$30", Text(Gun + "/Targets/EarningText"));
    }

    [Fact]
    public void UpgradeButtonsSpendTheirPriceRaiseTheLevelAndStopAtOneHundred()
    {
        Start();
        Earn(100);
        Click(Buttons + "RateButton");
        Click(Buttons + "ReloadButton");
        Assert.Equal(new BigInteger(70), Money);
        Assert.Equal("LVL <size=130%><b>2", Text(Buttons + "RateButton/Level"));
        Assert.Equal("$22", Text(Buttons + "RateButton/Price"));
        Assert.Equal("$75", Text(Buttons + "ReloadButton/Price"));
        // $70 cannot cover the $250 level 1 earning price, so that button must be disabled.
        Assert.True(Find(Buttons + "EarningButton").GetComponent<Button>().interactable == false);

        Earn(1000000);
        Click(Buttons + "RateButton");
        // With enough money the x10 rate button appears; its label starts with "x10" and then the
        // price on a new line.
        Assert.True(Active(Buttons + "MultiRateButton"));
        Assert.StartsWith("x10\n$", Text(Buttons + "MultiRateButton/Text"));
        BigInteger before = Money, tenLevels = LinesCalculator._Instance.multiUpgradePrice;
        Click(Buttons + "MultiRateButton");
        Assert.Equal(13, GameMaster.levelsInfo[0].rateLevel);
        Assert.Equal(before - tenLevels, Money);

        GameMaster.levelsInfo[0].rateLevel = 99;
        // Writing rateLevel directly does not refresh the row, so StartChecking must run before
        // the next click or the buttons would still show level 1 state.
        Line(0).StartChecking();
        Click(Buttons + "RateButton");
        Assert.Equal(100, GameMaster.levelsInfo[0].rateLevel);
        Assert.Equal("MAX", Text(Buttons + "RateButton/Price"));
        before = Money;
        // At level 100, calling RateButton directly must neither charge money nor raise the level
        // beyond 100.
        Line(0).RateButton();
        Assert.Equal(before, Money);
        Assert.Equal(100, GameMaster.levelsInfo[0].rateLevel);
    }

    [Theory]
    [InlineData(1, 5, 25, 250)]
    [InlineData(3, 64, 175, 550)]
    public void PricesGrowWithTheLevel(int level, int rate, int reload, int earning)
    {
        Start();
        Assert.Equal(new BigInteger(rate), Line(0).CheckForRatePrice(level, false));
        Assert.Equal(new BigInteger(reload), Line(0).CheckForReloadPrice(level, false));
        Assert.Equal(new BigInteger(earning), Line(0).CheckForEarningPrice(level, false));
    }

    [Fact]
    public void UpgradePanelShowsTheGunBuysTheChosenLevelsAndPutsTheGunBack()
    {
        // Turns on the single upgrade button, the pop-up panel and multi-upgrade flags so that the
        // new upgrade panel is the one used.
        Start((ab, ab3, gp) => { ab.OneUpgradeButton = true; ab.popUpAndMainScreen = true; ab.multiUpgrade = true; });
        Earn(100000);
        Transform gun = Line(0).lineControll.gun.transform;
        Vector3 home = gun.localPosition;
        Click(Row0 + "UnlockHolder/UpgradeHolder/UpgradeButton");
        Assert.True(Active(Panel + "NewPanel"));
        Assert.Equal("Antique Gun", Text(Panel + "NewPanel/Name"));
        Assert.Equal(Find(Panel + "NewPanel/GunHolder").transform, gun.parent);

        Click(Panel + "NewPanel/Multi/x10");
        // Choosing x10 from level 1 previews level 11; the button text must equal the formatted
        // GetMultiRatePrice(10), and the purchase raises rate and earning levels together.
        Assert.Equal("level. 11", Text(Panel + "NewPanel/NextLevel"));
        BigInteger price = Line(0).GetMultiRatePrice(10);
        Assert.Equal(GameController._Instance.GetNumber(price.ToString()), Text(Panel + "NewPanel/UpgradeButton/Text"));
        Click(Panel + "NewPanel/UpgradeButton");
        Assert.Equal(11, GameMaster.levelsInfo[0].rateLevel);
        Assert.Equal(11, GameMaster.levelsInfo[0].earningLevel);
        Assert.Equal(new BigInteger(100000) - price, Money);

        // Max buys the levels and charges the price it showed, though money grew since.
        Click(Panel + "NewPanel/Multi/Max");
        int levels = Line(0).GetMultiRatePriceMax();
        BigInteger maxPrice = Line(0).GetMultiRatePrice(levels);
        Earn(10000000);
        Click(Panel + "NewPanel/UpgradeButton");
        Assert.Equal(11 + levels, GameMaster.levelsInfo[0].rateLevel);
        Assert.Equal(new BigInteger(10100000) - price - maxPrice, Money);

        Click(Panel + "NewPanel/XButton");
        Assert.False(Active("Canvas/Windows/UpgradePanel"));
        Assert.Equal(Find(Gun).transform, gun.parent);
        Assert.Equal(home, gun.localPosition);
        Assert.False(Line(0).upgradePanelOpen);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OldUpgradePanelBuysOneLevelAtTheRatePrice()
    {
        // Only the single upgrade button flag is set, which yields the old panel instead of the
        // new one.
        Start((ab, ab3, gp) => ab.OneUpgradeButton = true);
        Earn(5);
        Click(Row0 + "UnlockHolder/UpgradeHolder/UpgradeButton");
        Assert.Equal("Antique Gun\n<size=150%>Level 1", Text(Panel + "OldPanel/NameAndLevel"));
        Assert.Equal("$5", Text(Panel + "OldPanel/UpgradeButton/Text"));
        Click(Panel + "OldPanel/UpgradeButton");
        Assert.Equal(2, GameMaster.levelsInfo[0].rateLevel);
        Assert.Equal(2, GameMaster.levelsInfo[0].earningLevel);
        // The old panel charges the $5 level 1 rate price, so Earn(5) leaves $0 and both rate and
        // earning levels become 2.
        Assert.Equal(new BigInteger(0), Money);
    }

    [Fact]
    public void LockedRowShowsItsLevelThenItsPriceAndIsBoughtWhenAffordable()
    {
        Start();
        // Before level 2 the locked row shows the level it needs; once GameMaster.level is 2 it
        // shows its $200 price instead.
        Assert.Equal("Level 2", Text(Row1 + "LockHolder/LockText"));
        GameMaster.level = 2;
        LinesCalculator._Instance.CheckAllLines();
        Assert.Equal("$200", Text(Row1 + "LockHolder/LockText"));
        Earn(199);
        Assert.False(Find(Row1 + "LockHolder/LockButton").GetComponent<Button>().interactable);
        // Calling BuyLine directly with $199 must leave row 1 out of the save, so the purchase
        // checks the balance itself and not only the button state.
        Line(1).BuyLine();
        Assert.False(GameMaster.levelsInfo.ContainsKey(1));

        Earn(1);
        Click(Row1 + "LockHolder/LockButton");
        Assert.True(GameMaster.levelsInfo.ContainsKey(1));
        Assert.Equal(new BigInteger(0), Money);
        Assert.True(Active(Row1 + "UnlockHolder"));
        Assert.False(Active(Row1 + "LockHolder"));
        // Opening row 1 raises the per-second total to $103, the same figure RowsTests derives for
        // rows 0 and 1.
        Assert.Equal("$103/s", Text("Canvas/TopPanelOld/PerSec"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(1, 200)]
    [InlineData(2, 45000)]
    [InlineData(3, 800000)]
    [InlineData(4, 10325000)]
    public void UnlockPricesRiseByRow(int line, long price)
    {
        Start();
        // Level 100 unlocks every row's price, so each unlockPrice can be read.
        GameMaster.level = 100;
        LinesCalculator._Instance.CheckAllLines();
        Assert.Equal(new BigInteger(price), Line(line).unlockPrice);
    }

    [Fact]
    public void EarningsFillTheLevelBarAndLevelUpPaysTheRewardAndOpensRows()
    {
        Start();
        Earn(40);
        // $40 fills half the bar, so level 1 needs $80 and the level-up button stays disabled
        // until that amount is reached.
        Assert.Equal(0.5f, Find("Canvas/TopPanelOld/LevelBar").GetComponent<Image>().fillAmount);
        Assert.False(Find("Canvas/TopPanelOld/LevelUpButton").GetComponent<Button>().interactable);
        Earn(40);
        Click("Canvas/TopPanelOld/LevelUpButton");
        Assert.Equal("$40", Text("Canvas/Windows/LevelUpPanel/OldButtons/ClaimButton/Text"));
        Assert.Equal("$80", Text("Canvas/Windows/LevelUpPanel/OldButtons/DoubleButton/Text"));

        Click("Canvas/Windows/LevelUpPanel/OldButtons/ClaimButton");
        Assert.False(Active("Canvas/Windows/LevelUpPanel"));
        Assert.Equal(2, GameMaster.level);
        Assert.Equal("2", Text("Canvas/TopPanelOld/Level"));
        // Worked balance: $80 earned + $40 claimed = $120. Level 2 then needs 160, and the bar
        // restarts at 0.
        Assert.Equal(new BigInteger(120), Money);
        Assert.Equal("160", GameMaster.amountToNextLevel);
        Assert.Equal(0f, Find("Canvas/TopPanelOld/LevelBar").GetComponent<Image>().fillAmount);
        Assert.Equal("$200", Text(Row1 + "LockHolder/LockText"));
        Assert.True(Active(Row1 + "LockHolder/LockButton"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DoubledLevelUpPaysTwiceAndKeepsWhatWasEarnedBeyondTheLevel()
    {
        Start();
        Earn(100);
        // Worked example with $100 earned: the level 1 reward of 40 doubled pays 80, money becomes
        // 100 + 80 = 180, and 100 − 80 = 20 carries over into levelCounter. At level 2 the
        // undoubled reward is also 80.
        Assert.Equal(new BigInteger(80), GameController._Instance.LevelUp(true, 2));
        Assert.Equal("20", GameMaster.levelCounter);
        Assert.Equal(new BigInteger(180), Money);
        Assert.Equal(new BigInteger(80), GameController._Instance.LevelUp(false, 1));
    }

    [Fact]
    public void TutorialStepsFollowTouchRateUpgradeAndBuyingTheSecondRow()
    {
        Start();
        // Tutorial step 0 shows Hint0. A touched shot advances to step 1, a rate upgrade to step
        // 2, and reaching level 2 with money for row 1 to step 3.
        Assert.True(Active("Canvas/Tutorial/Hint0"));
        Earn(5);
        Player.Run("press " + Gun, null);
        Frames(0.1f);
        Player.Run("release " + Gun, null);
        Assert.Equal(1, GameMaster.tutLevel);
        Assert.True(Active("Canvas/Tutorial/Hint1"));

        Click(Buttons + "RateButton");
        Assert.Equal(2, GameMaster.tutLevel);
        Assert.False(Active("Canvas/Tutorial/Hint1"));

        GameMaster.level = 2;
        LinesCalculator._Instance.CheckAllLines();
        Earn(1000);
        // One frame window lets the tutorial notice that row 1 is now affordable before its hint
        // is checked.
        Frames(0.1f);
        Assert.Equal(3, GameMaster.tutLevel);
        Assert.True(Active("Canvas/Tutorial/Hint3"));
        Click(Row1 + "LockHolder/LockButton");
        Assert.Equal(4, GameMaster.tutLevel);
        Assert.False(Active("Canvas/Tutorial/Hint3"));
    }
}
