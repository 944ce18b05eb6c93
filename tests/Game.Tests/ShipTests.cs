/*
 * Checks the player's ship: how it arrives and becomes ready, how the joystick and fire button aim
 * and shoot, and how damage and destruction play out. ReadyShip is the shared base. It adds
 * cameras, the SpaceShip from Levels.Ship, and the joystick and fire button; Arrive starts the
 * arrival and steps until the scene is Ready, and Shots gathers the live projectiles. ArrivalTests
 * record each scene state change with its time so the intro sequences can be compared.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Cannon;
using StandIn;
using UnityEngine;
using Xunit;
using static Host;

public class ArrivalTests : World
{
    private readonly List<string> changes = new List<string>();

    private void Listen()
    {
        // To the nearest fifth of a second.
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, e => changes.Add(e.NewState + "@" + (System.Math.Round(Time.time * 5) / 5).ToString("F1")));
    }

    [Fact]
    public void TheHyperspaceEffectBringsTheShipInAndTheDomeMakesItReady()
    {
        var level = Levels.Asteroids();
        Listen();
        // At 0.9 s the hyperspace effect is present and the ship is still off; by 1.1 s the ship
        // is on.
        Engine.Run(0.9f);
        Assert.NotNull(GameObject.Find("Hyperspace(Clone)"));
        Assert.False(level.Ship.Root.activeSelf);
        Engine.Run(0.2f);
        Assert.True(level.Ship.Root.activeSelf);
        Engine.Run(6);
        // Preparing comes at 3.4 s and Ready at 5.0 s, and the ship settles at z -5 at full scale
        // once the effect is gone.
        Assert.Equal(new[] { "Preparing@3.4", "Ready@5.0" }, changes);
        Assert.Equal(new Vector3(0, 0, -5), level.Ship.Root.transform.position);
        Assert.Equal(Vector3.one, level.Ship.Root.transform.localScale);
        Assert.Null(GameObject.Find("Hyperspace(Clone)"));
    }

    [Fact]
    public void TheMineAndVolcanoIntrosAndTheDomeScriptPrepareTheShip()
    {
        Cameras();
        var intro = new GameObject("Intro", typeof(Animation)).GetComponent<Animation>();
        // The mine intro lasts 2 s, and the dome rotation lasts 1 s.
        intro.SetLength("Intro", 2);
        var mine = Make<MineInitialization>();
        mine.InitSceneAnimation = intro;
        var dome = Make<Preparing>();
        dome.GetComponent<Animation>().SetLength("RotateDome", 1);
        Wake(mine, dome);
        Listen();
        Engine.Run(4);
        // Ready follows Preparing by one second, the length set for RotateDome.
        Assert.Equal(new[] { "Preparing@2.6", "Ready@3.6" }, changes);
        Engine.Reset("Volcano");
        changes.Clear();
        Cameras();
        // The volcano scene gets only its intro script and no Preparing component, and in 6 s it
        // reaches only Preparing.
        Wake(Make<VolcanoInitialization>());
        Listen();
        Engine.Run(6);
        Assert.Equal(new[] { "Preparing@5.6" }, changes);
    }
}

/// <summary>A ship that has arrived and is ready, with the fire button and joystick the player touches.</summary>
public abstract class ReadyShip : World
{
    protected readonly Ship Ship;
    protected readonly SceneState Scene;
    protected readonly EasyJoystick Joystick;
    protected readonly EasyButton FireButton;

    protected ReadyShip() : this("Asteroids") { }

    /// <summary>
    /// Cameras come first, then the ship and the two controls, all in the level named by the
    /// caller, Asteroids by default.
    /// </summary>
    protected ReadyShip(string level) : base(level)
    {
        Cameras();
        Scene = Singleton<SceneState>.Instance;
        Ship = Levels.Ship("SpaceShip");
        Joystick = Make<EasyJoystick>("Joystick");
        FireButton = Make<EasyButton>("FireButton");
        Wake(Joystick, FireButton);
    }

    protected void Arrive()
    {
        Ship.Arrival.Init();
        StepUntil(() => Scene.CurrentState == StateScenes.Ready);
    }

    /// <summary>
    /// Collects the object of every live ProjectileScript, so a count reflects shots in flight at
    /// that moment.
    /// </summary>
    protected List<GameObject> Shots()
    {
        return Object.FindObjectsOfType(typeof(ProjectileScript)).Select(p => ((Component)p).gameObject).ToList();
    }
}

public class AimAndFireTests : ReadyShip
{
    [Fact]
    public void TheJoystickTurnsTheCannonsOnlyInReady()
    {
        // The joystick is held before the ship arrives; for 3 s the aim stays at zero because the
        // scene is not yet Ready.
        Joystick.JoystickTouch = new Vector2(0.5f, 0.5f);
        Ship.Arrival.Init();
        Engine.Run(3);
        Assert.Equal(Vector3.zero, Ship.Aim.transform.localEulerAngles);
        StepUntil(() => Scene.CurrentState == StateScenes.Ready);
        Engine.Step(0.02f);
        // One step after Ready, the same touch gives a yaw of 25 and a cannon pitch of 345, that
        // is -15.
        Assert.Equal(25, Ship.Aim.transform.localEulerAngles.y, 2);
        Assert.Equal(345, Ship.Aim.Cannons.localEulerAngles.x, 2);
    }

    [Fact]
    public void HoldingFireShootsFromAlternateCannonsAfterEachReload()
    {
        Arrive();
        FireButton.Pressed = true;
        Engine.Step(0.02f);
        var first = Shots().Single();
        // The first shot leaves the right cannon at positive x and raises the temperature to 10.
        Assert.True(first.transform.position.x > 0);
        Assert.True(Ship.Root.GetComponent<Animation>().IsPlaying("RightCannonShot"));
        Assert.Equal(10, Singleton<TemperatureState>.Instance.CurrentTemperature, 1);
        Engine.Run(0.6f);
        // Still one shot at about 0.62 s and two by 0.82 s, so the reload ends between those
        // times; the second shot comes from the left cannon.
        Assert.Single(Shots());
        Engine.Run(0.2f);
        Assert.Equal(2, Shots().Count);
        Assert.Contains(Shots(), s => s.transform.position.x < 0);
        Assert.Equal(2, Engine.ClipsPlayed.Count(c => c == "CannonShot"));
        Assert.Equal(2, Object.FindObjectsOfType(typeof(GameObject)).Count(g => g.name == "MuzzleFlash(Clone)"));
    }

    [Fact]
    public void AnOverheatedCannonDoesNotFireAndUpgradesShortenTheReload()
    {
        Singleton<Improvements>.Instance.ReloadTimeLevel = 5;
        Arrive();
        // At a temperature raised by 200, holding fire gives no shot for a full second.
        Singleton<TemperatureState>.Instance.Increase(200);
        FireButton.Pressed = true;
        Engine.Run(1);
        Assert.Empty(Shots());
        Singleton<TemperatureState>.Instance.CurrentTemperature = 0;
        Engine.Run(1);
        // Once cooled to 0, ReloadTimeLevel 5 gives three shots in one second.
        Assert.Equal(3, Shots().Count);
    }

    [Fact]
    public void TheShotSpeedLevelPicksTheProjectileItsSpeedAndItsDamage()
    {
        Singleton<Improvements>.Instance.ShotSpeedLevel = 2;
        Arrive();
        var target = new GameObject("Rock", typeof(BoxCollider), typeof(Enemy)) { tag = "Enemy" };
        target.transform.position = new Vector3(3, 0, 60);
        target.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        Ship.Right.Fire();
        Engine.Step(0.02f);
        var shot = Shots().Single();
        // ShotSpeedLevel 2 selects the ProjectileL2 prefab.
        Assert.Equal("ProjectileL2(Clone)", shot.name);
        var z = shot.transform.position.z;
        Engine.Step(0.1f);
        // It moves 14 units in 0.1 s, that is 140 units per second.
        Assert.Equal(14, shot.transform.position.z - z, 2);
        Engine.Run(0.5f);
        Assert.True(shot == null);
        // The hit on the Enemy earns 1 point, and no Impact effect appears.
        Assert.Equal(1, Scene.Points);
        Assert.DoesNotContain(Object.FindObjectsOfType(typeof(GameObject)), g => g.name == "Impact(Clone)");
    }

    [Fact]
    public void AHitThatDoesNotKillMakesTheImpactAndDoublePointsDoubleIt()
    {
        Singleton<Improvements>.Instance.DoublePoints = true;
        Arrive();
        var rock = new GameObject("Rock", typeof(BoxCollider), typeof(AsteroidScript)) { tag = "Enemy" };
        // With 5 damage points, the rock outlasts one shot, so the hit leaves an Impact.
        rock.GetComponent<AsteroidScript>().DamagePoints = 5;
        rock.transform.position = new Vector3(3, 0, 60);
        Ship.Right.Fire();
        Engine.Run(0.6f);
        // One hit counts 2 points because DoublePoints is on.
        Assert.Equal(2, Scene.Points);
        Assert.Single(Object.FindObjectsOfType(typeof(GameObject)), g => g.name == "Impact(Clone)");
    }

    [Fact]
    public void ShotsEndOnTerrainPastZ500OrWhenTheShipDetonates()
    {
        Arrive();
        // The scene is reset to Mine, and the ship is placed and set Ready by hand instead of
        // arriving.
        Engine.Reset("Mine");
        Cameras();
        var ship = Levels.Ship("SpaceShip");
        ship.Root.SetActive(true);
        ship.Root.transform.localPosition = Vector3.zero;
        Singleton<SceneState>.Instance.SetReady();
        Engine.Step(0.02f);
        // The ground lies in the path of the right cannon's shot at x 3 and z 60.
        var ground = new GameObject("Ground", typeof(BoxCollider)) { tag = "Terrain" };
        ground.transform.position = new Vector3(3, 0, 60);
        ship.Right.Fire();
        ship.Left.Fire();
        Engine.Run(0.7f);
        // The right shot ends on the terrain with a GroundImpact and its sound, while the left
        // shot is still flying.
        Assert.Single(Object.FindObjectsOfType(typeof(ProjectileScript)));
        Assert.Single(Object.FindObjectsOfType(typeof(GameObject)), g => g.name == "GroundImpact(Clone)");
        Assert.Contains("TerrainImpact", Engine.ClipsPlayed);
        Engine.Run(4.5f);
        // Within 4.5 s more, the left shot passes z 500 and is gone too.
        Assert.Empty(Object.FindObjectsOfType(typeof(ProjectileScript)));
        ship.Left.Fire();
        Engine.Step(0.02f);
        // A shot in flight is cleared by the next step after the scene turns Detonating.
        Singleton<SceneState>.Instance.SetDetonating();
        Engine.Step(0.02f);
        Assert.Empty(Object.FindObjectsOfType(typeof(ProjectileScript)));
    }

    [Fact]
    public void TheLaserBeamEndsAtWhatItHits()
    {
        Arrive();
        var line = Ship.Laser.GetComponent<LineRenderer>();
        Engine.Step(0.02f);
        Assert.True(line.enabled);
        // With nothing in the way, the beam reaches z 5000.
        Assert.Equal(5000, line.GetPosition(1).z);
        var rock = new GameObject("Rock", typeof(BoxCollider));
        rock.transform.position = new Vector3(0, 0, 100);
        rock.GetComponent<BoxCollider>().size = new Vector3(8, 8, 8);
        Engine.Step(0.02f);
        // An 8-unit box centred at z 100 cuts the beam to 95 instead of 5000.
        Assert.Equal(95, line.GetPosition(1).z, 2);
        // Pausing the scene turns the beam off on the next step.
        Scene.SetPause();
        Engine.Step(0.02f);
        Assert.False(line.enabled);
    }
}

public class ShipDamageTests : ReadyShip
{
    [Fact]
    public void EachShieldLevelTakes15PercentOffAHitAndAHitShakesTheShip()
    {
        Singleton<Improvements>.Instance.ShieldLevel = 3;
        Arrive();
        // At ShieldLevel 3 a hit loses 3 × 15 = 45 percent, so 10 × 0.55 = 5.5 and the shield goes
        // from 100 to 94.5.
        Ship.Damage.Damage(10);
        Assert.Equal(94.5f, Scene.ShieldPoints, 3);
        Engine.Step(0.02f);
        // The hit moves the ship off its rest point at z -5 by no more than 0.04 units.
        Assert.NotEqual(new Vector3(0, 0, -5), Ship.Root.transform.position);
        Assert.InRange((Ship.Root.transform.position - new Vector3(0, 0, -5)).magnitude, 0, 0.04f);
    }

    [Fact]
    public void AtZeroShieldTheShipBlowsUpASecondAfterDetonating()
    {
        Arrive();
        // The propulsion renderer is off while the ship is ready.
        Assert.False(Ship.Propulsion.renderer.enabled);
        // 100 damage empties the shield and switches the scene to Detonating.
        Ship.Damage.Damage(100);
        Assert.Equal(StateScenes.Detonating, Scene.CurrentState);
        Ship.Damage.Damage(100);
        // The ship still exists at 0.9 s, with its propulsion showing, and is destroyed by 1.1 s.
        Engine.Run(0.9f);
        Assert.True(Ship.Root != null);
        Assert.True(Ship.Propulsion.renderer.enabled);
        Engine.Run(0.2f);
        Assert.True(Ship.Root == null);
        // Four ShipExplosion effects and the explosion sound mark the end, and the shield stays at
        // 0.
        Assert.Equal(4, Object.FindObjectsOfType(typeof(GameObject)).Count(g => g.name == "ShipExplosion(Clone)"));
        Assert.Contains("ShipExplosion", Engine.ClipsPlayed);
        Assert.Equal(0, Scene.ShieldPoints);
    }
}
