// The CrossPromotion kit's example: a console host that initialises the kit against the campaign server
// stand-in (CAMPAIGN_SERVER=127.0.0.1:PORT), asks each format's creative and prints what arrives.
using System;
using System.Linq;
using System.Net.Http;
using CrossPromotion;
using UnityEngine;
using UnityEngine.Video;

public static class Program
{
    public static int Main(string[] args)
    {
        string server = Environment.GetEnvironmentVariable("CAMPAIGN_SERVER");
        if (string.IsNullOrEmpty(server))
        {
            Console.Error.WriteLine("Start stubs/CampaignServer and set CAMPAIGN_SERVER=127.0.0.1:PORT first.");
            return 2;
        }
        int appId = args.Length > 0 ? int.Parse(args[0]) : 1234;
        CPLog.SetLogLevel(CPLog.LogLevel.ERROR);

        KitScene scene = KitScene.Build();
        scene.OnEvent = e => Console.WriteLine("callback: " + e);
        scene.Kit.InitializeCrossPromo(scene, REQUEST_SERVER.PROD, appId);
        if (!KitScene.StepUntil(() => scene.Events.Count(e => e.EndsWith("Ready")) >= 3 || scene.Events.Contains("CPKitFailedInitialized")))
            Console.WriteLine("timed out waiting for the three creatives");
        if (!scene.Events.Contains("CPKitInitialized"))
            return 1;

        scene.Kit.AskCreative(CPStandardPlacements.AppStart, CPAdFormat.interstitial);
        scene.Kit.AskCreative(CPStandardPlacements.Homescreen, CPAdFormat.native);
        scene.Kit.AskCreative(CPStandardPlacements.GameEnd, CPAdFormat.square);
        float until = Time.time + 6f; // the interstitial's close button comes after 5 s
        KitScene.StepUntil(() => Time.time >= until);

        if (scene.NativeAsset != null)
            Console.WriteLine("native: " + scene.NativeAsset.AppName + ", image " + scene.NativeAsset.Path + " ("
                + scene.NativeImage.sprite?.texture.width + "x" + scene.NativeImage.sprite?.texture.height + ")");
        if (scene.SquareAsset != null)
            Console.WriteLine("square: \"" + scene.SquareAsset.VideoTitle + "\" by " + scene.SquareAsset.AppName + ", button \""
                + scene.SquareAsset.CallToAction + "\", urgent " + scene.SquareAsset.UrgentStamp + ", video " + scene.SquareAsset.Path);
        GameObject inter = GameObject.Find("InterCanvas(Clone)");
        if (inter != null)
            Console.WriteLine("interstitial: video " + inter.GetComponentInChildren<VideoPlayer>().url + ", mute button "
                + inter.transform.Find("MuteButton").gameObject.activeSelf + ", close button " + inter.transform.Find("CloseButton").gameObject.activeSelf);
        using (var http = new HttpClient())
        {
            try
            {
                Console.WriteLine("server counts: " + http.GetStringAsync("http://" + server + "/stats").Result);
            }
            catch (AggregateException e) when (e.InnerException is HttpRequestException)
            {
                Console.WriteLine("server counts: the campaign server at " + server + " is not reachable");
            }
        }

        EngineLoop.SendApplicationQuit();
        Console.WriteLine("saved: " + CPSaveSystem.CPCachePath + "CPData.save");
        return 0;
    }
}
