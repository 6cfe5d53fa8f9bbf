using System.Linq;
using belnoVex;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>J4 shooting, J5 upgrades, J6 unlocking rows, J7 levels, through the game scene.</summary>
[Collection("Engine")]
public class PlayTests
{
    const string Gun = Row0 + "UnlockHolder/LineController";

    [Fact]
    public void UpgradedRowFiresByItselfPaysEachShotShowsTheHitAndReloads()
    {
        Start();
        Earn(5);
        Click(Row0 + "UnlockHolder/Buttons/RateButton");
        Assert.Equal(new BigInteger(0), GameController._Instance.money);

        LineController row = Line(0).lineControll;
        Assert.True(RunUntil(() => row.reloading, 15));
        // Six shots of $5 each (one gun, target multiplier 1 or 2) before the magazine reloads.
        Assert.True(GameController._Instance.money >= new BigInteger(30));
        Assert.Equal(GameMaster.money, GameController._Instance.money.ToString());
        Assert.StartsWith("+$", Text(Gun + "/Targets/EarningText"));
        Assert.True(Find(Gun + "/ReloadHolder").activeSelf);
        Assert.True(row.target.targets.Sum(t => t.explodeParticle.playCount) >= 1);
        Assert.True(RunUntil(() => !row.reloading, 2));
        Assert.False(Find(Gun + "/ReloadHolder").activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
