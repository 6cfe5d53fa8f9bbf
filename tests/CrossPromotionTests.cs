/*
 * Runs the CrossPromotion kit against a campaign Server on a loopback port, and unit-tests
 * CPConfigManager's ad selection and capping directly. The constructor and Dispose give each test
 * an emptied data folder through GAME_DATA_PATH, a reset engine and no in-memory kit save.
 * StartServer picks a free port, can serve an edited copy of campaigns.json, and points
 * CAMPAIGN_SERVER at itself. The kit tests build a KitScene, step the engine until the expected
 * events arrive, then compare events, cached files, the server's request counts and CPData.save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using CampaignServer;
using CrossPromotion;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>The CrossPromotion kit against the campaign server stand-in on loopback.</summary>
[Collection("Engine")]
public class CrossPromotionTests : IDisposable
{
    /// <summary>
    /// Campaigns and assets that ship next to the test binary and are served unedited by default.
    /// </summary>
    static readonly string ShippedData = Path.Combine(AppContext.BaseDirectory, "data");
    // The kit fixes CPCachePath (under persistentDataPath) at its first use in the process, so every
    // test of this process gets the same temp dir, emptied before and removed after.
    static readonly string dataPath = Path.Combine(Path.GetTempPath(), "cp-test-" + Environment.ProcessId);
    /// <summary>
    /// Read at construction and restored in Dispose, so the folder change does not leak into other
    /// test classes.
    /// </summary>
    readonly string previousDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
    Server server;

    static string SaveFile => CPSaveSystem.CPCachePath + "CPData.save";

    public CrossPromotionTests()
    {
        // The path is shared within the process, so whatever an earlier test left behind is
        // removed first.
        if (Directory.Exists(dataPath))
            Directory.Delete(dataPath, true);
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        EngineLoop.Reset();
        // Fails early if the kit's cache path lies outside this temporary folder, which would make
        // the file checks read the wrong place.
        Assert.StartsWith(dataPath, CPSaveSystem.CPCachePath);
        // Drops any save the kit kept in memory from an earlier test, so each test loads from
        // disk.
        CPSaveSystem.savedData = null;
    }

    public void Dispose()
    {
        // Null for the selection tests, which never start a server.
        server?.Dispose();
        Environment.SetEnvironmentVariable("CAMPAIGN_SERVER", null);
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", previousDataPath);
        Directory.Delete(dataPath, true);
    }

    /// <summary>Starts the server stand-in on a free loopback port, with the shipped data or a changed copy of its campaigns.</summary>
    void StartServer(Action<JsonNode> changeCampaigns = null)
    {
        string dir = ShippedData;
        if (changeCampaigns != null)
        {
            JsonNode campaigns = JsonNode.Parse(File.ReadAllText(Path.Combine(ShippedData, "campaigns.json")));
            changeCampaigns(campaigns);
            dir = Directory.CreateDirectory(Path.Combine(dataPath, "server")).FullName;
            File.WriteAllText(Path.Combine(dir, "campaigns.json"), campaigns.ToJsonString());
            // The edited copy links to the shipped assets instead of copying them, so media
            // requests still succeed.
            Directory.CreateSymbolicLink(Path.Combine(dir, "assets"), Path.Combine(ShippedData, "assets"));
        }
        // Port 0 makes the OS pick a free port, which is read back and released for Server to
        // bind.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new Server(port, dir);
        Environment.SetEnvironmentVariable("CAMPAIGN_SERVER", "127.0.0.1:" + port);
    }

    static KitScene StartKit(REQUEST_SERVER target = REQUEST_SERVER.PROD, int appId = 1234)
    {
        EngineLoop.Reset();
        KitScene scene = KitScene.Build();
        // The scene itself is passed as the callback target and records each callback in Events.
        scene.Kit.InitializeCrossPromo(scene, target, appId);
        return scene;
    }

    /// <summary>
    /// True once all three formats have reported ready.
    /// </summary>
    static bool AllReady(KitScene s) => new[] { "InterstitialReady", "NativeAdReady", "SquareVideoReady" }.All(s.Events.Contains);

    [Fact]
    public void KitFetchesCampaign_ShowsEachFormat_TracksImpressionsAndClicks_SavesOnQuit()
    {
        StartServer();
        KitScene scene = StartKit();
        Assert.True(KitScene.StepUntil(() => AllReady(scene)), string.Join(", ", scene.Events));
        Assert.Equal("CPKitInitialized", scene.Events[0]);
        // The cached image must be byte-identical to the shipped one.
        Assert.Equal(File.ReadAllBytes(Path.Combine(ShippedData, "assets", "native.png")), File.ReadAllBytes(CPSaveSystem.CPCachePath + "native.png"));

        scene.Kit.AskCreative(CPStandardPlacements.Homescreen, CPAdFormat.native);
        scene.Kit.AskCreative(CPStandardPlacements.GameEnd, CPAdFormat.square);
        scene.Kit.AskCreative(CPStandardPlacements.AppStart, CPAdFormat.interstitial);
        scene.Kit.AskCreative(CPStandardPlacements.GameEnd, CPAdFormat.native); // the native ad has no such placement
        Assert.Contains("NativeAdFailed game_end", scene.Events);
        Assert.Contains("InterstitialStart", scene.Events);

        Assert.Equal("Pixel Farm", scene.NativeAsset.AppName);
        Assert.Equal(16, scene.NativeImage.sprite.texture.width);
        Assert.Equal(("Race the clouds", "Sky Racer", "Play now"), (scene.SquareTitle.text, scene.SquareAppName.text, scene.SquareCallToAction.text));
        Assert.True(scene.SquareUrgent.activeSelf);
        GameObject inter = GameObject.Find("InterCanvas(Clone)");
        Assert.Equal(CPSaveSystem.CPCachePath + "inter.mp4", inter.GetComponentInChildren<VideoPlayer>().url);

        // The condition waits at least 5.5 s so the interstitial's close button has time to
        // appear, and until three impression kinds are counted.
        float closeShown = Time.time + 5.5f;
        Assert.True(KitScene.StepUntil(() => Time.time >= closeShown && server.Counts.Keys.Count(k => k.StartsWith("impression/")) == 3));
        // Each shown ad and placement pair is counted exactly once.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "101/app_start", "102/homescreen", "103/game_end" }.Select(k => server.Count("impression/" + k)));
        Assert.True(inter.transform.Find("MuteButton").gameObject.activeSelf);
        inter.transform.Find("MuteButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(inter.GetComponentInChildren<VideoPlayer>().GetDirectAudioMute(0));
        Button close = inter.transform.Find("CloseButton").GetComponent<Button>();
        Assert.True(close.gameObject.activeSelf);
        close.onClick.Invoke();
        // One 0.1 s step is enough for the closed interstitial to be destroyed.
        EngineLoop.Step(0.1f);
        Assert.True(inter == null);

        scene.NativeImage.GetComponent<Button>().onClick.Invoke();
        // The click link gets the device's UDID as remote_click_id, and exactly one URL is opened.
        Assert.Equal("https://crosspromotion.example/track/click/102/homescreen?remote_click_id=" + CrossPromotionKit.GetUDID(), Application.openedURLs.Single());

        // The save file is written only when the application quits.
        Assert.False(File.Exists(SaveFile));
        EngineLoop.SendApplicationQuit();
        Assert.True(File.Exists(SaveFile));
    }

    [Theory]
    [InlineData(1, true)]  // within cache_duration (6 h): the saved campaign answers at once, nothing is requested
    [InlineData(7, false)] // past it: the campaign is downloaded again
    [InlineData(1, false, true)] // a saved campaign that no longer reads is downloaded again
    public void SaveIsUsedOnNextStart_CampaignReusedOnlyWithinCacheDuration(int savedHoursAgo, bool reused, bool unreadable = false)
    {
        StartServer();
        KitScene first = StartKit(REQUEST_SERVER.PREPROD);
        Assert.True(KitScene.StepUntil(() => AllReady(first)));
        first.Kit.AskCreative(CPStandardPlacements.Homescreen, CPAdFormat.native);
        EngineLoop.SendApplicationQuit();
        // The save's timestamp is moved back by savedHoursAgo; the unreadable case also replaces
        // the stored campaign with one that has empty results.
        JObject save = JObject.Parse(File.ReadAllText(SaveFile));
        save["LastJSONSavedDate"] = CPDateHandler.StringFromDate(DateTime.UtcNow.AddHours(-savedHoursAgo));
        if (unreadable)
            save["LastJSON"] = "{\"results\": {}}";
        File.WriteAllText(SaveFile, save.ToString());

        KitScene next = StartKit(REQUEST_SERVER.PREPROD);
        // StartKit does not step the engine, so an immediate CPKitInitialized means the saved
        // campaign was used without a request.
        Assert.Equal(reused, next.Events.Contains("CPKitInitialized"));
        Assert.True(KitScene.StepUntil(() => AllReady(next)), string.Join(", ", next.Events));
        // Campaign requests over both starts: 1 when the saved copy is reused, 2 when it is
        // fetched again.
        Assert.Equal(reused ? 1 : 2, server.Count("campaign/1234"));
        // Assets come back 304 (stored Last-Modified) and the cached files are used.
        Assert.All(new[] { "inter.mp4", "native.png", "square.mp4" }, f => Assert.Equal((1, 1), (server.Count("asset200/" + f), server.Count("asset304/" + f))));
        Assert.Equal(File.ReadAllBytes(Path.Combine(ShippedData, "assets", "native.png")), File.ReadAllBytes(CPSaveSystem.CPCachePath + "native.png"));
        // The homescreen ask in the first run left ad 102 at one display, and that count carries
        // over.
        Assert.Equal(1, next.Ads.Campaign.Ads.Single(a => a.Id == 102).DisplayNumber);
        // Restored selections must equal the ones in the save file.
        Assert.Equal(save["SelectedAdsForFormat"].ToObject<Dictionary<string, int>>(), next.Ads.SelectedAds);
    }

    [Theory]
    [InlineData("ad field of the wrong type")]
    [InlineData("campaign needs a newer kit")]
    [InlineData("ads not a list")]
    [InlineData("no results")]
    [InlineData("unknown game")]
    [InlineData("not JSON")]
    [InlineData("no version_min")]
    [InlineData("ad without media")]
    [InlineData("placement without click link")]
    public void MalformedCampaignIsRejected(string broken)
    {
        StartServer(c =>
        {
            JsonNode results = c["1234"]["results"];
            // The unknown game case edits nothing; it asks for app 999 below.
            switch (broken)
            {
                case "not JSON": c["1234"] = "{"; break;
                case "no version_min": results.AsObject().Remove("version_min"); break;
                case "ad without media": results["ads"][1].AsObject().Remove("media"); break;
                case "placement without click link": results["ads"][0]["placement"]["app_start"].AsObject().Remove("click_link"); break;
                case "ad field of the wrong type": results["ads"][1]["capping"] = "5"; break;
                // One above the kit's own version, so the campaign demands a newer kit.
                case "campaign needs a newer kit": results["version_min"] = CrossPromotionKit.KitVersion + 1; break;
                case "ads not a list": results["ads"] = "none"; break;
                case "no results": c["1234"] = new JsonObject(); break;
            }
        });
        KitScene scene = StartKit(appId: broken == "unknown game" ? 999 : 1234);
        Assert.True(KitScene.StepUntil(() => scene.Events.Count > 0));
        // The condition is never true, so this steps the full 0.2 s, long enough for any later
        // event to show up.
        KitScene.StepUntil(() => false, 0.2);
        Assert.Equal(new[] { "CPKitFailedInitialized" }, scene.Events);
        // A rejected campaign must not lead to any asset download.
        Assert.DoesNotContain(server.Counts.Keys, k => k.StartsWith("asset"));
        EngineLoop.SendApplicationQuit();
        // After a failed start, quitting writes no save.
        Assert.False(File.Exists(SaveFile));
    }

    [Fact]
    public void KitWithoutCallbacksLoads_SkippingAnAdWithoutVersionMin_AndTakingAnAssetWithoutLastModified()
    {
        StartServer(c =>
        {
            JsonNode ads = c["1234"]["results"]["ads"];
            // The first ad loses version_min and is expected to be skipped, which leaves ids 102
            // and 103.
            ads[0].AsObject().Remove("version_min");
            ads[1]["media"]["asset_url"] = "https://crosspromotion.example/track/asset/native.png"; // answered with no Last-Modified
        });
        EngineLoop.Reset();
        KitScene scene = KitScene.Build();
        // A null callback target: the kit must load and serve without anyone to notify.
        scene.Kit.InitializeCrossPromo(null, REQUEST_SERVER.PROD, 1234);
        // With no events to watch, readiness is detected through the selected native ad.
        Assert.True(KitScene.StepUntil(() => scene.Ads.GetSelectedAdForFormat(CPAdFormat.native) != null));
        Assert.Equal(new[] { 102, 103 }, scene.Ads.Campaign.Ads.Select(a => a.Id));
        scene.Kit.AskCreative(CPStandardPlacements.AppStart, CPAdFormat.interstitial);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AShownAdWithNoEligibleReplacementStaysSelected()
    {
        // The campaign now caps the saved native selection at zero displays, so no ad can replace it.
        StartServer(c => c["1234"]["results"]["ads"][1]["capping"] = 0);
        // Makes the cache folder before the hand-written save is placed in it.
        CPSaveSystem.CacheDirectory();
        File.WriteAllText(SaveFile, "{\"AdsDisplayNumbers\": {}, \"AdsFirstDisplayCycle\": {}, \"AssetLastModified\": {}, \"SelectedAdsForFormat\": {\"native\": 102}}");
        KitScene scene = StartKit();
        Assert.True(KitScene.StepUntil(() => scene.Events.Contains("NativeAdReady")));
        scene.Kit.AskCreative(CPStandardPlacements.Homescreen, CPAdFormat.native);
        Assert.Equal("Pixel Farm", scene.NativeAsset.AppName);
        // Even with its cap at zero, 102 stays selected because nothing can take its place.
        Assert.Equal(102, scene.Ads.SelectedAds["native"]);
    }

    static CPAd Ad(int id, int priority, int capping = 3, int shown = 0, CPAdFormat format = CPAdFormat.native, double firstShownHoursAgo = 0)
    {
        // An ad never shown gets the kit's minimum date as its first display; otherwise the date
        // is firstShownHoursAgo before now.
        string first = shown == 0 ? CPDateHandler.MinValueDate() : CPDateHandler.StringFromDate(DateTime.UtcNow.AddHours(-firstShownHoursAgo));
        return new CPAd(id, new Dictionary<string, CPAdPlacementLinks>(), format, capping, shown, first, priority, "app" + id, _ => { });
    }

    [Fact]
    public void SelectionTakesTheLowestPriorityNumberAmongUncappedAdsOfTheFormat()
    {
        var config = new GameObject("config").AddComponent<CPConfigManager>();
        CPAd p2 = Ad(1, 2), p1Capped = Ad(2, 1, capping: 2, shown: 2), p3 = Ad(3, 3), square = Ad(4, 0, format: CPAdFormat.square);
        CPAd[] ads = { p3, p1Capped, p2, square };
        // p1Capped has the lowest number but has reached its cap (2 of 2), so p2 is chosen; the
        // square ad counts only for square, and no ad is interstitial.
        Assert.Same(p2, config.SelectAdByPriority(ads, CPAdFormat.native));
        Assert.Same(square, config.SelectAdByPriority(ads, CPAdFormat.square));
        Assert.Null(config.SelectAdByPriority(ads, CPAdFormat.interstitial));

        CPAd twin = Ad(5, 2);
        // Across 60 selections both priority-2 ads must be served and p3 never.
        var served = Enumerable.Range(0, 60).Select(_ => config.SelectAdByPriority(new[] { p3, p2, twin }, CPAdFormat.native)).Distinct().ToList();
        Assert.Equal(2, served.Count);
        Assert.Contains(p2, served);
        Assert.Contains(twin, served);
    }

    [Fact]
    public void CappingResets_WhenTheWholeFormatIsCapped_OrTheCappingDurationHasPassed()
    {
        var config = new GameObject("config").AddComponent<CPConfigManager>();
        CPAd a = Ad(1, 1, capping: 2, shown: 2), b = Ad(2, 2, capping: 1, shown: 1), otherFormat = Ad(3, 1, capping: 1, shown: 1, format: CPAdFormat.square);
        Assert.Same(a, config.SelectAdByPriority(new[] { b, a, otherFormat }, CPAdFormat.native));
        // Every native ad was capped, so both native counts were reset and a, the lowest number,
        // chosen; the square ad keeps its 1, and selecting adds no display.
        Assert.Equal((0, 0, 1), (a.DisplayNumber, b.DisplayNumber, otherFormat.DisplayNumber));

        CPAd capped = Ad(4, 1, capping: 1, shown: 1), open = Ad(5, 5);
        Assert.Same(open, config.SelectAdByPriority(new[] { capped, open }, CPAdFormat.native));
        // With an uncapped ad available, the capped ad's count is left alone.
        Assert.Equal(1, capped.DisplayNumber);

        CPAd expired = Ad(6, 1, capping: 5, shown: 4, firstShownHoursAgo: 25), current = Ad(7, 1, capping: 5, shown: 4, firstShownHoursAgo: 23);
        config.CheckCapping(new[] { expired, current }, 24);
        // The capping window is 24 h: the ad first shown 25 h ago resets to 0, while the one at 23
        // h keeps its 4.
        Assert.Equal((0, 4), (expired.DisplayNumber, current.DisplayNumber));

        // This brings current to 5 of 5, so it is capped and the reset ad wins despite equal
        // priority.
        current.AddDisplay();
        Assert.Same(expired, config.SelectAdByPriority(new[] { current, expired }, CPAdFormat.native));
    }
}
