/*
 * Checks the settings panel, store purchases and restore, the VIP subscription panel, rating
 * prompts, the policy link and an ad-wall callback, against StoreStandIn, TapticManager and
 * Application.openedURLs. Tests grant products through StoreStandIn, toggle the network through
 * GAME_NETWORK, click UI paths and wait on the loading panel with RunUntil before reading results.
 * Restart is used where a setting must be shown to persist in the save.
 */
using System;
using System.Linq;
using TapjoyUnity;
using TapticPlugin;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>Settings, purchases, rating, policy links, small callbacks.</summary>
[Collection("Engine")]
public class SettingsStoreTests
{
    const string Settings = "Canvas/Windows/SettingsPanel/";
    const string Sub = "Canvas/Windows/SubscriptionPanel/";
    const string Loading = "Canvas/Windows/LoadingPanel";
    const string Note = "Canvas/Windows/NotificationWindow/";
    const string Rating = "Canvas/Windows/RatingPanel/OldPanel/";
    const string Gun = Row0 + "UnlockHolder/LineController";
    /// <summary>
    /// Store page that the rate button must open; it is compared exactly with the recorded opened
    /// URLs.
    /// </summary>
    const string StorePage = "https://play.google.com/store/apps/details?id=com.example.gunidle&hl=en";

    /// <summary>
    /// Types text into a settings input field through the Player command.
    /// </summary>
    static void SetField(string name, string text) { Player.Run("type " + Settings + name + " " + text, null); }
    static Color Colour(string path) { return Find(path).GetComponent<Image>().color; }

    /// <summary>Touches row 0's gun for two seconds; a touched shot asks for a heavy taptic.</summary>
    static void TouchGun()
    {
        Player.Run("press " + Gun, Frames);
        Frames(2);
        Player.Run("release " + Gun, Frames);
    }

    [Fact]
    public void SettingsToggleVibrationEditColoursAndSwitchTheTopPanel()
    {
        Start();
        Click("Canvas/SettingsButton");
        // By default the VIP button shows, and restore and cheats stay hidden.
        Assert.True(Active(Settings + "VIPButton"));
        Assert.False(Active(Settings + "RestoreButton"));
        Assert.False(Active(Settings + "Cheats"));
        Assert.Equal("VibrateOn", Find(Settings + "VibrationButton/Icon").GetComponent<Image>().sprite.name);
        // The first colour field starts as row 0's colour in RGB hex.
        Assert.Equal(ColorUtility.ToHtmlStringRGB(Colour("Canvas/Lines/Line_Gun")), Find(Settings + "FirstColor").GetComponent<InputField>().text);

        Click(Settings + "VibrationButton");
        TouchGun();
        // With vibration off a touched shot makes no taptic call; after a restart the setting has
        // persisted, and turning it back on brings "Impact Heavy" calls.
        Assert.Empty(TapticManager.calls);

        Restart();
        Assert.False(GameMaster.vibration);
        Click("Canvas/SettingsButton");
        Assert.Equal("VibrateOff", Find(Settings + "VibrationButton/Icon").GetComponent<Image>().sprite.name);
        Click(Settings + "VibrationButton");
        TouchGun();
        Assert.Contains("Impact Heavy", TapticManager.calls);

        Click(Settings + "SwitchTopPanel");
        Assert.False(Active("Canvas/TopPanelOld"));
        Assert.False(Find("Canvas/TopPanelNew/LevelUpButton").GetComponent<Button>().interactable);
        SetField("FirstColor", "FF8800");
        SetField("SecondColor", "0000FF");
        SetField("TopBarColor", "102030");
        Color oldBar = Colour("Canvas/TopPanelOld");
        Click(Settings + "ApplyColors");
        // Applied colours alternate by row, first colour on even rows and second on odd, while the
        // top-bar colour goes only to the new top panel.
        Assert.Equal(new[] { "FF8800", "0000FF", "FF8800", "0000FF", "FF8800" },
            LinesCalculator._Instance.lines.Select(l => ColorUtility.ToHtmlStringRGB(l.GetComponent<Image>().color)));
        Assert.Equal("102030", ColorUtility.ToHtmlStringRGB(Colour("Canvas/TopPanelNew")));
        Assert.Equal(oldBar, Colour("Canvas/TopPanelOld"));

        Earn(10000);
        Click(Row0 + "UnlockHolder/Buttons/RateButton");
        Earn(1000000);
        Click("Canvas/TopPanelNew/LevelUpButton");
        Click("Canvas/Windows/LevelUpPanel/OldButtons/ClaimButton");
        // After switching, money, level and per-second figures are shown on the new top panel.
        Assert.Equal(GameController._Instance.GetNumber(GameMaster.money), Text("Canvas/TopPanelNew/Money"));
        Assert.Equal("2", Text("Canvas/TopPanelNew/Level"));
        Assert.Equal(GameController._Instance.GetNumber(LinesCalculator._Instance.earningPerSec.ToString()) + "/s", Text("Canvas/TopPanelNew/PerSec"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SettingsShowRestoreAndCheatsButNotVipWhenTheirFlagsSaySo()
    {
        // Subscription off, manager on and the test flag on hide VIP and show restore and cheats.
        Start((ab, ab3, gp) => { ab.subscriptionIsActive = false; ab.manager = true; ab3.TEST_ON_OR_OFF = true; });
        Click("Canvas/SettingsButton");
        Assert.False(Active(Settings + "VIPButton"));
        Assert.True(Active(Settings + "RestoreButton"));
        Assert.True(Active(Settings + "Cheats"));
    }

    [Fact]
    public void UnpaidPurchaseLeavesThePlayerOutAndOnlyAPaidOneMakesThemVip()
    {
        bool purchased = false;
        Start();
        Purchaser.purchased += () => purchased = true;
        // Waits for the store price so that the detail text includes it.
        Assert.True(RunUntil(() => Purchaser._Instance.subPrice == "$4.99", 1));
        Click("Canvas/VIPEntry/VIPButton");
        Assert.Equal("Start", Text(Sub + "StartButton/Text"));
        Assert.Equal("3 days free trial, then $4.99 per week", Text(Sub + "Detail"));

        // Without a granted product the purchase ends after the loading panel with no VIP status
        // and no purchased event.
        Click(Sub + "StartButton");
        Assert.True(Active(Loading));
        Assert.True(RunUntil(() => !Active(Loading), 1));
        Assert.False(PurchaseHandler._Instance.IsVIPMember());
        Assert.False(purchased);
        Assert.Equal("3 days free trial, then $4.99 per week", Text(Sub + "Detail"));

        // Once the subscription is granted, the same flow through the settings VIP button makes
        // the player subscribed and changes the panel texts.
        StoreStandIn.GrantForTest(Purchaser._Instance.PRODUCT_SUB);
        Click("Canvas/SettingsButton");
        Click(Settings + "VIPButton");
        Assert.True(RunUntil(() => !Active(Loading), 1));
        Assert.True(purchased);
        Assert.True(PurchaseHandler._Instance.isSubscribed);
        Assert.Equal("Congrats!", Text(Sub + "StartButton/Text"));
        Assert.Equal("You are a VIP member", Text(Sub + "Detail"));
        Click(Sub + "CloseButton");
        Assert.True(Active("Canvas/VIPEntry/VIPBadge"));
        Assert.False(Active("Canvas/VIPEntry/VIPButton"));

        // Buying the granted manager product sets GameMaster.manager and closes the manager panel.
        StoreStandIn.GrantForTest(Purchaser._Instance.PRODUCT_MANAGER);
        WindowManager._Instance.ShowManagerPanel();
        Click("Canvas/Windows/ManagerPanel/BuyButton");
        Assert.True(RunUntil(() => GameMaster.manager, 1));
        Assert.False(Active("Canvas/Windows/ManagerPanel"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(true, "Start", "$4.99 per week")]
    [InlineData(false, "Congrats!", "You are a VIP member")]
    public void ProductsOwnedAtStartAreAppliedWhenTheStoreInitialises(bool freeTrial, string start, string detail)
    {
        bool initialised = false;
        Start((ab, ab3, gp) =>
        {
            // Granting before Start means the products are applied when the store finishes
            // initialising. A free trial counts as isFreeSub and not as isSubscribed.
            StoreStandIn.GrantForTest("vip_weekly", freeTrial);
            StoreStandIn.GrantForTest("offline_manager");
            Purchaser.OnInitEvent += () => initialised = true;
        });
        Assert.True(RunUntil(() => initialised, 1));
        Assert.Equal(freeTrial, PurchaseHandler._Instance.isFreeSub);
        Assert.Equal(!freeTrial, PurchaseHandler._Instance.isSubscribed);
        // Two products are granted, yet exactly one entry is expected in infos.
        Assert.Single(Purchaser._Instance.infos);
        Assert.True(GameMaster.manager);
        // Members watch no video: a rewarded choice pays at once.
        Find("Canvas/Windows/GiftPanel").SetActive(true);
        Click("Canvas/Windows/GiftPanel/TakeButton");
        // The gift pays its 80 at once, with no video, for a member.
        Assert.Equal("80", GameMaster.money);
        Click("Canvas/VIPEntry/VIPButton");
        Assert.Equal(start, Text(Sub + "StartButton/Text"));
        Assert.Equal(detail, Text(Sub + "Detail"));
    }

    /// <summary>
    /// Restore from the subscription panel (SetButton keeps its button hidden, so it is called): the
    /// loading panel shows until the answer, then NotificationWindow the result (its alert modes).
    /// </summary>
    [Theory]
    [InlineData("none", false, "Restore Failed", "Please check your connection")]
    [InlineData(null, false, "Restore Failed", "Please check your connection")]
    [InlineData(null, true, "Restore Done", "Subscription successfully restored.")]
    public void RestoreShowsItsResult(string network, bool owned, string title, string body)
    {
        Start();
        // Waits until the store has a subscription price, so restore runs against an initialised
        // store.
        Assert.True(RunUntil(() => Purchaser._Instance.subPrice != "", 1));
        Environment.SetEnvironmentVariable("GAME_NETWORK", network);
        if (owned)
            StoreStandIn.GrantForTest(Purchaser._Instance.PRODUCT_SUB);
        Click("Canvas/VIPEntry/VIPButton");
        Find(Sub.TrimEnd('/')).GetComponent<SubscriptionClass>().RestoreButton();
        Assert.True(Active(Loading));
        Assert.True(RunUntil(() => !Active(Loading), 1));
        Assert.True(Active(Note.TrimEnd('/')));
        Assert.Equal(title, Text(Note + "Title"));
        Assert.StartsWith(body, Text(Note + "Body"));
        Assert.Equal(owned, PurchaseHandler._Instance.IsVIPMember());
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);
    }

    [Fact]
    public void RatingAsksTwiceAsLevelsAreReachedThenOpensTheStorePage()
    {
        Start((ab, ab3, gp) => gp.time_delay_before_rating_popup_can_appear = 0);
        Earn(1000000000);
        for (int i = 0; i < 2; i++)
        {
            Click("Canvas/TopPanelOld/LevelUpButton");
            Click("Canvas/Windows/LevelUpPanel/OldButtons/ClaimButton");
        }
        // Two claims from level 1 reach level 3, where the first question shows.
        Assert.Equal(3, GameMaster.level);
        Assert.True(Active(Rating + "Question"));
        Assert.Equal("Do you like Gun Idle?", Text(Rating + "Question"));
        Click(Rating + "LaterButton");

        // Moving the last question 25 h back lets the second question appear two levels later.
        GameMaster.lastRateQuestion = DateTime.Now.AddHours(-25);
        for (int i = 0; i < 2; i++)
        {
            Click("Canvas/TopPanelOld/LevelUpButton");
            Click("Canvas/Windows/LevelUpPanel/OldButtons/ClaimButton");
        }
        Assert.Equal("Do you want to rate it 5 stars?", Text(Rating + "Question"));
        Click(Rating + "RateButton");
        Assert.Equal(StorePage, Application.openedURLs.Single());
        Assert.True(GameMaster.isRated);
        Assert.False(Active("Canvas/Windows/RatingPanel"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Stages (scene: level 3, then 5 and 8, 24 h apart; the two questions are shown above): "store" or nothing.</summary>
    [Theory]
    [InlineData(0, 2, 0, 0, false, false, "")]
    [InlineData(0, 3, 0, 30, false, false, "")]
    [InlineData(0, 3, 0, 0, true, false, "")]
    [InlineData(0, 3, 0, 0, false, true, "")]
    [InlineData(1, 5, 23.9, 0, false, false, "")]
    [InlineData(1, 4, 48, 0, false, false, "")]
    [InlineData(2, 7, 48, 0, false, false, "")]
    [InlineData(2, 8, 23.9, 0, false, false, "")]
    [InlineData(2, 8, 24.1, 0, false, false, "store")]
    public void RatingStagesByLevelHoursAndDelay(int count, int level, double hoursAgo, float delay, bool offline, bool rated, string expected)
    {
        Start((ab, ab3, gp) => gp.time_delay_before_rating_popup_can_appear = delay);
        GameMaster.rateQuestionCount = count;
        GameMaster.level = level;
        GameMaster.isRated = rated;
        GameMaster.lastRateQuestion = DateTime.Now.AddHours(-hoursAgo);
        if (offline)
            Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
        // Called directly, so the panel never shows here; only the store opening and the count and
        // rated flags are checked.
        RatingManager._Instance.CheckRating();
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);

        Assert.False(Active("Canvas/Windows/RatingPanel"));
        Assert.Equal(expected == "store" ? new[] { StorePage } : new string[0], Application.openedURLs);
        Assert.Equal(expected == "" ? count : count + 1, GameMaster.rateQuestionCount);
        Assert.Equal(rated || expected == "store", GameMaster.isRated);
    }

    [Fact]
    public void ClickOnThePolicyLinkOpensItsUrl()
    {
        Start();
        Click("Canvas/VIPEntry/VIPButton");
        TMPro.TMP_Text policy = Find(Sub + "Policy").GetComponent<TMPro.TMP_Text>();
        // Finds which text line starts with the policy label and clicks 25 units in and 5 below
        // that line's top.
        int line = Array.FindIndex(policy.textInfo.characters.Split('\n'), l => l.StartsWith("Privacy policy"));
        Vector3 origin = policy.transform.position;
        Click(FormattableString.Invariant($"{Sub}Policy {origin.x + 25} {origin.y - line * TMPro.TMP_Text.LineHeight - 5}"));
        // The second click, on the first text line, must open nothing, since only one URL is
        // expected.
        Click(FormattableString.Invariant($"{Sub}Policy {origin.x + 25} {origin.y - 5}"));
        Assert.Equal(new[] { "http://www.studio.example/en/privacy_policy" }, Application.openedURLs);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TapjoyGetsNoAdWallUserId()
    {
        Assert.Equal("", new TapjoyCallbacksSample().GetFyberUserId());
    }
}
