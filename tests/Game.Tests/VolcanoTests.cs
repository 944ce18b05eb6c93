/*
 * Volcano-level tests that build the scene's objects by hand, let the engine run frame by frame,
 * and check the level's enemies from outside. VolcanoLevel's constructor lays out the ship, attack
 * point, approach zone, waypoints, flyer pool and three enemy prefabs. Each test then calls Start
 * to set the level number and move the scene to ready, and creates its enemies through One, a
 * DinoManager or the pool. The tests check state, animator flags, agent speed, shield points,
 * scene money and timing.
 */
using System.Linq;
using Assets.Scripts.Cannon;
using PathologicalGames;
using StandIn;
using UnityEngine;
using Xunit;
using static Host;
using Object = UnityEngine.Object;

/// <summary>The Volcano level as its scene holds it: the landed ship, its attack point, the waypoints and the flyers' pool.</summary>
public abstract class VolcanoLevel : World
{
    protected readonly Ship Ship;
    /// <summary>
    /// Taken from the SceneState singleton, so the tests read the same shield points, money and
    /// state that the enemies change.
    /// </summary>
    protected readonly SceneState Scene;
    protected readonly GameObject Raptor, Avestruz, Ptero;

    /// <summary>
    /// Every object is created before any test runs, so enemies woken later can find the waypoints,
    /// attack point and pool already in the scene.
    /// </summary>
    protected VolcanoLevel() : base("Volcano")
    {
        Cameras();
        Scene = Singleton<SceneState>.Instance;
        Ship = Levels.Ship("SpaceShipVolcano");
        Ship.Root.SetActive(true);
        Ship.Root.transform.localPosition = Vector3.zero;
        // An enemy charging the ship ends up here: the ostrich test expects its agent's
        // destination to be exactly (0, 0, 2).
        new GameObject("AttackPoint").transform.position = new Vector3(0, 0, 2);
        // A 60 by 40 by 4 box centred at (0, 10, 30), tagged Player, which lies between the ship
        // and the waypoints.
        var zone = new GameObject("Approach", typeof(BoxCollider)) { tag = "Player" };
        zone.transform.position = new Vector3(0, 10, 30);
        zone.GetComponent<BoxCollider>().size = new Vector3(60, 40, 4);
        // Even indices go left and odd go right, and each pair is 60 units further back: raptor
        // points are (-60,0,80), (60,0,80), (-60,0,140) and (60,0,140); ostrich points follow the
        // same pattern at x ±30 from z 100.
        for (var i = 0; i < 4; i++)
        {
            Way("RaptorWayPoint" + i, new Vector3(i % 2 == 0 ? -60 : 60, 0, 80 + 60 * (i / 2)));
            Way("AvestruzWayPoint" + i, new Vector3(i % 2 == 0 ? -30 : 30, 0, 100 + 60 * (i / 2)));
        }
        // Two mirrored routes that fall as they near the ship: i=1 gives (∓30,25,150), i=2 gives
        // (∓20,20,100) and i=3 gives (∓10,15,50).
        for (var i = 1; i <= 3; i++)
        {
            Way("PteroWayPointL" + i, new Vector3(-40 + 10 * i, 30 - 5 * i, 200 - 50 * i));
            Way("PteroWayPointR" + i, new Vector3(40 - 10 * i, 30 - 5 * i, 200 - 50 * i));
        }
        var pool = Make<SpawnPool>("PterodactilosPool");
        // The pool is named with the same constant the pterodactyl test uses to look it up in
        // PoolManager.Pools.
        pool.poolName = ConstValues.PterodactiloPool;
        Wake(pool);
        Raptor = Dinosaur("Raptor", typeof(RaptorAgent), typeof(RaptorAnimationManager), typeof(NavMeshAgent), typeof(BoxCollider));
        Avestruz = Dinosaur("Avestruz", typeof(AvestruzAgent), typeof(NavMeshAgent), typeof(MeshCollider));
        Ptero = Dinosaur("Pterodactilo", typeof(PterodactiloAgent), typeof(MeshCollider));
    }

    /// <summary>
    /// The 6-unit trigger box is why the raptor test counts a raptor within 6 units of a waypoint
    /// as having reached it.
    /// </summary>
    private static void Way(string name, Vector3 position)
    {
        var point = new GameObject(name, typeof(WayPoint), typeof(BoxCollider)) { tag = "TargetPoint" };
        point.transform.position = position;
        point.GetComponent<BoxCollider>().size = new Vector3(6, 6, 6);
    }

    /// <summary>
    /// Builds an enemy prefab from the given scripts plus an Animator, tags it Enemy, and gives it
    /// a 4-unit box or mesh collider.
    /// </summary>
    private static GameObject Dinosaur(string name, params System.Type[] scripts)
    {
        var prefab = Engine.Prefab(name, scripts.Concat(new[] { typeof(Animator) }).ToArray());
        prefab.tag = "Enemy";
        var agent = prefab.GetComponent<Enemy>();
        foreach (var effect in new[] { "DamageEffect", "NumberEffect", "DoubleNumberEffect" })
        {
            // Uses reflection to fill the public fields named after each effect with a new prefab;
            // the field must exist on the component's actual type.
            agent.GetType().GetField(effect).SetValue(agent, Engine.Prefab(effect));
        }
        var size = new Vector3(4, 4, 4);
        if (prefab.GetComponent<BoxCollider>()) prefab.GetComponent<BoxCollider>().size = size;
        else prefab.GetComponent<MeshCollider>().size = size;
        return prefab;
    }

    /// <summary>
    /// The engine takes one 0.02-second step before the scene passes through preparing into ready,
    /// so objects wake before play begins.
    /// </summary>
    protected void Start(int volcanoLevel)
    {
        Singleton<GameState>.Instance.SetLevels(2, 2, volcanoLevel);
        Engine.Step(0.02f);
        Scene.SetPreparing();
        Scene.SetReady();
    }

    /// <summary>
    /// Steps the engine one 0.02-second frame before returning, so the copy has had a frame to run
    /// before the test inspects it.
    /// </summary>
    protected T One<T>(GameObject prefab) where T : Component
    {
        var dinosaur = ((GameObject)Object.Instantiate(prefab)).GetComponent<T>();
        Engine.Step(0.02f);
        return dinosaur;
    }
}

public class DinoManagerTests : VolcanoLevel
{
    /// <summary>
    /// Gives the manager both ground prefabs, the flyer's transform, and a creation point at (0,
    /// 30, 250), beyond the farthest pterodactyl waypoint.
    /// </summary>
    private DinoManager Manager()
    {
        var manager = Make<DinoManager>();
        manager.Raptor = Raptor;
        manager.Avestruz = Avestruz;
        manager.Pterodactilo = Ptero.transform;
        manager.PterodactiloCreationPoint = new GameObject("PteroCreation").transform;
        manager.PterodactiloCreationPoint.position = new Vector3(0, 30, 250);
        Wake(manager);
        return manager;
    }

    [Fact]
    public void EachLevelHasItsRaptorsAndOstrichesOnFreeWaypoints()
    {
        // The level is set before the manager wakes; Start sets the same value again later.
        Singleton<GameState>.Instance.SetLevels(2, 2, 3);
        Manager();
        Start(3);
        var raptors = Object.FindObjectsOfType(typeof(RaptorAgent));
        Assert.Equal(3, raptors.Length);
        Assert.Single(Object.FindObjectsOfType(typeof(AvestruzAgent)));
        // Three distinct positions and three taken raptor waypoints show that no two raptors share
        // a point.
        Assert.Equal(3, raptors.Select(r => ((Component)r).transform.position).Distinct().Count());
        Assert.Equal(3, Object.FindObjectsOfType(typeof(WayPoint)).Count(w => ((WayPoint)w).Taken && w.name.StartsWith("Raptor")));
        // Level 3 sends no pterodactyl within 12 seconds.
        Assert.Empty(Spawns<PterodactiloAgent>(12));
    }

    [Fact]
    public void AboveLevelThreePterodactylsComeOneByOne()
    {
        Singleton<GameState>.Instance.SetLevels(2, 2, 4);
        Manager();
        Start(4);
        var flyers = Spawns<PterodactiloAgent>(40);
        Assert.Equal(4, flyers.Count);
        // Compared to one decimal place: the first flyer comes near 9.5 seconds and the next about
        // 9 seconds later.
        Assert.Equal(9.5f, flyers[0].Key, 1);
        Assert.Equal(9, flyers[1].Key - flyers[0].Key, 1);
    }
}

public class RaptorTests : VolcanoLevel
{
    [Fact]
    public void AHitRaptorChargesTheShipBitesAndRetreatsAfterFourMoreHits()
    {
        Start(2);
        var raptor = One<RaptorAgent>(Raptor);
        var animator = raptor.GetComponent<Animator>();
        var agent = raptor.GetComponent<NavMeshAgent>();
        Assert.Equal(RaptorStaus.Idle, raptor.CurrentStatus);
        raptor.CustomDamage(1);
        Assert.Equal(RaptorStaus.Run, raptor.CurrentStatus);
        Assert.True(animator.GetBool("Run") && animator.GetBool("Impact"));
        Assert.Equal(26, agent.speed);
        // The raptor keeps running until it switches to attack, and then its run and impact flags
        // are cleared.
        StepUntil(() => raptor.CurrentStatus == RaptorStaus.Atack);
        Assert.True(animator.GetBool("Attack"));
        Assert.False(animator.GetBool("Run") || animator.GetBool("Impact"));
        raptor.SendMessage("AttackEvent", 0);
        Assert.Equal(92, Scene.ShieldPoints);
        // While paused, a bite leaves the shield at 92, and the animator and agent are switched
        // off until the scene is ready again.
        Scene.SetPause();
        raptor.SendMessage("AttackEvent", 0);
        Assert.Equal(92, Scene.ShieldPoints);
        Assert.False(animator.enabled || agent.enabled);
        Scene.SetReady();
        Assert.True(animator.enabled && agent.enabled);
        // Together with the first hit these make four; the raptor keeps attacking until the fifth
        // hit, counting from the first.
        for (var i = 0; i < 3; i++) raptor.CustomDamage(1);
        Assert.Equal(RaptorStaus.Atack, raptor.CurrentStatus);
        raptor.CustomDamage(1);
        Assert.Equal(RaptorStaus.Exit, raptor.CurrentStatus);
        Assert.Equal(31, agent.speed);
        StepUntil(() => raptor.CurrentStatus == RaptorStaus.Idle);
        // The retreat ends back at one of the raptor waypoints.
        Assert.Contains(Object.FindObjectsOfType(typeof(WayPoint)), w => Vector3.Distance(((WayPoint)w).transform.position, raptor.transform.position) < 6);
    }

    [Fact]
    public void AKilledRaptorPaysAndIsGoneSevenSecondsLater()
    {
        Start(2);
        // One enemy is registered, so this kill is the one that lets the scene reach Win.
        Scene.InitializeEnemies(1);
        var raptor = One<RaptorAgent>(Raptor);
        Assert.NotNull(raptor.CustomDamage(16));
        Assert.Equal(RaptorStaus.Death, raptor.CurrentStatus);
        Assert.True(raptor.GetComponent<Animator>().GetBool("Death"));
        Assert.False(raptor.GetComponent<BoxCollider>().enabled);
        Assert.Equal(20, Scene.OnlySceneMoney);
        // Hitting a dead raptor pays nothing more.
        raptor.CustomDamage(16);
        Assert.Equal(20, Scene.OnlySceneMoney);
        // The raptor still exists at 6.9 seconds and is destroyed by 8.1 seconds.
        Engine.Run(6.9f);
        Assert.True(raptor != null);
        Engine.Run(1.2f);
        Assert.True(raptor == null);
        Engine.Run(1);
        Assert.Equal(StateScenes.Win, Scene.CurrentState);
    }

    [Fact]
    public void AnIdleRaptorRoamsAndItsAnimationEventsMakeSounds()
    {
        Start(2);
        var raptor = One<RaptorAgent>(Raptor);
        StepUntil(() => raptor.CurrentStatus != RaptorStaus.Idle, 30);
        Assert.Contains(raptor.CurrentStatus, new[] { RaptorStaus.Walk, RaptorStaus.Run });
        raptor.SendMessage("RaptorImpactEvent", 0);
        raptor.SendMessage("RaptorGrunido2Event", 0);
        Assert.Equal(new[] { "RaptorImpact", "RaptorGrunido2" }, Engine.ClipsPlayed.Where(c => c != "RaptorRun"));
    }
}

public class OstrichTests : VolcanoLevel
{
    [Fact]
    public void AnOstrichRunsBetweenWaypointsAndChargesWhenHit()
    {
        // Created before Start, so the ostrich is already running when the scene becomes ready.
        var ostrich = One<AvestruzAgent>(Avestruz);
        var animator = ostrich.GetComponent<Animator>();
        var start = ostrich.transform.position;
        Start(2);
        Assert.True(animator.GetBool("Run"));
        StepUntil(() => !animator.GetBool("Run"));
        Assert.NotEqual(start, ostrich.transform.position);
        ostrich.CustomDamage(1);
        Assert.True(animator.GetBool("AvestruzImpact") && animator.GetBool("Run"));
        Assert.Equal(31, ostrich.GetComponent<NavMeshAgent>().speed);
        StepUntil(() => animator.GetBool("AvestruzAttack"));
        var x = ostrich.transform.position.x;
        // Fifty 0.02-second steps cover one second of attacking, recording the sideways offset
        // from the starting x at each step.
        var sway = Enumerable.Range(0, 50).Select(_ => { Engine.Step(0.02f); return ostrich.transform.position.x - x; }).ToList();
        Assert.All(sway, d => Assert.InRange(d, -2.3f, 2.3f));
        // The ostrich must sway past 1.5 on both sides while staying within 2.3.
        Assert.True(sway.Max() > 1.5f && sway.Min() < -1.5f);
        ostrich.SendMessage("AvestruzAttack", 0);
        Assert.Equal(97, Scene.ShieldPoints);
        // Two more hits do not stop the attack or move its target away from the attack point.
        ostrich.CustomDamage(1);
        ostrich.CustomDamage(1);
        Assert.True(animator.GetBool("AvestruzAttack"));
        Assert.Equal(new Vector3(0, 0, 2), ostrich.GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void AKilledOstrichPaysAndIsGoneFourSecondsLater()
    {
        Start(2);
        var ostrich = One<AvestruzAgent>(Avestruz);
        // Damage adds up: 3 and then 5 kill it.
        ostrich.CustomDamage(3);
        ostrich.CustomDamage(5);
        Assert.True(ostrich.GetComponent<Animator>().GetBool("Death"));
        Assert.Equal(20, Scene.OnlySceneMoney);
        Engine.Run(4.1f);
        Assert.True(ostrich == null);
    }
}

public class PterodactylTests : VolcanoLevel
{
    [Fact]
    public void APterodactylFliesItsRouteDivesAtTheShipAndFallsWhenKilled()
    {
        Start(5);
        Scene.InitializeEnemies(1);
        // Spawned at the manager's creation point, so the flyer starts on the same path as one the
        // level would send.
        var flyer = PoolManager.Pools[ConstValues.PterodactiloPool].Spawn(Ptero.transform, new Vector3(0, 30, 250), Quaternion.identity).GetComponent<PterodactiloAgent>();
        var animator = flyer.GetComponent<Animator>();
        StepUntil(() => animator.GetBool("Attack"), 30);
        Assert.True(animator.GetBool("PreAttack"));
        // The dive ends near the attack point at z = 2.
        Assert.InRange(flyer.transform.position.z, -12, 4);
        flyer.SendMessage("PterodactiloAttack");
        Assert.Equal(97, Scene.ShieldPoints);
        flyer.CustomDamage(4);
        Assert.True(animator.GetBool("Death"));
        Assert.Equal(10, Scene.OnlySceneMoney);
        // Once killed, the flyer falls until it is 1 unit or less above the ground.
        StepUntil(() => flyer.transform.position.y <= 1);
        Assert.True(animator.GetFloat("DeathPosition") <= 1);
        flyer.SendMessage("FallEnd");
        Engine.Run(3.1f);
        // Despawned, not destroyed: the next spawn returns the same transform, with its animator
        // flags reset.
        Assert.False(flyer.gameObject.activeSelf);
        Assert.Same(flyer.transform, PoolManager.Pools[ConstValues.PterodactiloPool].Spawn(Ptero.transform, new Vector3(0, 30, 250), Quaternion.identity));
        Assert.False(animator.GetBool("Death") || animator.GetBool("Attack") || animator.GetBool("PreAttack"));
        Engine.Run(1);
        Assert.Equal(StateScenes.Win, Scene.CurrentState);
    }

    [Fact]
    public void TreesNeedMemoryAndAnEarlyLevel()
    {
        // Level 7 turns the trees on; when the level is 8, a new manager leaves them off.
        Singleton<GameState>.Instance.SetLevels(2, 2, 7);
        var trees = Make<VolcanoTreeManager>();
        trees.HighMemoryTrees = new GameObject("Trees");
        trees.HighMemoryTrees.SetActive(false);
        Wake(trees);
        Engine.Step(0.02f);
        Assert.True(trees.HighMemoryTrees.activeSelf);
        Singleton<GameState>.Instance.SetLevels(2, 2, 8);
        trees.HighMemoryTrees.SetActive(false);
        var later = Make<VolcanoTreeManager>();
        later.HighMemoryTrees = trees.HighMemoryTrees;
        Wake(later);
        Engine.Step(0.02f);
        Assert.False(trees.HighMemoryTrees.activeSelf);
    }
}
