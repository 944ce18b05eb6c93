/*
 * Exercises the persistent game model through its singletons: progress, settings, upgrades,
 * sessions, strings, audio, scene state and cannon temperature. Each class derives from World.
 * Each test reads the singleton it needs, changes it, and often calls Engine.Reset with a level
 * name. After the reset it reads the singleton again to check what PlayerPrefs kept. Engine.Run
 * and Engine.Step advance simulated time, so delayed state changes can be checked just before and
 * just after their deadline. The expected numbers rely on each test starting from a first run with
 * 250 coins and Asteroids at level 1.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using static Host;

public class SavedProgressTests : World
{
    [Fact]
    public void FirstRunStartsAtAsteroidsLevelOneWith250Coins()
    {
        // A first run has only Asteroids unlocked, at level 1, with the other two planets at 0.
        var state = Singleton<GameState>.Instance;
        Assert.Equal(new[] { 1, 0, 0 }, new[] { state.AsteroidsLevel, state.MineLevel, state.VolcanoLevel });
        Assert.Equal(250, state.Money);
        Assert.Equal(0, state.Points);
        Assert.Equal("", state.UserName);
        // The starting 250 coins are already written to PlayerPrefs, not only held in memory.
        Assert.Equal(250, PlayerPrefs.GetInt("Money"));
    }

    [Fact]
    public void ClearingTheFirstLevelOfAPlanetUnlocksTheNext()
    {
        var state = Singleton<GameState>.Instance;
        // Clearing Asteroids level 1 moves Asteroids to 2 and raises Mine from 0 to 1. A second
        // clear only moves Asteroids, so the unlock happens once.
        state.SaveLevel("Asteroids");
        Assert.Equal(new[] { 2, 1, 0 }, new[] { state.AsteroidsLevel, state.MineLevel, state.VolcanoLevel });
        state.SaveLevel("Asteroids");
        Assert.Equal(new[] { 3, 1, 0 }, new[] { state.AsteroidsLevel, state.MineLevel, state.VolcanoLevel });
        state.SaveLevel("Mine");
        state.SaveLevel("Mine");
        // Two Mine clears take Mine from 1 to 3 and unlock Volcano at 1. One Volcano clear then
        // leaves it at 2, which is also saved under "VolcanoLevel".
        state.SaveLevel("Volcano");
        Assert.Equal(new[] { 3, 3, 2 }, new[] { state.AsteroidsLevel, state.MineLevel, state.VolcanoLevel });
        Assert.Equal(2, PlayerPrefs.GetInt("VolcanoLevel"));
    }

    [Fact]
    public void MoneyPointsAndNameOutliveTheWorld()
    {
        var state = Singleton<GameState>.Instance;
        state.AddMoney(50);
        // Points are fractional while playing. After SavePoints, the 12.9 comes back as the whole
        // number 12.
        state.AddPoints(12.9f);
        state.SavePoints();
        state.UserName = "Ada";
        // Setting an empty name leaves the saved "Ada" in place, as the assertion after the reset
        // shows.
        state.UserName = "";
        // Engine.Reset starts over in the named level, so the state read afterwards comes from
        // what was saved: 250 plus 50 gives 300 coins.
        Engine.Reset("MainMenu");
        state = Singleton<GameState>.Instance;
        Assert.Equal(300, state.Money);
        Assert.Equal(12, state.Points);
        Assert.Equal("Ada", state.UserName);
    }
}

public class SettingsTests : World
{
    [Fact]
    public void EverySettingStartsOnAndEachToggleIsKept()
    {
        var settings = Singleton<Settings>.Instance;
        // The three settings are stored as 1 for on and 0 for off, and a first run has them all
        // on.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { settings.Music, settings.SoundEffects, settings.Location });
        settings.Music = 0;
        settings.SoundEffects = 0;
        settings.Location = 0;
        Engine.Reset("Settings");
        settings = Singleton<Settings>.Instance;
        Assert.Equal(new[] { 0, 0, 0 }, new[] { settings.Music, settings.SoundEffects, settings.Location });
    }

    [Fact]
    public void LocationChangedFiresOnlyOnAChange()
    {
        var settings = Singleton<Settings>.Instance;
        var heard = new List<bool>();
        // LocationChanged is assigned like a delegate, so this replaces any earlier handler. It
        // receives the new value as a bool.
        settings.LocationChanged = heard.Add;
        // Location is already 1, so this assignment reports nothing. Only the two real changes
        // report, first false and then true.
        settings.Location = 1;
        settings.Location = 0;
        settings.Location = 1;
        Assert.Equal(new[] { false, true }, heard);
    }
}

public class ImprovementsTests : World
{
    [Fact]
    public void EachLevelHasItsPriceAndFiveIsTheCap()
    {
        var improvements = Singleton<Improvements>.Instance;
        var prices = new List<int>();
        // GetNextLevelValue gives the price of the level after the current one, from 250 at level
        // 0 up to 10000 at level 4. At the cap of 5 it still returns 10000, so CanUpgrade, not the
        // price, is what stops a purchase.
        for (var level = 0; level <= 5; level++)
        {
            improvements.ShotSpeedLevel = level;
            prices.Add(improvements.GetNextLevelValue(ImprovementNames.ShotSpeedLevel));
        }
        Assert.Equal(new[] { 250, 1000, 2500, 5000, 10000, 10000 }, prices);
        Assert.False(improvements.CanUpgrade(ImprovementNames.ShotSpeedLevel));
        improvements.ShotSpeedLevel = 4;
        Assert.True(improvements.CanUpgrade(ImprovementNames.ShotSpeedLevel));
        // In the starting state DoublePoints cannot be bought and its price reads 0.
        Assert.False(improvements.CanUpgrade(ImprovementNames.DoublePoints));
        Assert.Equal(0, improvements.GetNextLevelValue(ImprovementNames.DoublePoints));
    }

    [Fact]
    public void BuyingALevelChargesItsPriceAndKeepsTheLevel()
    {
        // The first shield level costs 250, exactly the starting coins, so the balance drops to 0.
        // Both the level and the charge survive the reset.
        Singleton<Improvements>.Instance.IncreaseImprovement(ImprovementNames.ShieldLevel);
        Assert.Equal(0, Singleton<GameState>.Instance.Money);
        Engine.Reset("Hangar");
        Assert.Equal(1, Singleton<Improvements>.Instance.ShieldLevel);
        Assert.Equal(0, Singleton<GameState>.Instance.Money);
    }
}

public class SessionTests : World
{
    [Fact]
    public void ANewInstallBecomesANewSessionOnceRegistered()
    {
        // Before RegisterUser, a first run reports NewInstall and no user name. After registering
        // and restarting, the session counts as NewSession.
        Assert.Equal(SessionType.NewInstall, Singleton<SessionManager>.Instance.SessionType);
        Assert.False(Singleton<SessionManager>.Instance.HasUserName);
        Singleton<SessionManager>.Instance.RegisterUser();
        Engine.Reset("MainMenu");
        Assert.Equal(SessionType.NewSession, Singleton<SessionManager>.Instance.SessionType);
    }
}

public class StringsTests : World
{
    [Theory]
    [InlineData("de-DE", "Ja")]
    [InlineData("fr-FR", "Oui")]
    [InlineData("es-ES", "Sí")]
    [InlineData("it-IT", "Yes")]
    public void TheSystemLanguageChoosesTheFile(string culture, string yes)
    {
        // The culture is set before Strings is first read in this test. The Italian case expects
        // the English word.
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        Assert.Equal(yes, Singleton<Strings>.Instance.StringsResources["yes"]);
    }

    [Fact]
    public void EveryLanguageHasEveryKeyTheGameReads()
    {
        // Each XML file under Resources/Strings is reduced to its sorted list of name attributes,
        // so files can be compared key by key regardless of order.
        var used = Directory.GetFiles(System.AppContext.BaseDirectory + "/Resources/Strings")
            .Select(f => XDocument.Load(f).Root.Elements().Select(e => (string)e.Attribute("name")).OrderBy(k => k).ToList()).ToList();
        // Exactly four language files are expected, each with the same keys as the first, and the
        // loaded table holds 56 entries.
        Assert.Equal(4, used.Count);
        Assert.All(used, keys => Assert.Equal(used[0], keys));
        var strings = Singleton<Strings>.Instance.StringsResources;
        Assert.Equal(56, strings.Count);
        // The placeholders must survive in the loaded text. [amount] may sit in either of the two
        // amount strings.
        Assert.Contains("[points]", strings["facebookMessage"]);
        Assert.Contains("[amount]", strings["Amount1"] + strings["Amount2"]);
    }
}

public class AudioTests : World
{
    [Fact]
    public void EachLevelLoadsItsOwnClips()
    {
        var audio = Singleton<AudioManager>.Instance;
        // Clips are loaded per level. In the starting level InsectDeath plays nothing while
        // ButtonClick does; after resetting to Mine, InsectDeath plays.
        audio.PlaySound(AudioKey.AsteroidExplosion, 10);
        audio.PlaySound(AudioKey.InsectDeath, 10);
        audio.PlaySound(AudioKey.ButtonClick, 10);
        // Engine.ClipsPlayed lists clip names in play order and is empty again after a reset.
        Assert.Equal(new[] { "AsteroidExplosion", "ButtonClick" }, Engine.ClipsPlayed);
        Engine.Reset("Mine");
        Singleton<AudioManager>.Instance.PlaySound(AudioKey.InsectDeath, 10);
        Assert.Equal(new[] { "InsectDeath" }, Engine.ClipsPlayed);
    }

    [Fact]
    public void MusicAndEffectsPlayOnlyWhenTheirSettingIsOn()
    {
        var audio = Singleton<AudioManager>.Instance;
        audio.PlayMusic(AudioKey.InGameMusic);
        // MusicIsPaying follows play, pause and replay of the current music.
        Assert.True(audio.MusicIsPaying);
        audio.PauseMusic();
        Assert.False(audio.MusicIsPaying);
        audio.ReplayMusic();
        Assert.True(audio.MusicIsPaying);
        // With both settings off, PlayMusic, ReplayMusic and PlaySound all do nothing, and the
        // music stays stopped.
        Singleton<Settings>.Instance.Music = 0;
        Singleton<Settings>.Instance.SoundEffects = 0;
        audio.PlayMusic(AudioKey.InGameMusic);
        audio.ReplayMusic();
        audio.PlaySound(AudioKey.CannonShot, 1);
        Assert.False(audio.MusicIsPaying);
        Assert.Empty(Engine.ClipsPlayed);
        // Asking for music the level has not loaded throws KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => audio.PlayMusic(AudioKey.HangarMusic));
    }
}

public class SceneStateTests : World
{
    /// <summary>
    /// Collects every broadcast on ConstValues.SceneStatusChanged. xUnit builds a new instance per
    /// test, so each test gets a new list and listener.
    /// </summary>
    private readonly List<SceneStateChangedEventArgs> changes = new List<SceneStateChangedEventArgs>();
    private readonly SceneState scene;

    public SceneStateTests()
    {
        scene = Singleton<SceneState>.Instance;
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, changes.Add);
    }

    [Fact]
    public void EachChangeIsBroadcastWithTheOldState()
    {
        // The first change comes from the initial Initializing state. Setting the same state twice
        // still broadcasts, as Ready>Ready.
        scene.SetPreparing();
        scene.SetReady();
        scene.SetReady();
        Assert.Equal(new[] { "Initializing>Preparing", "Preparing>Ready", "Ready>Ready" },
                     changes.Select(e => e.OldState + ">" + e.NewState));
    }

    [Fact]
    public void ShieldAtZeroDetonatesThenEndsTheGameFourSecondsLater()
    {
        scene.SetReady();
        // The shield starts at 100. 60 damage leaves 40 and the scene stays Ready; the next 40
        // reach 0 and start Detonating.
        scene.DecreaseShield(60);
        Assert.Equal(StateScenes.Ready, scene.CurrentState);
        scene.DecreaseShield(40);
        Assert.Equal(StateScenes.Detonating, scene.CurrentState);
        // GameOver follows Detonating after four seconds: it has not happened at 3.9 seconds, and
        // it has by 4.1.
        Engine.Run(3.9f);
        Assert.Equal(StateScenes.Detonating, scene.CurrentState);
        Engine.Run(0.2f);
        Assert.Equal(StateScenes.GameOver, scene.CurrentState);
    }

    [Fact]
    public void TheLastEnemyWinsOnlyFromReady()
    {
        scene.InitializeEnemies(2);
        // Enemies that run out while paused do not win, even after two seconds.
        scene.SetPause();
        scene.RemoveEnemy();
        scene.RemoveEnemy();
        Engine.Run(2);
        Assert.Equal(StateScenes.Pause, scene.CurrentState);
        // The count was emptied, so AddEnemies(2) makes it 2. Removing one in Ready leaves one,
        // and nothing happens.
        scene.AddEnemies(2);
        scene.SetReady();
        scene.RemoveEnemy();
        Engine.Run(2);
        Assert.Equal(StateScenes.Ready, scene.CurrentState);
        scene.RemoveEnemy();
        // The last removal in Ready wins one second later: the scene is still Ready at 0.9 seconds
        // and Win by 1.1.
        Engine.Run(0.9f);
        Assert.Equal(StateScenes.Ready, scene.CurrentState);
        Engine.Run(0.2f);
        Assert.Equal(StateScenes.Win, scene.CurrentState);
    }

    [Fact]
    public void EscapeTogglesReadyAndPauseOnly()
    {
        scene.SetPreparing();
        // Escape is read on the next frame, so a step follows each press. In Preparing the key is
        // ignored.
        Engine.Press(KeyCode.Escape);
        Engine.Step(0.02f);
        Assert.Equal(StateScenes.Preparing, scene.CurrentState);
        scene.SetReady();
        Engine.Press(KeyCode.Escape);
        Engine.Step(0.02f);
        Assert.Equal(StateScenes.Pause, scene.CurrentState);
        Engine.Press(KeyCode.Escape);
        Engine.Step(0.02f);
        Assert.Equal(StateScenes.Ready, scene.CurrentState);
    }

    [Fact]
    public void ASystemPauseHoldsUntilTheAppComesBack()
    {
        scene.SetReady();
        // While the app is paused, SetReady is refused. Once it resumes, the same call goes
        // through.
        Engine.Pause(true);
        Assert.Equal(StateScenes.Pause, scene.CurrentState);
        scene.SetReady();
        Assert.Equal(StateScenes.Pause, scene.CurrentState);
        Engine.Pause(false);
        scene.SetReady();
        Assert.Equal(StateScenes.Ready, scene.CurrentState);
    }

    [Fact]
    public void SavingScoresAddsTheSceneToTheTotals()
    {
        // SceneMoney starts from the saved 250, so 40 more makes 290.
        scene.AddMoney(40);
        scene.AddImpact(15.5f);
        Singleton<Improvements>.Instance.DoublePoints = true;
        // With DoublePoints on, this impact counts twice. 15.5 plus 2 is 17.5, which is saved as
        // 17.
        scene.AddImpact(1);
        Assert.Equal(290, scene.SceneMoney);
        // SaveScores copies the scene totals into GameState and PlayerPrefs together.
        scene.SaveScores();
        Assert.Equal(290, Singleton<GameState>.Instance.Money);
        Assert.Equal(17, Singleton<GameState>.Instance.Points);
        Assert.Equal(new[] { 290, 17 }, new[] { PlayerPrefs.GetInt("Money"), PlayerPrefs.GetInt("Points") });
    }
}

public class TemperatureTests : World
{
    [Fact]
    public void TheCannonCoolsByItsUpgradeLevelOnlyInReady()
    {
        var heat = Singleton<TemperatureState>.Instance;
        // 195 is enough to report OverHeating. Cooling only happens while the scene is Ready, so
        // the first second outside Ready leaves the temperature unchanged.
        heat.Increase(195);
        Assert.True(heat.OverHeating);
        Engine.Step(1);
        Assert.Equal(195, heat.CurrentTemperature);
        Singleton<SceneState>.Instance.SetReady();
        // At reduction level 0 the cannon cools 8 degrees per second, from 195 to 187. At level 2
        // it cools 13, from 187 to 174.
        Engine.Step(1);
        Assert.Equal(187, heat.CurrentTemperature);
        Singleton<Improvements>.Instance.TemperatureReductionLevel = 2;
        Engine.Step(1);
        Assert.Equal(174, heat.CurrentTemperature);
        // Cooling stops at 0 rather than going negative.
        Engine.Step(20);
        Assert.Equal(0, heat.CurrentTemperature);
    }
}
