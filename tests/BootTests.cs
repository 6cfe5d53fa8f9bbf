/*
 * Checks GameMaster's persistence through Harness. A first run writes idleGun.dat with only row 0
 * at level 1, and changed money, levels, settings and boost timer survive Restart on the same
 * folder. A corrupt file yields a fresh game, and a duplicate GameMaster object is destroyed
 * without touching live progress. A third test feeds A/B values through the GAME_AB_CONFIG
 * variable and captures the console to check Player's messages for bad commands.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>GameMaster's save and load.</summary>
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
        // A timer already in the past must still come back exactly as saved.
        DateTime boost = DateTime.Now.AddMinutes(-1);
        GameMaster.doubleCoinTimer = boost;
        // Restart quits, which saves, then starts again on the same DataPath.
        Harness.Restart();

        Assert.Equal("1234", GameMaster.money);
        // Money is held twice, as a string in GameMaster and as a BigInteger in GameController,
        // and both must match.
        Assert.Equal(new BigInteger(1234), GameController._Instance.money);
        Assert.Equal(7, GameMaster.levelsInfo[0].rateLevel);
        Assert.False(GameMaster.vibration);
        Assert.True(GameMaster.isDoubleCoin15min);
        Assert.Equal(boost, GameMaster.doubleCoinTimer);
        // Two starts on one save give a launch count of 2.
        Assert.Equal(2, GameMaster.gameLaunchCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ACorruptSaveStartsAFreshGameAndASecondGameMasterLeavesLiveProgress()
    {
        string data = Directory.CreateTempSubdirectory("game-test-").FullName;
        File.WriteAllText(Path.Combine(data, "idleGun.dat"), "not a save");
        Harness.Start(dataPath: data);
        Assert.Equal(new[] { 0 }, GameMaster.levelsInfo.Keys);
        Assert.Empty(EngineLoop.Exceptions);

        // Saving first puts a valid fresh state on disk, so the Earn below changes only live state
        // that the second GameMaster must not overwrite.
        GameMaster._Instance.Save();
        Harness.Earn(50);
        GameObject second = new GameObject("GameMaster");
        second.AddComponent<GameMaster>();
        Harness.Frames(0.1f);
        // Unity's overloaded == is true for a destroyed object, which a plain null check would
        // miss.
        Assert.True(second == null);
        Assert.Equal("50", GameMaster.money);
        Assert.Equal(1, GameMaster.gameLaunchCount);
    }

    [Fact]
    public void TheStartAppliesTheRemoteAbFileAndAWrongCommandOnlyPrintsWhy()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "{\"OneUpgradeButton\": true, \"TEST_ON_OR_OFF\": true, \"hours_frequency\": 12}");
        Environment.SetEnvironmentVariable("GAME_AB_CONFIG", file);
        try
        {
            Harness.Start();
        }
        finally
        {
            // Cleared in finally so later tests start without the A/B file even if Start fails.
            Environment.SetEnvironmentVariable("GAME_AB_CONFIG", null);
        }
        Assert.True(ABTest_Save._Instance.OneUpgradeButton && ABTest_3_Save._Instance.TEST_ON_OR_OFF);
        Assert.Equal(12, GPJSON._Instance.hours_frequency);
        // With OneUpgradeButton on, row 0's UpgradeHolder is expected to be active.
        Assert.True(Harness.Active("Canvas/Lines/Line_Gun/UnlockHolder/UpgradeHolder"));

        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            Player.Run("click Canvas/Nothing", null);
            Player.Run("press Canvas/SettingsButton", null);
            Player.Run("type Canvas/SettingsButton FF0000", null);
        }
        finally
        {
            Console.SetOut(console);
        }
        // RemoveEmptyEntries drops the empty piece after the final newline, leaving one element
        // per message.
        Assert.Equal(new[] { "No object at Canvas/Nothing", "Canvas/SettingsButton is not a gun", "Canvas/SettingsButton is not an input field" },
            output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }
}
