/*
 * Builds the Mine level in a test scene and checks how its insects move, attack, die and are
 * spawned. The MineLevel constructor sets the saved levels, places the landed ship at the origin,
 * creates the insect pool and one prefab per insect kind, and then drives the scene through
 * Preparing to Ready, so every test starts with a ready ship. InsectManagerTests add a manager
 * wired to waypoints and record the spawns it makes over time. InsectTests skip the manager and
 * use Send to put one insect on a chosen route. Both share the pool and the prefabs through the
 * protected fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using StandIn;
using UnityEngine;
using Xunit;
using static Host;
using Object = UnityEngine.Object;

/// <summary>The Mine level as its scene holds it: the landed ship, the route's points and the insects' pool.</summary>
public abstract class MineLevel : ReadyShip
{
    /// <summary>
    /// Transforms of the prefabs made once in the constructor; tests pass them to Send, and the
    /// manager tests assign them to the manager.
    /// </summary>
    protected readonly Transform Ant, Scorpion, Spider, Wasp;
    protected readonly SpawnPool Pool;

    protected MineLevel() : base("Mine")
    {
        // SetLevels takes the asteroids, mine and volcano levels in that order, as the saved-user
        // assertion in WebSyncTests shows; the manager tests replace the mine level of 1 set here.
        Singleton<GameState>.Instance.SetLevels(2, 1, 0);
        // The ship is switched on and put at the origin directly instead of flying in, so z
        // distances in these tests are measured from the ship at 0.
        Ship.Root.SetActive(true);
        Ship.Root.transform.localPosition = Vector3.zero;
        Pool = Make<SpawnPool>("InsectsPool");
        // The pool gets the shared ConstValues name, so code that looks the insect pool up by that
        // name reaches this one.
        Pool.poolName = ConstValues.InsectsPool;
        Ant = Insect<AntScript>("Ant", typeof(BoxCollider));
        Scorpion = Insect<ScorpionScript>("Scorpion", typeof(MeshCollider));
        var scorpion = Scorpion.GetComponent<ScorpionScript>();
        // The scorpion's shot leaves from a child 3 units ahead along its local z axis.
        scorpion.ShotPoint = Child(Scorpion.gameObject, "ShotPoint", new Vector3(0, 0, 3)).transform;
        scorpion.Shot = Engine.Prefab("ScorpionShot", typeof(ScorpionShot), typeof(BoxCollider));
        Spider = Insect<SpiderScript>("Spider", typeof(BoxCollider));
        var spider = Spider.GetComponent<SpiderScript>();
        // The small spider is built by the same Insect helper, so it carries the same enemy tag
        // and field values as the full-size insects.
        spider.SpiderMini = Insect<SpiderMiniScript>("SpiderMini", typeof(BoxCollider));
        spider.MiniCreationPoint = Child(Spider.gameObject, "MiniCreation", Vector3.zero).transform;
        // The three mini targets lie across z 30; the spider test expects the minis' first targets
        // in the order MiniTarget1, 2, 3.
        spider.MiniTarget1 = Point("MiniTarget1", new Vector3(-10, 0, 30)).transform;
        spider.MiniTarget2 = Point("MiniTarget2", new Vector3(10, 0, 30)).transform;
        spider.MiniTarget3 = Point("MiniTarget3", new Vector3(20, 0, 30)).transform;
        Point("SpiderMiniDirectionPoint", new Vector3(0, 0, -2));
        Wasp = Insect<WaspScript>("Wasp", typeof(CapsuleCollider));
        Wake(Pool);
        // Preparing is set before Ready, and one 0.02 s step follows so components can react to
        // Ready before any test body runs.
        Scene.SetPreparing();
        Scene.SetReady();
        Engine.Step(0.02f);
    }

    /// <summary>
    /// Creates a waypoint tagged TargetPoint with a 4-unit cube collider, so a route point has a
    /// volume around its position rather than a bare transform.
    /// </summary>
    protected static GameObject Point(string name, Vector3 position)
    {
        var point = new GameObject(name, typeof(BoxCollider)) { tag = "TargetPoint" };
        point.transform.position = position;
        point.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        return point;
    }

    /// <summary>
    /// Builds a tagged enemy prefab and fills T's fields by name through reflection. GetField
    /// returns null when T lacks a public field of that name, and the SetValue call then throws, so
    /// every T passed here must declare all seven fields. The animation lengths matter to timing:
    /// Atack lasts 1 s and LiftTail 0.5 s.
    /// </summary>
    private static Transform Insect<T>(string name, Type collider) where T : Component
    {
        var prefab = Engine.Prefab(name, typeof(T), collider, typeof(Animation), typeof(SkinnedMeshRenderer), typeof(MeshRenderer));
        prefab.tag = "Enemy";
        prefab.GetComponent<Animation>().SetLength("Atack", 1);
        prefab.GetComponent<Animation>().SetLength("LiftTail", 0.5f);
        var fields = typeof(T);
        fields.GetField("ThisRenderer").SetValue(prefab.GetComponent<T>(), prefab.GetComponent<SkinnedMeshRenderer>());
        fields.GetField("DeathRenderer").SetValue(prefab.GetComponent<T>(), prefab.GetComponent<MeshRenderer>());
        fields.GetField("AtackPoints").SetValue(prefab.GetComponent<T>(), 2);
        // DestructionMoney 5 is the amount the death tests expect in OnlySceneMoney after a kill.
        fields.GetField("DestructionMoney").SetValue(prefab.GetComponent<T>(), 5);
        var defense = fields.GetField("DefensePoints");
        // Convert.ChangeType turns the int 2 into the field's declared type, because SetValue does
        // not convert numbers itself; with 2 defense points, the second Damage(1) is the one that
        // kills.
        defense.SetValue(prefab.GetComponent<T>(), Convert.ChangeType(2, defense.FieldType));
        fields.GetField("DeathEffect").SetValue(prefab.GetComponent<T>(), Engine.Prefab("InsectDeath"));
        fields.GetField("NumberEffect").SetValue(prefab.GetComponent<T>(), Engine.Prefab("Number"));
        return prefab.transform;
    }

    /// <summary>An insect sent along the given points to the ship, as the manager would send it.</summary>
    protected T Send<T>(Transform prefab, Vector3 from, params Transform[] route) where T : InsectScript
    {
        // Up to three route points fill First, Second and Possible in order, and each missing one
        // falls back to the ship. For example, one waypoint gives First = that waypoint, with
        // Second and Possible both the ship.
        var first = route.Length > 0 ? route[0] : Ship.Root.transform;
        // The insect is spawned from the shared pool already facing its first target.
        var insect = Pool.Spawn(prefab, from, Quaternion.LookRotation(first.position - from)).GetComponent<T>();
        insect.FirstTarget = first;
        insect.SecondTarget = route.Length > 1 ? route[1] : Ship.Root.transform;
        insect.PossibleTarget = new List<Transform> { route.Length > 2 ? route[2] : Ship.Root.transform };
        insect.FinalTarget = Ship.Root.transform;
        // Both exit targets are one new point at z 200, well behind the creation point, so a
        // leaving insect moves away from the ship.
        insect.ExitTarget1 = insect.ExitTarget2 = Point("Exit", new Vector3(0, 0, 200)).transform;
        insect.Ship = Ship.Damage;
        // Init runs only after every target and the ship reference are set.
        insect.Init();
        return insect;
    }
}

public class InsectManagerTests : MineLevel
{
    /// <summary>
    /// Wires a manager to a fixed layout: creation at z 150, exits at x ±60 on that line, first and
    /// second targets at x ±20 on z 110 and 70, wasp copies 10 units higher, and possible targets
    /// near the ship. The mine level passed in is the only value that changes between the two
    /// tests.
    /// </summary>
    private InsectManager Manager(int mineLevel)
    {
        Singleton<GameState>.Instance.SetLevels(2, mineLevel, 0);
        var manager = Make<InsectManager>();
        manager.Ant = Ant;
        manager.Scorpion = Scorpion;
        manager.Spider = Spider;
        manager.Wasp = Wasp;
        manager.InsectCreationPoint = Point("Creation", new Vector3(0, 0, 150)).transform;
        manager.ExitTarget1 = Point("Exit1", new Vector3(-60, 0, 150)).transform;
        manager.ExitTarget2 = Point("Exit2", new Vector3(60, 0, 150)).transform;
        manager.FirstTarget1 = Point("First1", new Vector3(-20, 0, 110)).transform;
        manager.FirstTarget2 = Point("First2", new Vector3(20, 0, 110)).transform;
        manager.SecondTarget1 = Point("Second1", new Vector3(-20, 0, 70)).transform;
        manager.SecondTarget2 = Point("Second2", new Vector3(20, 0, 70)).transform;
        manager.WaspFirstTarget1 = Point("WaspFirst1", new Vector3(-20, 10, 110)).transform;
        manager.WaspFirstTarget2 = Point("WaspFirst2", new Vector3(20, 10, 110)).transform;
        manager.WaspSecondTarget1 = Point("WaspSecond1", new Vector3(-20, 10, 70)).transform;
        manager.WapsSecondTarget2 = Point("WaspSecond2", new Vector3(20, 10, 70)).transform;
        manager.FinalTarget = Ship.Root.transform;
        manager.PossibleAntTarget = new List<Transform> { Point("AntTarget", new Vector3(0, 0, 30)).transform };
        manager.PossibleScorpionTarget = new List<Transform> { Point("ScorpionTarget", new Vector3(0, 0, 50)).transform };
        manager.PossibleWaspTarget = new List<Transform> { Point("WaspTarget", new Vector3(0, 10, 30)).transform };
        // The manager is woken and stepped first, and the scene then goes Preparing to Ready
        // again, so the change to Ready happens while the manager is in the scene.
        Wake(manager);
        Engine.Step(0.02f);
        Scene.SetPreparing();
        Scene.SetReady();
        return manager;
    }

    [Fact]
    public void TheFirstLevelSendsTwentyFiveAntsAlongTheirPathsEveryThreeSeconds()
    {
        // With ShieldLevel 5, each hit loses 75 percent (15 percent per level, as ShipDamageTests
        // check) during the 75 seconds of ant bites.
        Singleton<Improvements>.Instance.ShieldLevel = 5;
        Manager(1);
        // Spawns over 75 s, kept as time and insect pairs; 25 spawns 3 s apart fit that span on
        // level 1.
        var spawns = Spawns<InsectScript>(75);
        Assert.Equal(25, spawns.Count);
        Assert.Equal(3, spawns[1].Key - spawns[0].Key, 1);
        Assert.All(spawns, s => Assert.IsType<AntScript>(s.Value));
        // Targets run First, Second, Possible, then Final; the last is named SpaceShip because the
        // ship was built under that name.
        var route = spawns.Last().Value.targets.Select(t => t.name).ToList();
        Assert.Contains(route[0], new[] { "First1", "First2" });
        // An ant keeps to one side: First1 leads to Second1, and First2 to Second2.
        Assert.Equal(route[0].Replace("First", "Second"), route[1]);
        Assert.Equal(new[] { "AntTarget", "SpaceShip" }, route.Skip(2));
    }

    [Fact]
    public void LaterLevelsSendTheirMixFasterAndWaspsFlyTheirOwnPath()
    {
        Manager(7);
        var spawns = Spawns<InsectScript>(30);
        // On mine level 7 the gap is 2.46 s instead of 3, checked to one decimal.
        Assert.Equal(2.46f, spawns[1].Key - spawns[0].Key, 1);
        // Within 30 s the mix includes all four kinds: ant, scorpion, spider and wasp.
        Assert.Equal(4, spawns.Select(s => s.Value.GetType()).Distinct().Count());
        var wasp = spawns.First(s => s.Value is WaspScript).Value;
        Assert.StartsWith("WaspFirst", wasp.targets[0].name);
        Assert.Equal("WaspTarget", wasp.targets[2].name);
    }
}

public class InsectTests : MineLevel
{
    [Fact]
    public void AnAntWalksItsRouteBitesTheShipThenLeaves()
    {
        // Starts at z 60 with one waypoint at z 40; the rest of the route falls back to the ship.
        var ant = Send<AntScript>(Ant, new Vector3(0, 0, 60), Point("Waypoint", new Vector3(0, 0, 40)).transform);
        // indexTarget 1 means the waypoint is behind it, and the ant is still on the ground at y
        // 0.
        StepUntil(() => ant.indexTarget == 1);
        Assert.Equal(0, ant.transform.position.y);
        StepUntil(() => ant.animation.IsPlaying("LiftTail"));
        var attack = Time.time;
        // The shield first drops about one second after LiftTail starts, which is the length given
        // to Atack in Insect.
        StepUntil(() => Scene.ShieldPoints < 100);
        Assert.Equal(1, Time.time - attack, 1);
        Engine.Run(6);
        // Six seconds later the shield stands at 94, 6 below its starting 100, and the ant is back
        // past z 20, heading for the exit.
        Assert.Equal(94, Scene.ShieldPoints);
        Assert.True(ant.transform.position.z > 20);
    }

    [Fact]
    public void AnAntTakesItsHitsThenDiesPaysAndIsDespawned()
    {
        // With no route, every target is the ship, and the start at z 100 keeps the ant far from
        // it during the test.
        var ant = Send<AntScript>(Ant, new Vector3(0, 0, 100));
        Engine.Step(0.02f);
        // One enemy is counted, so this ant's death leaves none, and the scene reaches Win about a
        // second later.
        Scene.InitializeEnemies(1);
        Assert.True(ant.Damage(1));
        Assert.Equal(new[] { "InsectImpact" }, Engine.ClipsPlayed);
        Assert.Equal(0, Scene.OnlySceneMoney);
        // The second hit uses up the 2 defense points: the ant pays 5, its collider turns off, and
        // the skinned renderer gives way to the death mesh.
        ant.Damage(1);
        Assert.Equal(5, Scene.OnlySceneMoney);
        Assert.False(ant.GetComponent<BoxCollider>().enabled);
        Assert.True(ant.GetComponent<MeshRenderer>().enabled);
        Assert.False(ant.GetComponent<SkinnedMeshRenderer>().enabled);
        // Hitting a dead ant pays nothing more.
        ant.Damage(1);
        Assert.Equal(5, Scene.OnlySceneMoney);
        Engine.Run(1.1f);
        Assert.Equal(StateScenes.Win, Scene.CurrentState);
        Engine.Run(2);
        // Two seconds after Win, the pool has despawned the ant, which leaves its object inactive.
        Assert.False(ant.gameObject.activeSelf);
    }

    [Fact]
    public void AScorpionStopsAtItsSpotAndShootsTheShip()
    {
        // Starts at z 20 with its stop at z 12, close enough that it settles within 1.5 s.
        var scorpion = Send<ScorpionScript>(Scorpion, new Vector3(0, 0, 20), Point("ScorpionSpot", new Vector3(0, 0, 12)).transform);
        Engine.Run(1.5f);
        var spot = scorpion.transform.position;
        // Shots are recorded for 2.5 s while the scorpion holds its position, and they come one
        // second apart.
        var shots = Spawns<ScorpionShot>(2.5f);
        Assert.Equal(spot, scorpion.transform.position);
        Assert.Equal(1, shots[1].Key - shots[0].Key, 1);
        Engine.Run(2);
        // The first shot has been destroyed within the next 2 s, so Unity's equality against null
        // is true.
        Assert.True(shots[0].Value == null);
        Assert.True(Scene.ShieldPoints < 100);
        // A remainder of 1 holds when every hit removes 3 points from 100 (100, 97, 94, ...).
        Assert.Equal(1, Scene.ShieldPoints % 3);
    }

    [Fact]
    public void ADyingSpiderLeavesThreeSmallOnesThatGoForTheShip()
    {
        var spider = Send<SpiderScript>(Spider, new Vector3(0, 0, 100));
        Engine.Step(0.02f);
        Scene.InitializeEnemies(1);
        // The first hit leaves the spider alive, so no minis exist yet.
        spider.Damage(1);
        Assert.Empty(Object.FindObjectsOfType(typeof(SpiderMiniScript)));
        // The killing hit creates three minis, each sent first to its own MiniTarget in order.
        spider.Damage(1);
        var minis = Object.FindObjectsOfType(typeof(SpiderMiniScript)).Cast<SpiderMiniScript>().ToList();
        Assert.Equal(new[] { "MiniTarget1", "MiniTarget2", "MiniTarget3" }, minis.Select(m => m.FirstTarget.name));
        StepUntil(() => Scene.ShieldPoints < 100);
        // When the shield first drops, every mini is within z 0 to 8, near the ship at the origin.
        Assert.All(minis, m => Assert.InRange(m.transform.position.z, 0, 8));
        // The scene is still Ready, not Win, though the one counted enemy has died.
        Assert.Equal(StateScenes.Ready, Scene.CurrentState);
    }

    [Fact]
    public void AWaspFliesAndFallsWhenKilled()
    {
        // Flies at y 10 toward a waypoint at the same height.
        var wasp = Send<WaspScript>(Wasp, new Vector3(0, 10, 100), Point("High", new Vector3(0, 10, 50)).transform);
        Engine.Run(1);
        Assert.Equal(10, wasp.transform.position.y, 1);
        // After one second it has gone from z 100 to about z 90, holding its height.
        Assert.Equal(90, wasp.transform.position.z, 0);
        Assert.True(wasp.Damage(1));
        // An InsectDeath effect is already in the scene after the first, non-killing hit.
        Assert.Contains(Object.FindObjectsOfType(typeof(GameObject)), g => g.name == "InsectDeath(Clone)");
        wasp.Damage(1);
        Assert.Equal(5, Scene.OnlySceneMoney);
        Engine.Run(1);
        // One second after the kill, the wasp has dropped from y 10 to the ground at y 0.
        Assert.Equal(0, wasp.transform.position.y);
    }
}
