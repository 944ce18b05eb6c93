// The engine's part for the Asteroids level, whose scene is not here: the level's objects with the
// game's own scripts, wired as the scene would wire them. The art is blank placeholders.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Cannon;
using Assets.Scripts.Effects;
using PathologicalGames;
using StandIn;
using UnityEngine;
using static Host;

/// <summary>
/// Plain holder for the scripts Ship(name) wires, so the level and the example reach each part
/// without searching the hierarchy.
/// </summary>
public sealed class Ship
{
    public GameObject Root;
    public InitializeShip Arrival;
    public RecibeDamage Damage;
    public CannonMovementScript Aim;
    public ShotScript Shot;
    public CannonScript Left, Right;
    public LaserPointerScript Laser;
    public PropulsionScript Propulsion;
}

public sealed class Menus
{
    public PauseMenu Pause;
    public WinMenu Win;
    public LoseMenu Lose;
    public UserNamePanel NamePanel;
    public HangarHelpPanel HelpPanel;
}

/// <summary>
/// What Asteroids() returns: the ship and menus, plus the asteroid manager, joystick and fire
/// button that the example drives or watches.
/// </summary>
public sealed class AsteroidsLevel
{
    public Ship Ship;
    public Menus Menus;
    public AsteroidManager Asteroids;
    public EasyJoystick Joystick;
    public EasyButton FireButton;
}

public static class Levels
{
    /// <summary>
    /// Every effect, projectile and asteroid prefab goes through here, with the script types handed
    /// on to Engine.Prefab.
    /// </summary>
    private static GameObject Effect(string name, params System.Type[] scripts) { return Engine.Prefab(name, scripts); }

    /// <summary>The ship, hidden by its arrival script until the hyperspace effect brings it in.</summary>
    public static Ship Ship(string name)
    {
        var ship = new Ship();
        // The root sits under an anchor at z -5 with local z 200; the anchor is unrotated and
        // unscaled, so the ship ends up at world z 195.
        var anchor = new GameObject(name + "Anchor");
        anchor.transform.position = new Vector3(0, 0, -5);
        ship.Root = new GameObject(name) { tag = "Ship" };
        // Made inactive before any script is added, so AddComponent wakes nothing and every field
        // below is set before an Awake runs; the children made by Child stay inactive in the
        // hierarchy through the root.
        ship.Root.SetActive(false);
        ship.Root.transform.parent = anchor.transform;
        ship.Root.transform.localPosition = new Vector3(0, 0, 200);
        ship.Root.AddComponent<BoxCollider>().size = new Vector3(40, 30, 10);
        var animation = ship.Root.AddComponent<Animation>();
        animation.SetLength("RotateDome", 1.5f);
        animation.SetLength("LeftCannonShot", 0.2f);
        animation.SetLength("RightCannonShot", 0.2f);
        ship.Root.AddComponent<ShipScript>();
        // RecibeDamage gets its explosion prefab and four points around the root: 10 to the left
        // and right, and 5 above and below.
        ship.Damage = ship.Root.AddComponent<RecibeDamage>();
        ship.Damage.ShipExplosionEffect = Effect("ShipExplosion");
        ship.Damage.ShipExplosionPosition1 = Child(ship.Root, "Explosion1", new Vector3(-10, 0, 0)).transform;
        ship.Damage.ShipExplosionPosition2 = Child(ship.Root, "Explosion2", new Vector3(10, 0, 0)).transform;
        ship.Damage.ShipExplosionPosition3 = Child(ship.Root, "Explosion3", new Vector3(0, 5, 0)).transform;
        ship.Damage.ShipExplosionPosition4 = Child(ship.Root, "Explosion4", new Vector3(0, -5, 0)).transform;
        // The turret sits at the root's origin, and its Cannons child, also at the origin, is the
        // transform CannonMovementScript is given.
        var turret = Child(ship.Root, "Turret", Vector3.zero);
        ship.Aim = turret.AddComponent<CannonMovementScript>();
        var cannons = Child(turret, "Cannons", Vector3.zero);
        ship.Aim.Cannons = cannons.transform;
        var impact = Effect("Impact");
        var groundImpact = Effect("GroundImpact");
        // Six projectile prefabs, ProjectileL0 to ProjectileL5, share one Impact and one
        // GroundImpact prefab; Cannon reads indexes 0 to 5, so fewer than six would throw.
        var projectiles = Enumerable.Range(0, 6).Select(level =>
        {
            var projectile = Effect("ProjectileL" + level, typeof(ProjectileScript), typeof(BoxCollider));
            projectile.GetComponent<BoxCollider>().size = new Vector3(1, 1, 3);
            projectile.GetComponent<ProjectileScript>().ImpactExplosion = impact;
            projectile.GetComponent<ProjectileScript>().GroundImpactExplosion = groundImpact;
            return projectile;
        }).ToArray();
        var muzzleFlash = Effect("MuzzleFlash");
        // The cannons sit at x -3 and 3 and z 2 in the Cannons frame, each with a Muzzle 4 further
        // on, so both muzzles are at z 6, level with the laser.
        ship.Left = Cannon(cannons, "LeftCannon", -3, projectiles, muzzleFlash);
        ship.Right = Cannon(cannons, "RightCannon", 3, projectiles, muzzleFlash);
        ship.Shot = Child(cannons, "Shot", Vector3.zero).AddComponent<ShotScript>();
        ship.Shot.LeftCannon = ship.Left.transform;
        ship.Shot.RightCannon = ship.Right.transform;
        ship.Laser = Child(cannons, "Laser", new Vector3(0, 0, 6)).AddComponent<LaserPointerScript>();
        ship.Propulsion = Child(ship.Root, "Propulsion", new Vector3(0, 0, -8)).AddComponent<PropulsionScript>();
        ship.Propulsion.gameObject.AddComponent<MeshRenderer>();
        // Added last on the root: when the root is activated, its Awake and OnEnable follow those
        // of ShipScript and RecibeDamage, and the scripts on the children wake only after the
        // root's, since the tree is walked root first.
        ship.Arrival = ship.Root.AddComponent<InitializeShip>();
        ship.Root.SetActive(true);
        return ship;
    }

    private static CannonScript Cannon(GameObject cannons, string name, float x, GameObject[] projectiles, GameObject muzzleFlash)
    {
        var cannon = Child(cannons, name, new Vector3(x, 0, 2)).AddComponent<CannonScript>();
        cannon.Muzzle = Child(cannon.gameObject, "Muzzle", new Vector3(0, 0, 4)).transform;
        cannon.MuzzleEffect = muzzleFlash;
        cannon.ProjectileL0 = projectiles[0];
        cannon.ProjectileL1 = projectiles[1];
        cannon.ProjectileL2 = projectiles[2];
        cannon.ProjectileL3 = projectiles[3];
        cannon.ProjectileL4 = projectiles[4];
        cannon.ProjectileL5 = projectiles[5];
        return cannon;
    }

    /// <summary>A level's menus: the fading background, the pause, win and lose menus and their panels.</summary>
    public static Menus Menus()
    {
        // Make leaves each menu inactive, and Fill gives it a label, object, input or ten-label
        // array for each such field still null, all before any menu wakes.
        var menus = new Menus
        {
            Pause = Fill(Make<PauseMenu>()),
            Win = Fill(Make<WinMenu>()),
            Lose = Fill(Make<LoseMenu>()),
            HelpPanel = Fill(Make<HangarHelpPanel>()),
            NamePanel = Fill(Make<UserNamePanel>())
        };
        menus.HelpPanel.gameObject.AddComponent<TweenScale>();
        // Both panels share one list, which holds the Win and Lose menus as their Tapable entries.
        menus.HelpPanel.TapablePanel = menus.NamePanel.TapablePanel = new List<Tapable> { menus.Win, menus.Lose };
        menus.Win.HelpPanel = menus.Lose.HelpPanel = menus.HelpPanel;
        // Win and Lose must already carry a TweenScale, or OnFinished throws on the null; when a
        // menu's tween ends, the message goes to that menu's own object.
        OnFinished(menus.Win.GetComponent<TweenScale>(), "InitMoneyCount");
        OnFinished(menus.Lose.GetComponent<TweenScale>(), "InitMoneyCount");
        // The background is told of each menu; its TweenAlpha, which must also exist already,
        // sends ShowEnded to the background's object when it finishes.
        var background = Make<ShowMenuBackground>();
        background.PauseMenu = menus.Pause;
        background.WinMenu = menus.Win;
        background.LoseMenu = menus.Lose;
        background.UserNamePanel = menus.NamePanel;
        OnFinished(background.GetComponent<TweenAlpha>(), "ShowEnded");
        Wake(menus.Pause, menus.Win, menus.Lose, menus.HelpPanel, menus.NamePanel, background);
        return menus;
    }

    /// <summary>
    /// Builds one asteroid prefab tagged Enemy; split is the prefab it divides into, and null turns
    /// dividing off. Each call makes its own set of effect prefabs.
    /// </summary>
    private static Transform Asteroid(string name, float speed, float hits, int attack, int money, Transform split)
    {
        var prefab = Effect(name, typeof(AsteroidScript), typeof(BoxCollider));
        prefab.tag = "Enemy";
        prefab.GetComponent<BoxCollider>().size = new Vector3(8, 8, 8);
        var asteroid = prefab.GetComponent<AsteroidScript>();
        asteroid.Speed = speed;
        asteroid.DamagePoints = hits;
        asteroid.AttackPoints = attack;
        asteroid.DestructionMoney = money;
        asteroid.DestructionEffect = Effect("AsteroidExplosion");
        asteroid.NumberEffect = Effect("Number", typeof(Number));
        asteroid.DoubleNumberEffect = Effect("DoubleNumber", typeof(Number));
        asteroid.Divide = split != null;
        asteroid.SplitTransform = split;
        asteroid.DivideEffect = Effect("DivideEffect");
        return prefab.transform;
    }

    /// <summary>The Asteroids level at the level saved in PlayerPrefs.</summary>
    public static AsteroidsLevel Asteroids()
    {
        // Built first, so the singletons its CameraManager readies are in place before the music,
        // the menus and the ship wake.
        Cameras();
        var level = new AsteroidsLevel();
        Wake(Make<MusicManager>());
        level.Menus = Menus();
        level.Ship = Ship("SpaceShip");
        var arrival = Make<SceneInitializationScript>();
        arrival.HiperspaceEffect = Effect("Hyperspace", typeof(HyperspaceScript));
        arrival._initializeShipScript = level.Ship.Arrival;
        var pool = Make<SpawnPool>("AsteroidsPool");
        // The pool registers itself in its Awake under poolName, so the name must be set before
        // the Wake below.
        pool.poolName = ConstValues.AsteroidsPool;
        level.Asteroids = Make<AsteroidManager>();
        level.Asteroids.transform.position = new Vector3(0, 0, 400);
        // Order matters, since each splitting asteroid names a prefab built above it. A Great
        // asteroid (speed 10, 6 damage points, attack 40, money 5) splits into Big ones, Big
        // splits into Standard, and Standard and Fast do not split.
        level.Asteroids.StandardAsteroid = Asteroid("StandardAsteroidPrefab", 20, 1, 10, 1, null);
        level.Asteroids.FastAsteroid = Asteroid("FastAsteroidPrefab", 35, 1, 10, 2, null);
        level.Asteroids.BigAsteroid = Asteroid("BigAsteroidPrefab", 15, 3, 20, 3, level.Asteroids.StandardAsteroid);
        level.Asteroids.GreatAsteroid = Asteroid("GreatAsteroidPrefab", 10, 6, 40, 5, level.Asteroids.BigAsteroid);
        level.Joystick = Make<EasyJoystick>("Joystick");
        level.FireButton = Make<EasyButton>("FireButton");
        // These wake together in this order, so the pool is registered before the
        // AsteroidManager's Awake runs.
        Wake(arrival, pool, level.Asteroids, level.Joystick, level.FireButton);
        return level;
    }
}
