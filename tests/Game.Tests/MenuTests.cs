/*
 * Drives the level menus, the standalone panels and the menu-like scenes by pressing their buttons
 * and keys and advancing simulated time. LevelMenus builds a level's full menu set and brings the
 * scene to Ready, so each level test starts mid-game. The win, lose and name-panel tests then
 * reach their menus by clearing enemies or emptying the shield and waiting out the delays. The
 * other classes start World in a named level and build one panel with Make and Fill. Assertions
 * read label text, active flags, PlayerPrefs keys and loaded level names to see what each choice
 * saves and where it goes.
 */
using System.Collections.Generic;
using System.Globalization;
using StandIn;
using UnityEngine;
using Xunit;
using static Host;

/// <summary>A level's menus as its scene wires them: the fading background, pause, win and lose menus and their panels.</summary>
public abstract class LevelMenus : World
{
    protected readonly SceneState Scene;
    protected readonly PauseMenu Pause;
    protected readonly WinMenu Win;
    protected readonly LoseMenu Lose;
    protected readonly UserNamePanel NamePanel;
    protected readonly HangarHelpPanel HelpPanel;
    /// <summary>
    /// Level names reported through Engine.LevelLoaded, in load order.
    /// </summary>
    protected readonly List<string> Loaded = new List<string>();

    protected LevelMenus()
    {
        Cameras();
        Scene = Singleton<SceneState>.Instance;
        var menus = Levels.Menus();
        Pause = menus.Pause;
        Win = menus.Win;
        Lose = menus.Lose;
        NamePanel = menus.NamePanel;
        HelpPanel = menus.HelpPanel;
        // Every level load is recorded, so a test can tell a reload from no load at all.
        Engine.LevelLoaded = Loaded.Add;
        // One frame lets the menus start before the scene changes state. Then Preparing and Ready
        // put the level in play.
        Engine.Step(0.02f);
        Scene.SetPreparing();
        Scene.SetReady();
    }
}

public class PauseMenuTests : LevelMenus
{
    private void ShowPause()
    {
        Engine.Press(KeyCode.Escape);
        Engine.Run(1.1f);
    }

    [Fact]
    public void EscapeShowsThePauseMenuAndContinueGoesBackToReady()
    {
        Assert.False(Pause.gameObject.activeSelf);
        ShowPause();
        Assert.Equal(StateScenes.Pause, Scene.CurrentState);
        Assert.True(Pause.gameObject.activeSelf);
        Assert.Equal(new[] { "Paused", "Continue", "Reset level", "Main menu", "Exit game" },
                     new[] { Pause.PauseLabel.text, Pause.ContinueLabel.text, Pause.ResetLevelLabel.text, Pause.MainMenuLabel.text, Pause.ExitGameLabel.text });
        // Continue both hides the menu and returns the scene to Ready.
        Pause.ContinueButtonClick();
        Assert.Equal(StateScenes.Ready, Scene.CurrentState);
        Assert.False(Pause.gameObject.activeSelf);
    }

    [Fact]
    public void TheAppPausingShowsThePauseMenu()
    {
        // An application pause brings up the same menu as Escape.
        Engine.Pause(true);
        Engine.Run(1.1f);
        Assert.True(Pause.gameObject.activeSelf);
    }

    [Fact]
    public void ResetLevelReloadsTheLevel()
    {
        ShowPause();
        // Reset waits before loading: nothing is loaded after 0.2 seconds, and the level is loaded
        // by 0.4. The old menu object is then destroyed, which Unity's overloaded == reports as
        // null.
        Pause.ResetLevelButtonClick();
        Engine.Run(0.2f);
        Assert.Empty(Loaded);
        Engine.Run(0.2f);
        Assert.Equal(new[] { "Asteroids" }, Loaded);
        Assert.True(Pause == null);
    }

    [Fact]
    public void MainMenuAndExitGameLeave()
    {
        ShowPause();
        // ExitGameButtonClick quits after the same short delay. The main menu button still works
        // afterwards and loads MainMenu.
        Pause.ExitGameButtonClick();
        Engine.Run(0.4f);
        Assert.True(Engine.HasQuit);
        Pause.MainMenuButtonClick();
        Engine.Run(0.4f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}

public class WinMenuTests : LevelMenus
{
    private void WinWith(int coins, float points)
    {
        // A user name is set, because without one the name panel opens over the end menu.
        Singleton<GameState>.Instance.UserName = "Ada";
        Scene.AddMoney(coins);
        Scene.AddImpact(points);
        // One enemy is added and removed in Ready, which wins after one second. The 3.2 seconds
        // leave time for the win menu to show.
        Scene.InitializeEnemies(1);
        Scene.RemoveEnemy();
        Engine.Run(3.2f);
    }

    [Fact]
    public void TheScoresAreShownAndTheCoinsCountedUp()
    {
        // Marking the hangar help as already answered keeps HelpPanel hidden in this test.
        PlayerPrefs.SetInt("ShowHangarHelp", 1);
        WinWith(10, 30);
        Assert.True(Win.gameObject.activeSelf);
        Assert.Equal("Level passed", Win.TitleLabel.text);
        Assert.Equal(new[] { "Next level", "Hangar", "Star map", "Main menu" },
                     new[] { Win.Button1Label.text, Win.Button2Label.text, Win.Button3Label.text, Win.Button4Label.text });
        Assert.Equal("30 p", Win.PointsLabel.text);
        Assert.Equal("30", Win.FacebookPresentLabel.text);
        // Total money starts at the saved 250 and counts up to 260 over the following seconds.
        Assert.Equal("250", Win.TotalMoneyLabel.text);
        Engine.Run(2.1f);
        Assert.Equal("260", Win.TotalMoneyLabel.text);
        Assert.False(HelpPanel.gameObject.activeSelf);
        // FlurryAndroid.Events records each analytics event with its parameters. A win logs the
        // planet and the level passed.
        Assert.Contains(FlurryAndroid.Events, e => e.Key == "LevelPassed" && e.Value["Asteroids passed"] == "Level 1");
    }

    [Fact]
    public void NextLevelSavesAndGoesThroughTheLoadingLevel()
    {
        WinWith(10, 30);
        // NextLevelClick saves the cleared level and scores before leaving. Asteroids goes to 2,
        // Mine unlocks at 1, money is 260 and points 30. The move goes through AsteroidsLoading,
        // with NextLevel naming the target.
        Win.NextLevelClick();
        Engine.Run(0.4f);
        var state = Singleton<GameState>.Instance;
        Assert.Equal(new[] { 2, 1, 260, 30 }, new[] { state.AsteroidsLevel, state.MineLevel, state.Money, state.Points });
        Assert.Equal("AsteroidsLoading", Application.loadedLevelName);
        Assert.Equal("Asteroids", state.NextLevel);
    }

    [Fact]
    public void HangarSavesTheLevelToo()
    {
        WinWith(10, 30);
        Win.HangarClick();
        Engine.Run(0.4f);
        Assert.Equal("Hangar", Application.loadedLevelName);
        Assert.Equal(2, Singleton<GameState>.Instance.AsteroidsLevel);
        Assert.Equal(260, PlayerPrefs.GetInt("Money"));
    }

    [Fact]
    public void NothingHappensWhileSomethingCoversTheMenu()
    {
        WinWith(10, 30);
        // While Tapado is true every button is ignored, so nothing is saved and the level stays
        // loaded.
        Win.Tapado = true;
        Win.NextLevelClick();
        Win.StarMapClick();
        Win.MainMenuClick();
        Engine.Run(0.4f);
        Assert.Equal("Asteroids", Application.loadedLevelName);
        Assert.Equal(1, Singleton<GameState>.Instance.AsteroidsLevel);
    }

    [Fact]
    public void TheHangarHelpFollowsTheCountWhenNothingIsBoughtYet()
    {
        // Without the ShowHangarHelp key, the help panel opens about a second after the win, and
        // the win menu is marked Tapado beneath it.
        WinWith(3, 1);
        Engine.Run(1);
        Assert.True(HelpPanel.gameObject.activeSelf);
        Assert.True(Win.Tapado);
        Assert.Equal("Go to the hangar?", HelpPanel.HelpLabel4.text);
    }
}

public class LoseMenuTests : LevelMenus
{
    public LoseMenuTests()
    {
        // With a name already set, losing goes straight to the lose menu. The 100 damage empties
        // the shield, and 5.2 seconds cover the four-second detonation and the menu's appearance.
        Singleton<GameState>.Instance.UserName = "Ada";
        Scene.AddMoney(7);
        Scene.DecreaseShield(100);
        Engine.Run(5.2f);
    }

    [Fact]
    public void RetrySavesTheScoresAndReplaysThroughTheLoadingLevel()
    {
        Assert.True(Lose.gameObject.activeSelf);
        Assert.Equal("You lose", Lose.TitleLabel.text);
        Assert.Equal("Retry", Lose.Button1Label.text);
        // Retry saves 250 plus 7 coins but no level, then replays Asteroids through its loading
        // level.
        Lose.RetryClick();
        Engine.Run(0.4f);
        Assert.Equal("AsteroidsLoading", Application.loadedLevelName);
        Assert.Equal("Asteroids", Singleton<GameState>.Instance.NextLevel);
        Assert.Equal(257, Singleton<GameState>.Instance.Money);
        Assert.Equal(1, Singleton<GameState>.Instance.AsteroidsLevel);
        Assert.Contains(FlurryAndroid.Events, e => e.Key == "ActionAfterLose" && e.Value["Asteroids"] == "Retry");
    }

    [Fact]
    public void StarMapSavesTheScores()
    {
        // Star map also saves the scene's coins before loading StarMap.
        Lose.StarMapClick();
        Engine.Run(0.4f);
        Assert.Equal("StarMap", Application.loadedLevelName);
        Assert.Equal(257, PlayerPrefs.GetInt("Money"));
    }
}

public class UserNamePanelTests : LevelMenus
{
    public UserNamePanelTests()
    {
        // No user name is set here, so losing brings up the name panel over the lose menu.
        Scene.DecreaseShield(100);
        Engine.Run(5.4f);
    }

    [Fact]
    public void AGameWithNoNameAsksForOneAndKeepsIt()
    {
        Assert.True(NamePanel.gameObject.activeSelf);
        Assert.True(Lose.Tapado);
        Assert.Equal("Enter your name", NamePanel.TitleLabel1.text);
        // Accepting an empty input keeps the panel open. A non-empty name closes it, clears Tapado
        // on the lose menu and stores the name.
        NamePanel.AccetClick();
        Assert.True(NamePanel.gameObject.activeSelf);
        NamePanel.InputUI.value = "Ada";
        NamePanel.AccetClick();
        Assert.False(NamePanel.gameObject.activeSelf);
        Assert.False(Lose.Tapado);
        Assert.Equal("Ada", PlayerPrefs.GetString("UserName"));
    }

    [Fact]
    public void EscapeClosesItWithoutAName()
    {
        // Escape closes the panel and leaves the name empty.
        Engine.Press(KeyCode.Escape);
        Engine.Step(0.02f);
        Assert.False(NamePanel.gameObject.activeSelf);
        Assert.False(Win.Tapado);
        Assert.Equal("", Singleton<GameState>.Instance.UserName);
    }
}

public class HangarHelpPanelTests : LevelMenus
{
    public HangarHelpPanelTests()
    {
        // Each test starts with the hangar help panel shown over the level.
        HelpPanel.ShowHelpPanel();
    }

    [Fact]
    public void YesRemembersAndOpensTheHangar()
    {
        Assert.Equal("Yes", HelpPanel.ButtonYesLabel.text);
        // Yes stores ShowHangarHelp as 1 at once and loads the Hangar after the short delay.
        HelpPanel.YesClick();
        Assert.Equal(1, PlayerPrefs.GetInt("ShowHangarHelp"));
        Engine.Run(0.4f);
        Assert.Equal("Hangar", Application.loadedLevelName);
    }

    [Fact]
    public void NoRemembersAndHides()
    {
        // No hides the panel and still writes the ShowHangarHelp key. Escape, below, hides it
        // without writing the key.
        HelpPanel.NoClick();
        Assert.False(HelpPanel.gameObject.activeSelf);
        Assert.False(Win.Tapado);
        Assert.True(PlayerPrefs.HasKey("ShowHangarHelp"));
    }

    [Fact]
    public void EscapeHidesWithoutRemembering()
    {
        Engine.Press(KeyCode.Escape);
        Engine.Step(0.02f);
        Assert.False(HelpPanel.gameObject.activeSelf);
        Assert.False(Lose.Tapado);
        Assert.False(PlayerPrefs.HasKey("ShowHangarHelp"));
    }
}

public class RateGamePanelTests : World
{
    private readonly RateGamePanel panel;
    private readonly Tapable below;
    /// <summary>
    /// Counts calls to the review page hook that the constructor installs on GameState.
    /// </summary>
    private int reviews;

    public RateGamePanelTests() : base("MainMenu")
    {
        // The Tapable below stands for the menu the panel covers, and opening the panel sets its
        // Tapado flag.
        below = new GameObject("MainMenu", typeof(Tapable)).GetComponent<Tapable>();
        panel = Fill(Make<RateGamePanel>());
        panel.gameObject.AddComponent<TweenScale>();
        panel.TapablePanel = below;
        Wake(panel);
        Engine.Step(0.02f);
        // The review hook is replaced by a counter, so Yes can be checked without opening a page.
        Singleton<GameState>.Instance.ShowReviewPage = () => reviews++;
        panel.ShowRateGamePanel();
    }

    [Fact]
    public void YesRemembersAndShowsTheReviewPage()
    {
        Assert.True(below.Tapado);
        Assert.Equal("Do you like the game?", panel.RateGame1.text);
        // Yes stores ConstValues.GameRated as 1, calls the review hook once, hides the panel and
        // releases the menu below.
        panel.YesClick();
        Assert.Equal(1, PlayerPrefs.GetInt(ConstValues.GameRated));
        Assert.Equal(1, reviews);
        Assert.False(panel.gameObject.activeSelf);
        Assert.False(below.Tapado);
    }

    [Fact]
    public void NoAndEscapeJustHide()
    {
        // No and Escape both hide the panel without storing GameRated or calling the review hook.
        panel.NoClick();
        Assert.False(panel.gameObject.activeSelf);
        panel.ShowRateGamePanel();
        Engine.Press(KeyCode.Escape);
        Engine.Step(0.02f);
        Assert.False(panel.gameObject.activeSelf);
        Assert.False(below.Tapado);
        Assert.Equal(0, reviews);
        Assert.False(PlayerPrefs.HasKey(ConstValues.GameRated));
    }
}

public class SettingsPanelTests : World
{
    private SettingsPanel Open(string culture = "en-US")
    {
        // The system culture chosen here decides which privacy object the panel activates.
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        var panel = Fill(Make<SettingsPanel>());
        panel.PrivacyButton = new GameObject("Privacy", typeof(UIButton)).GetComponent<UIButton>();
        // All privacy objects start inactive, so the test can see which one the panel turns on.
        foreach (var privacy in new[] { panel.PrivacyEs, panel.PrivacyEn, panel.PrivacyFr, panel.PrivacyIt, panel.PrivacyDe, panel.PrivacyPo }) privacy.SetActive(false);
        Wake(panel);
        Engine.Step(0.02f);
        return panel;
    }

    public SettingsPanelTests() : base("Settings") { }

    [Fact]
    public void ChecksFollowTheSettingsAndEachToggleFlipsAndKeepsIt()
    {
        // Sound effects are off before the panel opens, so that check starts hidden while the
        // other two show.
        Singleton<Settings>.Instance.SoundEffects = 0;
        var panel = Open();
        Assert.Equal(new[] { true, false, true }, new[] { panel.CheckMusic.activeSelf, panel.CheckSoundEffects.activeSelf, panel.CheckLocation.activeSelf });
        Assert.Equal("Music", panel.MusicLabel.text);
        Assert.True(Singleton<AudioManager>.Instance.MusicIsPaying);
        // Each click flips its setting and its check mark. The music click also stops or restarts
        // the music.
        panel.MusicClick();
        Assert.False(panel.CheckMusic.activeSelf);
        Assert.False(Singleton<AudioManager>.Instance.MusicIsPaying);
        panel.MusicClick();
        Assert.True(Singleton<AudioManager>.Instance.MusicIsPaying);
        panel.SoundEffectsClick();
        panel.LocationClick();
        // The location setting is stored under "LocationServices".
        Assert.Equal(new[] { 1, 1, 0 }, new[] { PlayerPrefs.GetInt("Music"), PlayerPrefs.GetInt("SoundEffects"), PlayerPrefs.GetInt("LocationServices") });
        Assert.False(panel.CheckLocation.activeSelf);
    }

    [Fact]
    public void ThePrivacyPageFollowsTheSystemLanguage()
    {
        var panel = Open("es-ES");
        Assert.True(panel.PrivacyEs.activeSelf);
        Assert.False(panel.PrivacyEn.activeSelf);
        // The active privacy object is also the button's tweenTarget, and a click opens exactly
        // one URL.
        Assert.Same(panel.PrivacyEs, panel.PrivacyButton.tweenTarget);
        panel.PrivacyClick();
        Assert.Single(Engine.OpenedUrls);
    }

    [Fact]
    public void MainMenuAndEscapeGoBack()
    {
        var panel = Open("it-IT");
        Assert.Same(panel.PrivacyIt, panel.PrivacyButton.tweenTarget);
        panel.MainMenuClick();
        Engine.Run(0.4f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        // After a reset to Settings, Escape also goes back to MainMenu.
        Engine.Reset("Settings");
        Open();
        Engine.Press(KeyCode.Escape);
        Engine.Step(0.02f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}

public class StarMapTests : World
{
    public StarMapTests() : base("StarMap") { }

    [Fact]
    public void PlanetsShowTheSavedLevelsAndTheirButtonsLoadThem()
    {
        // One Asteroids clear leaves Earth showing level 2 and the yellow planet level 1, while
        // red and gray stay at 0.
        Singleton<GameState>.Instance.SaveLevel("Asteroids");
        var map = Make<StarMap>();
        var earth = Fill(Make<EarthPlanet>());
        var yellow = Fill(Make<YellowPlanet>());
        var red = Fill(Make<RedPlanet>());
        var gray = Fill(Make<GrayPlanet>());
        Wake(map, earth, yellow, red, gray);
        Engine.Step(0.02f);
        Assert.Equal(new[] { "Level 2", "Level 1", "Level 0", "Level 0" }, new[] { earth.ButtonLabel.text, yellow.ButtonLabel.text, red.ButtonLabel.text, gray.ButtonLabel.text });
        // Only the yellow planet shows its arrow and button and drops its off-planet image. Red
        // shows its off-planet image, and gray shows neither arrow nor button.
        Assert.Equal(new[] { false, true, true, false, false, true, false, false },
                     new[] { earth.Arrow.activeSelf, yellow.Arrow.activeSelf, yellow.Button.activeSelf, yellow.OffPlanet.activeSelf, red.Button.activeSelf, red.OffPlanet.activeSelf, gray.Arrow.activeSelf, gray.Button.activeSelf });
        Assert.True(Singleton<AudioManager>.Instance.MusicIsPaying);
        // The yellow planet's button also goes through AsteroidsLoading, with NextLevel set to
        // Mine.
        map.MineYellowClick();
        Engine.Run(0.6f);
        Assert.Equal("AsteroidsLoading", Application.loadedLevelName);
        Assert.Equal("Mine", Singleton<GameState>.Instance.NextLevel);
    }
}

public class LoadingTests : World
{
    public LoadingTests() : base("AsteroidsLoading") { }

    [Fact]
    public void TheLoadingLevelAnimatesItsDotsThenLoadsTheNextLevel()
    {
        // Engine.LoadingSeconds is set to 2, and the loop below samples the label each frame until
        // 1.9 seconds.
        Engine.LoadingSeconds = 2;
        Singleton<GameState>.Instance.NextLevel = "Volcano";
        var label = Make<UILabel>();
        label.gameObject.AddComponent<Loading>();
        var scene = Fill(Make<LoadingScene>());
        var loader = Make<LoaderRotation>();
        Wake(label, scene, loader);
        var dots = new List<string>();
        while (Time.time < 1.9f)
        {
            Engine.Step(0.02f);
            // Only changes are recorded, so the list is the sequence of distinct texts: empty,
            // then Loading with zero to three dots.
            if (dots.Count == 0 || dots[dots.Count - 1] != label.text) dots.Add(label.text);
        }
        Assert.Equal(new[] { "", "Loading", "Loading.", "Loading..", "Loading..." }, dots);
        Assert.Equal(new[] { "Points", "shield", "Movement" }, new[] { scene.GoldLabel.text, scene.ShieldLabel2.text, scene.MovLabel.text });
        Assert.InRange(loader.transform.localEulerAngles.z, 165, 170);
        // Once past two seconds, the level named by NextLevel, Volcano, is loaded.
        Engine.Run(0.2f);
        Assert.Equal("Volcano", Application.loadedLevelName);
    }
}

public class AboutTests : World
{
    public AboutTests() : base("About") { }

    [Fact]
    public void TheAboutScreenPlaysMusicAndGoesBack()
    {
        var about = Fill(Make<AboutPanel>());
        Wake(about);
        Engine.Step(0.02f);
        // The About screen starts the music, and its main menu button returns to MainMenu after
        // the short delay.
        Assert.Equal("Main menu", about.MainMenuLabel.text);
        Assert.True(Singleton<AudioManager>.Instance.MusicIsPaying);
        about.MainMenuClick();
        Engine.Run(0.4f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
