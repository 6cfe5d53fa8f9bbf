using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>J2: GameMaster's save and load.</summary>
[Collection("Engine")]
public class BootTests
{
    [Fact]
    public void FirstRunCreatesRowZeroAndProgressSurvivesARestart()
    {
        Harness.Start();
        Assert.True(File.Exists(Path.Combine(Harness.DataPath, "idleGun.dat")));
        Assert.Equal(new[] { 0 }, GameMaster.levelsInfo.Keys);
        Assert.Equal(1, GameMaster.level);

        Harness.Earn(1234);
        GameMaster.levelsInfo[0].rateLevel = 7;
        GameMaster.vibration = false;
        GameMaster.isDoubleCoin15min = true;
        DateTime boost = DateTime.Now.AddMinutes(-1);
        GameMaster.doubleCoinTimer = boost;
        Harness.Restart();

        Assert.Equal("1234", GameMaster.money);
        Assert.Equal(new BigInteger(1234), GameController._Instance.money);
        Assert.Equal(7, GameMaster.levelsInfo[0].rateLevel);
        Assert.False(GameMaster.vibration);
        Assert.True(GameMaster.isDoubleCoin15min);
        Assert.Equal(boost, GameMaster.doubleCoinTimer);
        Assert.Equal(2, GameMaster.gameLaunchCount);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
