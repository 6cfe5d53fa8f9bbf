/*
 * Drives the splash scene through the Harness helpers and checks when the GDPR consent panel
 * shows, which language its title uses, what accepting stores and when build index 1 replaces
 * index 0. Each test starts without going on to the game, then advances time and reads the scene
 * state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Harness;

/// <summary>The splash scene's GDPR consent and loading of the game scene.</summary>
[Collection("Engine")]
public class SplashTests
{
    /// <summary>
    /// In these assertions build index 0 is the splash scene and 1 is the game scene.
    /// </summary>
    static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }

    [Fact]
    public void GdprRegionAsksConsentAndTheGameLoadsAfterAccepting()
    {
        Start(untilGame: false, locale: "fr_FR.UTF-8");
        Assert.True(Active("SplashCanvas/GDPR/GDPRPanel"));
        Assert.Equal("Importante mise à jour de la politique de confidentialité", Text("SplashCanvas/GDPR/GDPRPanel/Title"));
        // While consent is still pending, running on must leave the splash scene active.
        Frames(8);
        Assert.Equal(0, Scene);

        Click("SplashCanvas/GDPR/GDPRPanel/AcceptButton");
        Assert.Equal(1, PlayerPrefs.GetInt("agreed_gdpr"));
        Assert.True(GameMaster.GDPRAnswer);
        Assert.True(MoPubAndroid.consentGranted);
        // These checks bound the load time: still on the splash at 4.9 after accepting, and on the
        // game by 5.2.
        Frames(4.9f);
        Assert.Equal(0, Scene);
        Assert.True(RunUntil(() => Scene == 1, 0.3f));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData("de_DE.UTF-8", "Wichtige Aktualisierungen der Richtlinien")]
    [InlineData("it_IT.UTF-8", "Aggiornamenti importanti della Policy")]
    [InlineData("es_ES.UTF-8", "Importantes actualizaciones de nuestra política")]
    [InlineData("en_IE.UTF-8", "Important Policy Updates")]
    public void ConsentTextFollowsTheLanguage(string locale, string title)
    {
        Start(untilGame: false, locale: locale);
        Assert.Equal(title, Text("SplashCanvas/GDPR/GDPRPanel/Title"));
    }

    [Fact]
    public void NoConsentIsAskedOutsideTheRegionOrOnceGiven()
    {
        Start(untilGame: false, locale: "en_US.UTF-8");
        Assert.False(Active("SplashCanvas/GDPR/GDPRPanel"));
        // Outside the region the same load window applies with no click.
        Frames(4.9f);
        Assert.Equal(0, Scene);
        Assert.True(RunUntil(() => Scene == 1, 0.3f));

        PlayerPrefs.SetInt("agreed_gdpr", 1);
        // The French locale would show the panel, so its absence comes from the stored flag.
        Start(dataPath: DataPath, untilGame: false, locale: "fr_FR.UTF-8");
        Assert.False(Active("SplashCanvas/GDPR/GDPRPanel"));
    }

    [Fact]
    public void SplashManagerLoadsTheGameAfterThreeSeconds()
    {
        Start(untilGame: false, locale: "fr_FR.UTF-8");
        SplashManager._Instance.LoadGame();
        // The load is due between 2.9 and 3.2 after LoadGame.
        Frames(2.9f);
        Assert.Equal(0, Scene);
        Assert.True(RunUntil(() => Scene == 1, 0.3f));
    }
}
