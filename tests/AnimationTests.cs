/*
 * Drives the game through Harness and Player commands, then checks four things: a gun's shot
 * effects, the crossbow's string shape, the tutorial hint and level-up panel motion, and the
 * timers and animation events of the VIP showcase guns. Each test starts a fresh game with Start
 * and advances simulated time with Frames. It then reads transforms, renderers, particle play
 * counts and the names an Animator recorded in played, and most tests end by requiring that
 * EngineLoop collected no exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>Gun and target animations, and the VIP showcase guns.</summary>
[Collection("Engine")]
public class AnimationTests
{
    /// <summary>
    /// Prefix for children of row 0's gun; Body, Muzzle, Glow and ShotParticle are appended to it.
    /// </summary>
    const string Gun = Row0 + "UnlockHolder/LineController/Gun/";

    [Fact]
    public void AShotRecoilsSlidesPunchesAndFlashesTheGunThenItReturns()
    {
        Start();
        // A press and a release 0.05 s apart make one tap, and right after the release the effects
        // are expected to be mid-animation, not at rest.
        Player.Run("press " + Row0 + "UnlockHolder/LineController", null);
        Frames(0.05f);
        Player.Run("release " + Row0 + "UnlockHolder/LineController", null);
        Transform body = Find(Gun + "Body").transform;
        Assert.NotEqual(0f, body.localEulerAngles.z);
        Assert.NotEqual(Vector3.one, Find(Gun + "Muzzle").transform.localScale);
        Assert.NotEqual(Color.white, Find(Gun + "Glow").GetComponent<SpriteRenderer>().color);
        Assert.Equal(1, Find(Gun + "ShotParticle").GetComponent<ParticleSystem>().playCount);
        Transform earning = Find(Row0 + "UnlockHolder/LineController/Targets/EarningText").transform;
        Assert.NotEqual(Vector3.zero, earning.localScale);

        // One more simulated second must bring everything back to rest: no rotation, the slide at
        // its origin, a unit muzzle, a white glow and the earning text scaled to zero.
        Frames(1);
        // Three decimal places, because the angle is a float that is eased back toward zero.
        Assert.Equal(0f, body.localEulerAngles.z, 3);
        Assert.Equal(Vector3.zero, Find(Gun + "Body/Slide").transform.localPosition);
        Assert.Equal(Vector3.one, Find(Gun + "Muzzle").transform.localScale);
        Assert.Equal(Color.white, Find(Gun + "Glow").GetComponent<SpriteRenderer>().color);
        Assert.Equal(Vector3.zero, earning.localScale);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CrossbowStringHintsAndPopUpsMove()
    {
        Start();
        // Level 15 and a prestiged entry at key 4 are set directly, and CheckAllLines rebuilds the
        // lines from that state before the crossbow is read.
        GameMaster.level = 15;
        GameMaster.levelsInfo[4] = new LineClass();
        GameMaster.prestigeLevel[4] = 1;
        LinesCalculator._Instance.CheckAllLines();
        Frames(0.1f);
        LineRenderer bow = Find("Canvas/Lines/Line_Crossbow/UnlockHolder/LineController/Gun/Body").GetComponent<LineRenderer>();
        Assert.Equal(3, bow.positionCount);
        // A pulled string: three points, the middle one 20 units below the first.
        Assert.Equal(bow.GetPosition(0).y - 20, bow.GetPosition(1).y, 3);

        Transform hint = Find("Canvas/Tutorial/Hint0").transform;
        float y = hint.localPosition.y;
        Frames(0.3f);
        Assert.NotEqual(y, hint.localPosition.y);

        Earn(80);
        // The panel must start at zero scale on the click and reach full scale within 0.5 s.
        Click("Canvas/TopPanelOld/LevelUpButton");
        Transform panel = Find("Canvas/Windows/LevelUpPanel").transform;
        Assert.Equal(Vector3.zero, panel.localScale);
        Frames(0.5f);
        Assert.Equal(Vector3.one, panel.localScale);
    }

    [Fact]
    public void ShowcaseGunsFireOnTheirTimersAndKeysFireOrReloadTheKelashinkov()
    {
        Start();
        Click("Canvas/VIPEntry/VIPButton");
        const string Panel = "Canvas/Windows/SubscriptionPanel/";
        Frames(1);
        // After one second the Bazooka has fired at least twice and the M60 at least once, so each
        // runs on its own timer.
        Assert.True(Find(Panel + "Bazooka/Shot").GetComponent<ParticleSystem>().playCount >= 2);
        Assert.True(Find(Panel + "M60/Shot").GetComponent<ParticleSystem>().playCount >= 1);

        Animator kelash = Find(Panel + "Kelashinkov").GetComponent<Animator>();
        Player.Run("key B", null);
        Frames(0.05f);
        Assert.Contains("Kelashinkov_Shoot", kelash.played);
        Assert.Equal(1, Find(Panel + "Kelashinkov/Shot").GetComponent<ParticleSystem>().playCount);
        // Opening the panel queued a reload ending at 1.9 s; N reloads at once, done 0.7 s later.
        Player.Run("key N", null);
        // 0.75 s covers the 0.7 s reload with one frame to spare.
        Frames(0.75f);
        Assert.Contains("trigger:reload", kelash.played);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LaserAndKelashinkovRunOnTheirAnimationEvents()
    {
        Start();
        Click("Canvas/VIPEntry/VIPButton");
        const string Panel = "Canvas/Windows/SubscriptionPanel/";
        // The Kelashinkov is ready at 2.9 s, fires 10 shots 1.2 s apart from 4.1 s, reloads for 2.2 s
        // and fires again at 18.3 s.
        Frames(19);
        // Ten timed shots plus the one at 18.3 s give 11, and the two reloads are the one queued
        // on opening and the one after the tenth shot.
        Assert.Equal(11, Find(Panel + "Kelashinkov/Shot").GetComponent<ParticleSystem>().playCount);
        Assert.Equal(2, Find(Panel + "Kelashinkov").GetComponent<Animator>().played.Count(p => p == "trigger:reload"));
        // The Laser's 2 s loop fires Shoot at 0.5 s and HatParticle at 0.8 s.
        Assert.Equal(10, Find(Panel + "Laser/Shot").GetComponent<ParticleSystem>().playCount);
        Assert.Equal(10, Find(Panel + "Laser/Hat").GetComponent<ParticleSystem>().playCount);
        Assert.NotNull(Find(Panel + "Laser/Target").GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
