/*
 * Checks the HUD and the components driven by scene state. Each component is built with Make and
 * woken, then the SceneState singleton is driven and the engine stepped. Labels, sliders, cameras,
 * active flags and transforms are read back. They show how money, shield, temperature, frame rate,
 * camera choice, music and visual effects follow the scene state and elapsed time. The constructor
 * fetches the cameras and the scene state before any component is woken.
 */
using StandIn;
using UnityEngine;
using Xunit;
using static Host;

public class HudTests : World
{
    private readonly CameraManager cameras;
    private readonly SceneState scene;

    public HudTests()
    {
        // Cameras() returns the manager whose InitCamera, GameCamera and EndCamera the camera test
        // checks.
        cameras = Cameras();
        scene = Singleton<SceneState>.Instance;
    }

    [Fact]
    public void TheHudShowsMoneyShieldAndHeat()
    {
        var money = Make<Money>();
        var shield = Make<Shield>();
        shield.ShieldLabel = Label();
        var heat = Make<Temperature>();
        Wake(money, shield, heat);
        scene.SetReady();
        scene.AddMoney(5);
        scene.DecreaseShield(25);
        Singleton<TemperatureState>.Instance.Increase(95);
        // A zero-length step lets the components refresh without moving time. 250 plus 5 coins
        // reads 255, 25 damage leaves the shield slider at 0.75, and 95 degrees shows as 0.5.
        Engine.Step(0);
        Assert.Equal("255", money.GetComponent<UILabel>().text);
        Assert.Equal("Shield", shield.ShieldLabel.text);
        Assert.Equal(0.75f, shield.GetComponent<UISlider>().value);
        Assert.Equal(0.5f, heat.GetComponent<UISlider>().value);
        // Shield damage past zero leaves the slider at 0, while a cold cannon still shows 0.01
        // rather than an empty bar.
        scene.DecreaseShield(100);
        Singleton<TemperatureState>.Instance.CurrentTemperature = 0;
        Engine.Step(0);
        Assert.Equal(0f, shield.GetComponent<UISlider>().value);
        Assert.Equal(0.01f, heat.GetComponent<UISlider>().value);
    }

    [Fact]
    public void TheFpsCounterShowsTheMeanFrameRateInItsColour()
    {
        var fps = Make<FpsCounter>();
        Wake(fps);
        // Frames of 0.02 seconds average 50 FPS and show green. Frames of 0.1 seconds average 10
        // FPS and turn the label red. The text keeps one decimal.
        Engine.Run(0.6f, 0.02f);
        var label = fps.GetComponent<UILabel>();
        Assert.Equal("50.0 FPS", label.text);
        Assert.Equal(Color.green, label.color);
        Engine.Run(1.2f, 0.1f);
        Assert.Equal("10.0 FPS", label.text);
        Assert.Equal(Color.red, label.color);
    }

    [Fact]
    public void OneCameraFollowsEachStateAndTheHudShowsOnlyInReady()
    {
        var ui = Make<ShowUI>();
        Wake(ui);
        // Before any state change only the init camera is enabled and active.
        Engine.Step(0.02f);
        Assert.True(cameras.InitCamera.enabled && cameras.InitCamera.gameObject.activeSelf);
        Assert.False(cameras.GameCamera.gameObject.activeSelf || cameras.EndCamera.gameObject.activeSelf);
        // Preparing switches to the game camera and tags it MainCamera. The HUD stays hidden until
        // Ready.
        scene.SetPreparing();
        Assert.Equal("MainCamera", cameras.GameCamera.tag);
        Assert.False(ui.gameObject.activeSelf);
        scene.SetReady();
        Assert.True(ui.gameObject.activeSelf);
        // Detonating moves to the end camera, clears the game camera's tag and hides the HUD
        // again.
        scene.SetDetonating();
        Assert.True(cameras.EndCamera.enabled && cameras.EndCamera.gameObject.activeSelf);
        Assert.Null(cameras.GameCamera.tag);
        Assert.False(ui.gameObject.activeSelf);
    }

    [Fact]
    public void TheMusicFollowsTheStateChanges()
    {
        var music = Make<MusicManager>();
        Wake(music);
        Engine.Step(0.02f);
        var audio = Singleton<AudioManager>.Instance;
        // Music plays only in Ready; Preparing, Pause and Win all leave it stopped.
        scene.SetPreparing();
        Assert.False(audio.MusicIsPaying);
        scene.SetReady();
        Assert.True(audio.MusicIsPaying);
        scene.SetPause();
        Assert.False(audio.MusicIsPaying);
        scene.SetReady();
        Assert.True(audio.MusicIsPaying);
        scene.SetWin();
        Assert.False(audio.MusicIsPaying);
    }

    [Fact]
    public void EffectsMoveAndTheLandingSmokeEndsWhenPreparing()
    {
        var number = Make<Number>();
        // Number is placed under a parent named NumberEffect at (4, 10, 0), and only its local
        // position is checked.
        number.transform.parent = new GameObject("NumberEffect").transform;
        number.transform.parent.position = new Vector3(4, 10, 0);
        var planet = Make<SU_Planet>();
        planet.planetRotation = new Vector3(0, 10, 0);
        var smoke = Make<LandingSmoke>();
        var rock = Make<ConverToStaticWhenReady>();
        Wake(number, planet, smoke, rock);
        // One second runs in quarter-second frames. Over it the number rises 1 unit, the planet
        // turns 10 degrees about y at its set rate, and the smoke's sizeGrow reaches 2.
        Engine.Run(1, 0.25f);
        Assert.Equal(1, number.transform.localPosition.y, 3);
        Assert.Equal(10, planet.transform.localEulerAngles.y, 3);
        Assert.Equal(2, smoke.GetComponent<ParticleAnimator>().sizeGrow, 3);
        // Preparing hides the landing smoke. The rock turns static only once the scene is Ready.
        scene.SetPreparing();
        Assert.False(smoke.gameObject.activeSelf);
        Assert.False(rock.gameObject.isStatic);
        scene.SetReady();
        Assert.True(rock.gameObject.isStatic);
    }
}
