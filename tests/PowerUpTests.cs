using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("Engine")]
public class PowerUpTests
{
    readonly ITestOutputHelper o;
    public PowerUpTests(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Probe()
    {
        Harness.Start();
        PowerUpsHandler p = PowerUpsHandler._Instance;
        o.WriteLine("eps " + LinesCalculator._Instance.earningPerSec + " money " + GameMaster.money);
        Harness.Earn(1000);
        Harness.Click("Canvas/Lines/Line_Gun/UnlockHolder/Buttons/RateButton");
        o.WriteLine("rate " + GameMaster.levelsInfo[0].rateLevel + " eps " + LinesCalculator._Instance.earningPerSec);
        var tc = Harness.Find("Canvas/Lines/Line_Gun/UnlockHolder/LineController/Targets").GetComponent<belnoVex.TartgetsClass>();
        float t = 0;
        string[] btns = { "FurryButton", "DollarButton", "NoReloadButton", "AllShotButton", "NuclearButton" };
        bool picked = false;
        for (; t < 120; t += Player.FrameTime)
        {
            EngineLoop.Step(Player.FrameTime);
            if (!picked && !p.allowToCount) { picked = true; o.WriteLine($"picked at {t} {p.preFurry}{p.preGifted}{p.preNoReload}{p.preAllShooting}{p.preNuclear}"); }
            string b = btns.FirstOrDefault(n => Harness.Active("Canvas/PowerUps/" + n));
            if (b != null) { o.WriteLine($"button {b} at {t} sprite {tc.frontTarget.GetComponent<SpriteRenderer>().sprite?.name}"); break; }
        }
        o.WriteLine(string.Join("\n", EngineLoop.Exceptions));
    }
}
