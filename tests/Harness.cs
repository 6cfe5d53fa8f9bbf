using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

/// <summary>
/// Starts the game the way the player does (same scene builders), on a fresh data folder, and
/// steps frames with a fixed deltaTime.
/// </summary>
public static class Harness
{
    public static string DataPath { get; private set; }

    static Dictionary<FieldInfo, object> initial;

    /// <summary>
    /// A fresh process state: engine, the game's statics (as first seen) and the stand-ins' records.
    /// The cross-promotion kit is left to its own tests.
    /// </summary>
    public static void Reset()
    {
        EngineLoop.Reset();
        IEnumerable<FieldInfo> statics = typeof(GameMaster).Assembly.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition && !t.IsEnum && t.Namespace != "CrossPromotion")
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral).ToList();
        initial ??= statics.Where(f => !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        foreach (FieldInfo f in statics)
        {
            object value = f.GetValue(null);
            if (!f.IsInitOnly)
            {
                object first = initial[f];
                f.SetValue(null, first is ICollection && !(first is Array) ? Activator.CreateInstance(first.GetType()) : first);
            }
            else if (value != null && !(value is Array))
                value.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
        }
    }

    /// <summary>Starts from scene 0 with a new save folder (or the given one) and runs until the game scene is up.</summary>
    public static void Start(Action<ABTest_Save, ABTest_3_Save, GPJSON> variant = null, string dataPath = null, bool untilGame = true, string locale = "en_US.UTF-8")
    {
        Reset();
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("game-test-").FullName;
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);
        Environment.SetEnvironmentVariable("LC_ALL", locale);
        GameScenes.Variant = variant;
        Player.Start();
        if (untilGame)
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 10), "the game scene did not load");
    }

    /// <summary>Quits (saving as the device would) and starts again on the same save.</summary>
    public static void Restart(Action<ABTest_Save, ABTest_3_Save, GPJSON> variant = null)
    {
        Player.Quit();
        Start(variant, DataPath);
    }

    public static void Frames(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Player.FrameTime); i++)
            EngineLoop.Step(Player.FrameTime);
    }

    public static bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        for (float t = 0; t < maxSeconds; t += Player.FrameTime)
        {
            if (condition())
                return true;
            EngineLoop.Step(Player.FrameTime);
        }
        return condition();
    }

    public const string Row0 = "Canvas/Lines/Line_Gun/";
    public const string Row1 = "Canvas/Lines/Line_Revolver/";

    public static LineManager Line(int number) { return LinesCalculator._Instance.lines[number]; }

    public static GameObject Find(string path) { return Player.Find(path); }
    public static void Click(string path) { Player.Click(path); }
    public static string Text(string path) { return Find(path).GetComponent<TMP_Text>().text; }
    public static bool Active(string path) { return Find(path).activeInHierarchy; }

    /// <summary>Gives the player money, as earnings would.</summary>
    public static void Earn(long amount) { GameController._Instance.AddMoney(new BigInteger(amount), true); }
}
