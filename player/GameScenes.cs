using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using belnoVex;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using static Build;

/// <summary>
/// The game's two scenes built in code: 0 is the splash (SDK bundle, Facebook, GDPR, splash) and
/// 1 is the game. Buttons are wired to the handlers the scripts offer, as the scenes would be.
/// </summary>
public static class GameScenes
{
    /// <summary>Gun touch handlers by object: press and release.</summary>
    public static readonly Dictionary<GameObject, (Action press, Action release)> Touchables = new Dictionary<GameObject, (Action, Action)>();

    /// <summary>Called with the A/B test objects before the game scene wakes, to pick a variant.</summary>
    public static Action<ABTest_Save, ABTest_3_Save, GPJSON> Variant;

    static readonly (string name, int bullets)[] Guns =
    {
        ("Antique Gun", 6), ("Double Action Revolver", 6), ("Camera", 10), ("Robot", 12), ("Crossbow", 4),
    };

    public static void Register()
    {
        Touchables.Clear();
        SceneManager.RegisterBuilder(0, BuildSplash);
        SceneManager.RegisterBuilder(1, BuildGame);
    }

    static void BuildSplash()
    {
        SDKBundleManager sdk = Add<SDKBundleManager>("SDKBundle");
        sdk.interstitialUnits = new[] { "interstitial-unit" };
        sdk.bannerUnits = new[] { "banner-unit" };
        sdk.rewardedVideoUnits = new[] { "rewarded-video-unit" };
        sdk.networksTest = true; // the cheats' networks test panel shows MoPubTestPopup's units, so they are loaded too
        Add<FBManager>("FBManager");

        GameObject canvas = Obj("SplashCanvas");
        Add<SplashManager>("Splash", canvas);
        GDPR gdpr = Add<GDPR>("GDPR", canvas);
        GameObject panel = Obj("GDPRPanel", gdpr.gameObject, false);
        gdpr.GDPRPanel = panel;
        gdpr.GDPRTitle = Text("Title", panel);
        gdpr.GDPRBody = Text("Body", panel);
        gdpr.GDPRLink = Text("Link", panel);
        Button("LinkButton", panel, gdpr.OpenURL);
        Button("AcceptButton", panel, gdpr.CloseGDPR);
    }

    static void BuildGame()
    {
        Obj("Main Camera").AddComponent<Camera>();
        Add<GameMaster>("GameMaster");
        GameObject managers = Obj("Managers");
        ABTest_Save ab = managers.AddComponent<ABTest_Save>();
        ab.subscriptionIsActive = true;
        ABTest_3_Save ab3 = managers.AddComponent<ABTest_3_Save>();
        GPJSON gp = managers.AddComponent<GPJSON>();
        gp.time_delay_before_rating_popup_can_appear = 30;
        gp.display_1_when_user_reaches_level = 3;
        gp.display_2_when_user_reaches_level = 5;
        gp.display_3_when_user_reaches_level = 8;
        gp.hours_frequency = 24;
        ApplyRemoteConfig(ab, ab3, gp);
        Variant?.Invoke(ab, ab3, gp);
        managers.AddComponent<AdvertisementManager>();
        managers.AddComponent<VibrationManager>();
        managers.AddComponent<PurchaseHandler>();
        Purchaser purchaser = managers.AddComponent<Purchaser>();
        GameController game = managers.AddComponent<GameController>();
        WindowManager windows = managers.AddComponent<WindowManager>();
        PowerUpsHandler powerUps = managers.AddComponent<PowerUpsHandler>();
        RatingManager rating = managers.AddComponent<RatingManager>();
        Tutorial tutorial = managers.AddComponent<Tutorial>();

        GameObject canvas = Obj("Canvas");
        SettingController settings = BuildTopPanels(canvas, game);
        List<LineManager> rows = Guns.Select(g => BuildRow(g.name, g.bullets)).ToList();
        BuildLines(canvas, rows, settings.perSecTextOld);
        BuildPowerUps(canvas, powerUps, windows);
        GameObject windowRoot = Obj("Windows", canvas);
        windows.windowBottom = Obj("WindowBottom", canvas).transform;
        BuildWindows(windowRoot, windows, powerUps, game, rating, purchaser);
        BuildSettings(windowRoot, settings, purchaser);
        BuildSubscription(windowRoot, canvas);
        BuildTutorial(canvas, tutorial);
        BuildCrossPromotion(canvas);
        game.flameParticle = Prefab("Flame", g => g.AddComponent<ParticleSystem>());
        game.linePrestiges = Prefab("LinePrestiges", g => { for (int i = 0; i < 3; i++) Obj("Star" + i, g); });
    }

    /// <summary>
    /// The remote A/B configuration: the setting GAME_AB_CONFIG names a JSON file whose keys are public
    /// fields of ABTest_Save, ABTest_3_Save and GPJSON. Without it the scene's values stay.
    /// </summary>
    static void ApplyRemoteConfig(params MonoBehaviour[] targets)
    {
        string path = Environment.GetEnvironmentVariable("GAME_AB_CONFIG");
        if (string.IsNullOrEmpty(path))
            return;
        foreach (JProperty p in JObject.Parse(File.ReadAllText(path)).Properties())
        {
            var (target, field) = targets.Select(t => (t, t.GetType().GetField(p.Name, BindingFlags.Public | BindingFlags.Instance)))
                .FirstOrDefault(m => m.Item2 != null);
            if (field == null)
                Console.WriteLine("GAME_AB_CONFIG: no parameter " + p.Name);
            else
                field.SetValue(target, p.Value.ToObject(field.FieldType));
        }
    }

    static GameObject Prefab(string name, Action<GameObject> fill)
    {
        GameObject prefab = Obj(name);
        fill(prefab);
        EngineLoop.MakePrefab(prefab);
        return prefab;
    }

    static SettingController BuildTopPanels(GameObject canvas, GameController game)
    {
        SettingController settings = Add<SettingController>("SettingsPanel", null, false);
        GameObject old = Obj("TopPanelOld", canvas);
        settings.topPanelOld = old;
        settings.topBGOld = old.AddComponent<Image>();
        settings.topBGMoneyOld = Image("MoneyBG", old);
        settings.mainTextOld = game.mainMoneyTxt = Text("Money", old);
        settings.perSecTextOld = Text("PerSec", old);
        settings.levelTextOld = game.levelTxt = Text("Level", old);
        settings.levelBarOld = game.levelBar = Image("LevelBar", old);
        settings.levelUpBtnOld = game.levelUpBtn = Button("LevelUpButton", old, () => WindowManager._Instance.ShowLevelUpPanel());

        GameObject neu = Obj("TopPanelNew", canvas, false);
        settings.topPanelNew = neu;
        settings.topBGNew = neu.AddComponent<Image>();
        settings.mainTextNew = Text("Money", neu);
        settings.perSecTextNew = Text("PerSec", neu);
        settings.levelTextNew = Text("Level", neu);
        settings.levelBarNew = Image("LevelBar", neu);
        settings.levelUpBtnNew = Button("LevelUpButton", neu, () => WindowManager._Instance.ShowLevelUpPanel());
        settings.levelUpBtnNew.interactable = false; // as the old one is shown: until GameController's texts enable it
        return settings;
    }

    static LineManager BuildRow(string gunName, int bullets)
    {
        GameObject row = Obj("Line_" + gunName.Split(' ').Last());
        row.AddComponent<Image>();
        LineManager lm = row.AddComponent<LineManager>();
        lm.checker = row.AddComponent<SpriteRenderer>();

        lm.lockHolder = Obj("LockHolder", row);
        lm.lockBtn = Button("LockButton", lm.lockHolder, lm.BuyLine);
        lm.lockText = WorldText("LockText", lm.lockHolder);

        lm.unLockHolder = Obj("UnlockHolder", row);
        LineController lc = Add<LineController>("LineController", lm.unLockHolder);
        lm.lineControll = lc;
        lc.lManager = lm;
        lc.gameObject.AddComponent<BoxCollider2D>();
        Touchables[lc.gameObject] = (lc.OnTouchGun, lc.OnReleaseGun);
        WorldText("GunName", lc.gameObject, gunName);
        lc.bulletsParticle = Particles("Bullets", lc.gameObject);
        if (gunName == "Robot")
        {
            lc.isDoubleGun = true;
            lc.doubleGun = new List<Gun> { BuildGun("Gun1", lc.gameObject, bullets), BuildGun("Gun2", lc.gameObject, bullets) };
        }
        else
        {
            lc.gun = BuildGun("Gun", lc.gameObject, bullets);
        }
        lc.target = BuildTargets(lc.gameObject);
        lc.reloadHolder = Obj("ReloadHolder", lc.gameObject, false);
        lc.reloadBar = Image("ReloadBar", lc.reloadHolder).gameObject;

        lm.threeButtonsHolder = Obj("Buttons", lm.unLockHolder);
        lm.rateBtn = UpgradeButton("RateButton", lm.threeButtonsHolder, () => lm.RateButton(), out lm.rateTxt, out lm.ratingButtonLevelTxt);
        lm.reloadBtn = UpgradeButton("ReloadButton", lm.threeButtonsHolder, () => lm.ReloadButton(), out lm.reloadTxt, out lm.reloadingButtonLevelTxt);
        lm.priceBtn = UpgradeButton("EarningButton", lm.threeButtonsHolder, () => lm.EarningButton(), out lm.priceTxt, out lm.earningButtonLevelTxt);
        lm.multiRateBtn = Button("MultiRateButton", lm.threeButtonsHolder, lm.MultiRateButton, false);
        lm.multiRateTxt = Text("Text", lm.multiRateBtn.gameObject);
        lm.multiReloadBtn = Button("MultiReloadButton", lm.threeButtonsHolder, lm.MultiReloadButton, false);
        lm.multiReloadTxt = Text("Text", lm.multiReloadBtn.gameObject);
        lm.multiPriceBtn = Button("MultiEarningButton", lm.threeButtonsHolder, lm.MultiEarningButton, false);
        lm.multiPriceTxt = Text("Text", lm.multiPriceBtn.gameObject);

        lm.upgradeBtnHolder = Obj("UpgradeHolder", lm.unLockHolder);
        lm.upgradeBtn = Button("UpgradeButton", lm.upgradeBtnHolder, lm.ShowUpgradePanel);
        Obj("Complete", lm.upgradeBtn.gameObject);
        Text("Label", lm.upgradeBtn.gameObject, "UPGRADE");
        Obj("Arrow", lm.upgradeBtn.gameObject);
        return lm;
    }

    static Button UpgradeButton(string name, GameObject parent, UnityEngine.Events.UnityAction onClick, out TextMeshProUGUI price, out TextMeshProUGUI level)
    {
        Button b = Button(name, parent, onClick);
        price = Text("Price", b.gameObject);
        level = Text("Level", b.gameObject);
        return b;
    }

    /// <summary>A gun whose parts recoil, slide, punch and flash on each shot.</summary>
    static Gun BuildGun(string name, GameObject parent, int bullets)
    {
        Gun gun = Add<Gun>(name, parent);
        gun.bulletCount = bullets;
        gun.gunShotParticle = Particles("ShotParticle", gun.gameObject);
        gun.bulletParticle = Particles("BulletParticle", gun.gameObject);
        RotatorScript body = Add<RotatorScript>("Body", gun.gameObject);
        body.gameObject.AddComponent<SpriteRenderer>();
        body.rotMeasure = 10;
        body.speed = 0.1f;
        GalanScript slide = Add<GalanScript>("Slide", body.gameObject);
        slide.endPos = new Vector2(-10, 0);
        slide.speed = 0.05f;
        slide.iterationCount = 2;
        ScaleScript muzzle = Add<ScaleScript>("Muzzle", gun.gameObject);
        muzzle.startScale = Vector3.one;
        muzzle.endScale = new Vector3(1.3f, 1.3f, 1);
        muzzle.speed = 0.1f;
        GameObject glow = Obj("Glow", gun.gameObject);
        glow.AddComponent<SpriteRenderer>();
        ColorScript flash = glow.AddComponent<ColorScript>();
        flash.startColor = Color.white;
        flash.endColor = new Color(1, 0.8f, 0.2f);
        flash.speed = 0.05f;
        flash.iterationCount = 2;
        gun.gunAnims = new List<AnimationClass> { body, slide, muzzle, flash };
        if (parent.transform.Find("GunName").GetComponent<TextMeshPro>().text == "Crossbow")
        {
            CrossBowScript bow = body.gameObject.AddComponent<CrossBowScript>();
            bow.lr = body.gameObject.AddComponent<LineRenderer>();
            bow.topHolder = Obj("Top", body.gameObject).transform;
            bow.topHolder.localPosition = new Vector3(0, 20);
            bow.middleHolder = slide.transform;
            bow.bottomHolder = Obj("Bottom", body.gameObject).transform;
            bow.bottomHolder.localPosition = new Vector3(0, -20);
        }
        return gun;
    }

    static TartgetsClass BuildTargets(GameObject parent)
    {
        TartgetsClass targets = Add<TartgetsClass>("Targets", parent);
        targets.vipSprite = Sprite("TargetVIP");
        targets.targets = new List<TargetObject>();
        int[] multipliers = { 1, 2 };
        int[] weights = { 3, 1 };
        for (int i = 0; i < 2; i++)
        {
            GameObject go = Obj("Target" + (i + 1), targets.gameObject);
            go.AddComponent<SpriteRenderer>().sprite = Sprite("Target" + (i + 1));
            TargetObject target = go.AddComponent<TargetObject>();
            target.targetNum = i;
            target.multiplier = multipliers[i];
            target.weight = weights[i];
            target.explodeParticle = Particles("Explode", go);
            targets.targets.Add(target);
        }
        targets.frontTarget = targets.targets[0].gameObject;
        targets.earningTxt = WorldText("EarningText", targets.gameObject);
        targets.earningAnim = targets.earningTxt.gameObject.AddComponent<EarningTextAnim>();
        return targets;
    }

    /// <summary>The rows sit under the lines panel after a spacer, listed top to bottom; the calculator reverses them.</summary>
    static void BuildLines(GameObject canvas, List<LineManager> rows, TextMeshProUGUI perSecTxt)
    {
        GameObject panel = Obj("Lines", canvas);
        panel.AddComponent<VerticalLayoutGroup>();
        Obj("Spacer", panel);
        rows.Reverse();
        foreach (LineManager row in rows)
            row.transform.SetParent(panel.transform, false);
        LinesCalculator lines = panel.AddComponent<LinesCalculator>();
        lines.lines = new List<LineManager>(rows);
        lines.orderOne = new List<LineManager> { rows[3], rows[4], rows[2], rows[1], rows[0] };
        lines.orderTwo = new List<LineManager> { rows[4], rows[2], rows[3], rows[0], rows[1] };
        lines.perSecTxt = perSecTxt;
        ColorUtility.TryParseHtmlString("#2E3A59", out lines.evenColor);
        ColorUtility.TryParseHtmlString("#3B4A70", out lines.oddColor);
        lines.randomUAButtonPrefab = Prefab("RandomUAButton", g => g.AddComponent<Button>());
        lines.allOneUAButtonPrefab = Prefab("AllOneUAButton", g => g.AddComponent<Button>());
    }

    static void BuildPowerUps(GameObject canvas, PowerUpsHandler p, WindowManager windows)
    {
        GameObject root = Obj("PowerUps", canvas);
        p.orthoSize = 5;
        p.doubleBtnSprite = Sprite("DoubleButton");
        p.doubleBtnNewSprite = Sprite("DoubleButtonNew");
        p.allShotSprite = Sprite("TargetAllShot");
        p.nuclearSprite = Sprite("TargetNuclear");
        p.noReloadSprite = Sprite("TargetNoReload");
        p.dollarSprite = Sprite("TargetDollar");
        p.furrySprite = Sprite("TargetFurry");
        p.defaultSprite = Sprite("TargetDefault");

        p.doubleHolder = Obj("DoubleHolder", root);
        p.old5MinBtn = Obj("Old5Min", p.doubleHolder);
        p.doubleBtn = Button("DoubleButton", p.old5MinBtn, Rewarded(() => PowerUpsHandler._Instance.StartDoubleCoin())).gameObject;
        p.dollarSign = Obj("DollarSign", p.doubleBtn);
        p.doubleTimer = Obj("DoubleTimer", p.old5MinBtn, false);
        p.doubleTimerTxt = Text("Text", p.doubleTimer);
        p.newDoubleHolder = Obj("NewDoubleHolder", root);
        p.new5MinBtn = Obj("New5Min", p.newDoubleHolder);
        p.newDoubleBtn = Button("DoubleButton", p.new5MinBtn, Rewarded(() => PowerUpsHandler._Instance.StartDoubleCoin())).gameObject;
        p.newDoubleTimer = Obj("DoubleTimer", p.new5MinBtn, false);
        p.newDoubleTimerTxt = Text("Text", p.newDoubleTimer);

        p.furryButton = OfferButton("FurryButton", root, () => windows.furryPanel);
        p.dollarButton = OfferButton("DollarButton", root, () => windows.giftPanel);
        p.noReloadButton = OfferButton("NoReloadButton", root, () => windows.noReloadPanel);
        p.allShotButton = OfferButton("AllShotButton", root, () => windows.allShotPanel);
        p.nuclearButton = OfferButton("NuclearButton", root, () => windows.nuclearPanel);
        p.furryShowTime = Timer("FurryTimer", root);
        p.noReloadShowTime = Timer("NoReloadTimer", root);
        p.allShotShowTime = Timer("AllShotTimer", root);
        p.nuclearShowTime = Timer("NuclearTimer", root);
        p.sparks = Particles("Sparks", root);
        p.redScreen = Obj("RedScreen", root, false);
    }

    /// <summary>An offer button: a tap hides it and opens its offer's window.</summary>
    static GameObject OfferButton(string name, GameObject parent, Func<GameObject> window)
    {
        Button b = Button(name, parent, null, false);
        PowerUpButton offer = b.gameObject.AddComponent<PowerUpButton>();
        offer.core = Obj("Core", b.gameObject);
        offer.fillImage = Image("Fill", b.gameObject);
        offer.videoButton = Obj("Video", b.gameObject);
        b.onClick.AddListener(offer.OnTap);
        b.onClick.AddListener(() => window().SetActive(true));
        return b.gameObject;
    }

    static PowerUpTimers Timer(string name, GameObject parent)
    {
        PowerUpTimers t = Add<PowerUpTimers>(name, parent, false);
        t.text = Text("Text", t.gameObject);
        t.fill = Image("Fill", t.gameObject);
        return t;
    }

    static GameObject Window(string name, GameObject parent)
    {
        return Obj(name, parent, false);
    }

    static void BuildWindows(GameObject root, WindowManager w, PowerUpsHandler p, GameController game, RatingManager rating, Purchaser purchaser)
    {
        w.upgradePanelNew = BuildUpgradePanel(root, w);

        OfflineIncentivice clock = Add<OfflineIncentivice>("TimePanel", root, false);
        w.timePanel = clock.gameObject;
        clock.longHandle = Obj("LongHandle", w.timePanel);
        clock.smallHandle = Obj("SmallHandle", w.timePanel);
        clock.earningTxt = Text("Earning", w.timePanel);
        clock.okButton = Button("OkButton", w.timePanel, () => p.GetTimeMoney(false));
        clock.normalBtnTxt = Text("Text", clock.okButton.gameObject);
        clock.rewardBtnTxt = Text("Text", Button("RewardButton", w.timePanel, Rewarded(() => p.GetTimeMoney(true))).gameObject);
        clock.VIPBtnTxt = Text("Text", Button("VIPButton", w.timePanel, Rewarded(() => p.GetTimeMoney(true))).gameObject);

        w.timePanelNew = Window("TimePanelNew", root);
        w.timeNewEarningTxt = Text("Earning", w.timePanelNew);
        w.timeNewRewardTxt = Text("Text", Button("RewardButton", w.timePanelNew, Rewarded(() => p.GetTimeMoneyNew(true))).gameObject);
        Button("CollectButton", w.timePanelNew, () => p.GetTimeMoneyNew(false));
        w.managerBtn = Button("ManagerButton", w.timePanelNew, w.ShowManagerPanel).gameObject;

        w.managerPanel = Window("ManagerPanel", root);
        Button("BuyButton", w.managerPanel, purchaser.BuyManager);
        Button("CloseButton", w.managerPanel, w.CloseManagerPanel);

        LevelUpScript levelUp = Add<LevelUpScript>("LevelUpPanel", root, false);
        w.levelUpPanel = levelUp.gameObject;
        w.levelUpScript = levelUp;
        ScaleOnEnable pop = levelUp.gameObject.AddComponent<ScaleOnEnable>();
        pop.startScale = Vector3.zero;
        pop.endScale = Vector3.one;
        pop.playTime = 0.4f;
        levelUp.oldButtons = Obj("OldButtons", w.levelUpPanel);
        levelUp.normalBtnTxt = Text("Text", Button("ClaimButton", levelUp.oldButtons, () => game.ClaimLevelUp(1)).gameObject);
        levelUp.dblBtn = Button("DoubleButton", levelUp.oldButtons, Rewarded(() => game.ClaimLevelUp(2)));
        levelUp.rewardBtnTxt = Text("Text", levelUp.dblBtn.gameObject);
        levelUp.shine = Obj("Shine", levelUp.dblBtn.gameObject);
        levelUp.newButtons = Obj("NewButtons", w.levelUpPanel);
        levelUp.VIPBtnTxt = Text("Text", Button("VIPButton", levelUp.newButtons, Rewarded(() => game.ClaimLevelUp(2))).gameObject);

        w.furryPanel = OfferWindow("FurryPanel", root, () => p.FurryMode(false), () => p.FurryMode(true), w.CloseFurryPanel);
        w.noReloadPanel = OfferWindow("NoReloadPanel", root, () => p.NoReload(false), () => p.NoReload(true), w.CloseNoReloadPanel);
        w.allShotPanel = OfferWindow("AllShotPanel", root, () => p.AllShot(false), () => p.AllShot(true), w.CloseAllShotPanel);
        w.nuclearPanel = OfferWindow("NuclearPanel", root, () => p.Nucleared(false), () => p.Nucleared(true), w.CloseNuclearPanel);
        w.giftPanel = Window("GiftPanel", root);
        Button("TakeButton", w.giftPanel, Rewarded(p.GiveGift));
        Button("CloseButton", w.giftPanel, w.CloseGiftPanel);

        w.rvBonusPanel = Window("RVBonusPanel", root);
        w.rvBonusTitleTxt = Text("Title", w.rvBonusPanel);
        w.rvBonusAmountTxt = Text("Amount", w.rvBonusPanel);
        Button("OkButton", w.rvBonusPanel, w.CloseRVBonus);

        w.dailyFFPanel = Window("DailyFFPanel", root);
        Button("TakeButton", w.dailyFFPanel, () => p.Nucleared(true));
        Button("CloseButton", w.dailyFFPanel, w.CloseDailyFF);

        w.ratingPanel = Window("RatingPanel", root);
        rating.oldPanel = Obj("OldPanel", w.ratingPanel);
        rating.rateUsTxt = Text("Question", rating.oldPanel);
        Button("RateButton", rating.oldPanel, rating.RateGame);
        Button("LaterButton", rating.oldPanel, w.CloseRating);
        rating.newPanel = Obj("NewPanel", w.ratingPanel);
        rating.rateUsNewTxt = Text("Question", rating.newPanel);
        Button("RateButton", rating.newPanel, rating.RateGame);
        Button("LaterButton", rating.newPanel, w.CloseRating);

        w.loadingPanel = Window("LoadingPanel", root);
        NotificationWindow note = Add<NotificationWindow>("NotificationWindow", root, false);
        note.titleText = Text("Title", note.gameObject);
        note.bodyText = Text("Body", note.gameObject);
        Button("OkButton", note.gameObject, () => note.gameObject.SetActive(false));
        purchaser.notificationWindow = note;
    }

    /// <summary>A rewarded choice: the reward is paid through AdvertisementManager once its video has given it.</summary>
    static UnityEngine.Events.UnityAction Rewarded(Action reward)
    {
        return () => AdvertisementManager._Instance.ShowRewarded(reward);
    }

    static GameObject OfferWindow(string name, GameObject root, UnityEngine.Events.UnityAction take, UnityEngine.Events.UnityAction takeDouble, UnityEngine.Events.UnityAction close)
    {
        GameObject panel = Window(name, root);
        Button("TakeButton", panel, take);
        Button("DoubleButton", panel, Rewarded(() => takeDouble()));
        Button("CloseButton", panel, close);
        return panel;
    }

    static UpgradePanel BuildUpgradePanel(GameObject root, WindowManager w)
    {
        UpgradePanel u = Add<UpgradePanel>("UpgradePanel", root, false);
        GameObject old = u.oldPanel = Obj("OldPanel", u.gameObject);
        u.upgradeBtn = Button("UpgradeButton", old, () => u.currentLM.UpgradeButton());
        u.upgradeBtnTxt = Text("Text", u.upgradeBtn.gameObject);
        u.resetBtn = ResetButton(old);
        u.resetInfoTxt = Text("ResetInfo", old);
        u.rateTxtNow = Text("RateNow", old);
        u.rateTxtNext = Text("RateNext", old);
        u.priceTxtNow = Text("EarningNow", old);
        u.priceTxtNext = Text("EarningNext", old);
        u.nameAndLevel = Text("NameAndLevel", old);
        u.prestigeHolder = Obj("Prestige", old);
        u.prestigeNumber = Text("Number", u.prestigeHolder);
        Button("CloseButton", old, w.CloseUpgradePanel);

        GameObject neu = u.newPanel = Obj("NewPanel", u.gameObject);
        u.upgradeBtnNew = Button("UpgradeButton", neu, u.UpgradePressed);
        u.upgradeBtnTxtNew = Text("Text", u.upgradeBtnNew.gameObject);
        u.resetBtnNew = ResetButton(neu);
        u.closeBtnNew = Button("CloseButton", neu, w.CloseUpgradePanel);
        u.xBtnNew = Button("XButton", neu, w.CloseUpgradePanel);
        u.nextLevelTxtNew = Text("NextLevel", neu);
        u.rateTxtNowNew = Text("RateNow", neu);
        u.rateTxtNextNew = Text("RateNext", neu);
        u.priceTxtNowNew = Text("EarningNow", neu);
        u.priceTxtNextNew = Text("EarningNext", neu);
        u.nameAndLevelNew = Text("Name", neu);
        u.levelNew = Text("Level", neu);
        u.prestigeHolderNew = Obj("Prestige", neu);
        u.prestigeNumberNew = Text("Number", u.prestigeHolderNew);
        u.offPrestiges = Enumerable.Range(0, 3).Select(i => Obj("Off" + i, u.prestigeHolderNew)).ToArray();
        u.onPrestiges = Enumerable.Range(0, 3).Select(i => Obj("On" + i, u.prestigeHolderNew)).ToArray();
        u.gunHolder = Obj("GunHolder", neu).transform;
        u.multiHolder = Obj("Multi", neu);
        u.onColor = Color.white;
        u.offColor = new Color(0.5f, 0.5f, 0.5f);
        string[] multis = { "x1", "x5", "x10", "Max" };
        u.buttons = new List<Image>();
        for (int i = 0; i < multis.Length; i++)
        {
            int model = i;
            u.buttons.Add(Button(multis[i], u.multiHolder, () => u.SetByMulti(model)).GetComponent<Image>());
        }
        return u;
    }

    /// <summary>The prestige reset button; its first grandchild marks the price for non-members.</summary>
    static Button ResetButton(GameObject parent)
    {
        Button b = Button("ResetButton", parent, null);
        Obj("AdIcon", Obj("Content", b.gameObject));
        return b;
    }

    static void BuildSettings(GameObject root, SettingController s, Purchaser purchaser)
    {
        GameObject panel = s.gameObject;
        panel.transform.SetParent(root.transform, false);
        s.vibrateOn = Sprite("VibrateOn");
        s.vibrateOff = Sprite("VibrateOff");
        s.onColor = Color.green;
        s.offColor = Color.red;
        Button vibration = Button("VibrationButton", panel, s.ToggleSetting);
        s.button = vibration.GetComponent<Image>();
        s.sp = Image("Icon", vibration.gameObject);
        s.first = Add<InputField>("FirstColor", panel);
        s.second = Add<InputField>("SecondColor", panel);
        s.topBar = Add<InputField>("TopBarColor", panel);
        s.topBarMoney = Add<InputField>("TopBarMoneyColor", panel);
        Button("ApplyColors", panel, s.ChangeColor);
        Button("SwitchTopPanel", panel, s.ChangeTopPanel);
        s.vipButton = Button("VIPButton", panel, s.BuySub).gameObject;
        s.restoreButton = Button("RestoreButton", panel, s.Restore).gameObject;
        Button("CloseButton", panel, () => panel.SetActive(false));

        s.cheats = Obj("Cheats", panel);
        GameObject testPanel = Window("NetworksTest", s.cheats);
        Button("OpenNetworksTest", s.cheats, () => testPanel.SetActive(true));
        MoPubTestPopup popup = testPanel.AddComponent<MoPubTestPopup>();
        popup.content = Obj("Content", testPanel).transform;
        popup.cellPrefab = Prefab("Cell", g =>
        {
            MoPubPopupCell cell = g.AddComponent<MoPubPopupCell>();
            Build.Set(cell, "adUnitName", Add<Text>("Name", g));
            Build.Set(cell, "testButton", Button("TestButton", g, cell.TestAd));
        }).GetComponent<MoPubPopupCell>();
        Button("SettingsButton", root.transform.parent.gameObject, () => panel.SetActive(true));
    }

    static void BuildSubscription(GameObject root, GameObject canvas)
    {
        SubscriptionClass sub = Add<SubscriptionClass>("SubscriptionPanel", root, false);
        GameObject panel = sub.gameObject;
        sub.startBtn = Button("StartButton", panel, sub.BuySubscription);
        sub.startTxt = Text("Text", sub.startBtn.gameObject);
        sub.restoreBtn = Button("RestoreButton", panel, sub.RestoreButton).gameObject;
        sub.detailTxt = Text("Detail", panel);
        sub.policyTxt = Text("Policy", panel);
        sub.policyTxt.gameObject.AddComponent<OpenHyperlinks>();

        Subscribe_Bazooka bazooka = Add<Subscribe_Bazooka>("Bazooka", panel);
        bazooka.gameObject.AddComponent<Animator>();
        bazooka.shootParticle = Particles("Shot", bazooka.gameObject);
        Subscribe_Kelashinkov kelash = Add<Subscribe_Kelashinkov>("Kelashinkov", panel);
        kelash.anim = kelash.gameObject.AddComponent<Animator>();
        kelash.shootParticle = Particles("Shot", kelash.gameObject);
        kelash.kelashHolder = Obj("Holder", kelash.gameObject);
        kelash.anim.states["reload"] = Clip(1f, false, (1f, "ReadyToShoot"));
        Subscribe_Laser laser = Add<Subscribe_Laser>("Laser", panel);
        laser.shootParticle = Particles("Shot", laser.gameObject);
        laser.hatParticle = Particles("Hat", laser.gameObject);
        laser.sprites = new List<Sprite> { Sprite("Hat1"), Sprite("Hat2") };
        laser.target = Image("Target", laser.gameObject);
        Animator laserAnim = laser.gameObject.AddComponent<Animator>();
        laserAnim.defaultState = "Laser_Shoot";
        laserAnim.states["Laser_Shoot"] = Clip(2f, true, (0.5f, "Shoot"), (0.8f, "HatParticle"));
        Subscribe_M60 m60 = Add<Subscribe_M60>("M60", panel);
        m60.gameObject.AddComponent<Animator>();
        m60.holder = Obj("Holder", m60.gameObject);
        m60.shootParticle = Particles("Shot", m60.gameObject);
        m60.bokehParticle = Particles("Bokeh", m60.gameObject);

        OldOrNewScript oldOrNew = Add<OldOrNewScript>("VIPEntry", canvas);
        oldOrNew.oldObj = Button("VIPButton", oldOrNew.gameObject, () => panel.SetActive(true)).gameObject;
        oldOrNew.newObj = Button("VIPButtonNew", oldOrNew.gameObject, () => panel.SetActive(true), false).gameObject;
        oldOrNew.subObj = Obj("VIPBadge", oldOrNew.gameObject, false);
        oldOrNew.oldPanel = Obj("OldPanel", oldOrNew.gameObject);
        oldOrNew.newPanel = Obj("NewPanel", oldOrNew.gameObject, false);
        oldOrNew.newOldObj = Obj("Offer", oldOrNew.newPanel);
        oldOrNew.newSubObj = Obj("Badge", oldOrNew.newPanel, false);
        Button("CloseButton", panel, () => { panel.SetActive(false); oldOrNew.ShowOldObj(); });
    }

    /// <summary>An animation clip with its events, as the scene's animation assets hold them.</summary>
    static AnimationClip Clip(float length, bool loop, params (float time, string function)[] events)
    {
        AnimationClip clip = new AnimationClip { length = length, isLooping = loop };
        clip.events.AddRange(events.Select(e => new AnimationEvent { time = e.time, functionName = e.function }));
        return clip;
    }

    static void BuildTutorial(GameObject canvas, Tutorial tutorial)
    {
        GameObject hints = Obj("Tutorial", canvas);
        string[] texts = { "Tap the gun to shoot faster", "Upgrade the fire rate", "", "Buy a new row" };
        tutorial.hints = texts.Select((t, i) => Text("Hint" + i, hints, t).gameObject).ToList();
        foreach (GameObject hint in tutorial.hints)
            hint.AddComponent<SineMovement>().measure = 10;
    }

    static void BuildCrossPromotion(GameObject canvas)
    {
        GPCManager sdk = Add<GPCManager>("GPC", canvas);
        sdk.promoTitle = "Try our new game";
        sdk.promoAppName = "Tower Rush";
        sdk.promoButton = "PLAY";
        sdk.promoVideoUrl = "promo/square.mp4";
        sdk.promoStoreUrl = "https://play.google.com/store/apps/details?id=com.example.towerrush";
        GPCP_Integration_Velvofen gpc = Add<GPCP_Integration_Velvofen>("GPCIntegration", canvas);
        gpc.crosspromo = sdk;
        gpc.squareGroup = Button("SquarePopup", canvas, null, false);
        gpc.squareTitle = Text("Title", gpc.squareGroup.gameObject);
        gpc.squareAppName = Text("AppName", gpc.squareGroup.gameObject);
        gpc.squareButton = Text("ButtonText", gpc.squareGroup.gameObject);
        gpc.squareVideo = Add<VideoPlayer>("Video", gpc.squareGroup.gameObject);
        gpc.squareVideo.gameObject.AddComponent<RawImage>();
        gpc.squareVideo.gameObject.AddComponent<AudioSource>();
        Button("CloseButton", gpc.squareGroup.gameObject, gpc.CloseSquareVideo);
        Button("GameStartPromo", canvas, gpc.ShowFullScreenVideo);
        Button("SquarePromo", canvas, gpc.OnSquareVideoCall);
    }
}
