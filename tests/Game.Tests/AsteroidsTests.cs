using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AsteroidsTests : World
{
    private AsteroidsLevel level;
    private SceneState scene;

    private void Play(int asteroidsLevel)
    {
        Singleton<GameState>.Instance.SetLevels(asteroidsLevel, 0, 0);
        level = Levels.Asteroids();
        scene = Singleton<SceneState>.Instance;
        StepUntil(() => scene.CurrentState == StateScenes.Ready);
    }

    private List<AsteroidScript> Flying()
    {
        return Object.FindObjectsOfType(typeof(AsteroidScript)).Cast<AsteroidScript>().ToList();
    }

    private static List<KeyValuePair<float, string>> AsteroidSpawns(float seconds)
    {
        return Spawns<AsteroidScript>(seconds).Select(s => new KeyValuePair<float, string>(s.Key, s.Value.name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9'))).ToList();
    }

    [Fact]
    public void TheFirstLevelSendsItsTwentyFiveAsteroidsAndTheLastOneGoneWins()
    {
        Singleton<Improvements>.Instance.ShieldLevel = 5;
        Play(1);
        var spawns = AsteroidSpawns(99);
        Assert.Equal(25, spawns.Count);
        Assert.All(spawns, s => Assert.Equal("StandardAsteroidPrefab", s.Value));
        // On level 1 spawns come 4 s apart, checked to one decimal place.
        Assert.Equal(4, spawns[1].Key - spawns[0].Key, 1);
        // Runs to 19.4 s past the last spawn's time; the scene must still be Ready then and reach
        // Win within 2.2 s more, so the win falls between 19.4 s and 21.6 s after the last
        // asteroid appears.
        Engine.Run(spawns[24].Key + 19.4f - Time.time);
        Assert.Equal(StateScenes.Ready, scene.CurrentState);
        Engine.Run(2.2f);
        Assert.Equal(StateScenes.Win, scene.CurrentState);
    }

    [Fact]
    public void HigherLevelsSendMoreAndFasterWithTheirOwnMix()
    {
        Play(3);
        var spawns = AsteroidSpawns(25);
        // Level 3 spaces spawns 3.7 s apart and level 7 spaces them 3.1 s apart, against 4 s on
        // level 1.
        Assert.Equal(3.7f, spawns[1].Key - spawns[0].Key, 1);
        Assert.Equal(new[] { "BigAsteroidPrefab", "StandardAsteroidPrefab" }, spawns.Select(s => s.Value).Distinct().OrderBy(n => n));
        Engine.Reset("Asteroids");
        Play(7);
        spawns = AsteroidSpawns(60);
        Assert.Equal(3.1f, spawns[1].Key - spawns[0].Key, 1);
        Assert.Contains(spawns, s => s.Value == "GreatAsteroidPrefab");
    }

    [Fact]
    public void AnAsteroidFliesTurnsAndHitsTheShip()
    {
        Play(1);
        var asteroid = PoolManager.Pools[ConstValues.AsteroidsPool].Spawn(level.Asteroids.FastAsteroid, new Vector3(0, 0, 30), Quaternion.identity);
        Engine.Step(0.02f);
        var z = asteroid.position.z;
        var turn = asteroid.rotation;
        Engine.Step(0.1f);
        // The fast asteroid covers 3.5 units of z in the 0.1 s step, so it flies 35 units a second
        // toward the ship.
        Assert.Equal(3.5f, z - asteroid.position.z, 2);
        Assert.NotEqual(turn.eulerAngles, asteroid.rotation.eulerAngles);
        Engine.Run(1);
        // The hit costs 10 shield points; a miss, as the next test shows, leaves them at 100.
        Assert.Equal(90, scene.ShieldPoints);
        Assert.False(asteroid.gameObject.activeSelf);
        Assert.Contains("AsteroidExplosion", Engine.ClipsPlayed);
    }

    [Fact]
    public void AsteroidsThatMissLeavePastTheShipAndCountAsGone()
    {
        Play(1);
        // With one enemy expected, the single missed asteroid leaving is enough to win.
        scene.InitializeEnemies(1);
        var asteroid = PoolManager.Pools[ConstValues.AsteroidsPool].Spawn(level.Asteroids.StandardAsteroid, new Vector3(100, 0, 10), Quaternion.identity);
        Engine.Run(2);
        Assert.False(asteroid.gameObject.activeSelf);
        Assert.Equal(100, scene.ShieldPoints);
        Assert.Equal(StateScenes.Win, scene.CurrentState);
    }

    [Fact]
    public void ABigAsteroidTakesItsHitsThenSplitsInTwoAndPays()
    {
        Play(1);
        var big = PoolManager.Pools[ConstValues.AsteroidsPool].Spawn(level.Asteroids.BigAsteroid, new Vector3(0, 100, 300), Quaternion.identity).GetComponent<AsteroidScript>();
        Engine.Step(0.02f);
        var before = Flying().Count;
        // The big asteroid survives 2 points of damage and breaks at the third.
        Assert.False(big.Damage(2));
        Assert.True(big.Damage(1));
        Assert.False(big.gameObject.activeSelf);
        // The halves are told from the other asteroids by height, since the big one was spawned at
        // y 100.
        var halves = Flying().Where(a => a.name.StartsWith("Standard") && a.transform.position.y > 50).ToList();
        Assert.Equal(2, halves.Count);
        // One asteroid removed and two added leaves one more than before.
        Assert.Equal(before + 1, Flying().Count);
        Assert.Equal(3, scene.OnlySceneMoney);
        Assert.Single(Object.FindObjectsOfType(typeof(Number)));
        var standard = halves[0];
        Engine.Step(0.02f);
        Singleton<Improvements>.Instance.DoublePoints = true;
        Assert.True(standard.Damage(1));
        // With DoublePoints on, the standard half raises the money from 3 to 5 and shows a
        // DoubleNumber.
        Assert.Equal(5, scene.OnlySceneMoney);
        Assert.Contains(Object.FindObjectsOfType(typeof(Number)), n => ((Number)n).name == "DoubleNumber(Clone)");
        Assert.Contains(Object.FindObjectsOfType(typeof(GameObject)), g => g.name == "AsteroidExplosion(Clone)");
        Engine.Run(2.1f);
        Assert.Empty(Object.FindObjectsOfType(typeof(Number)));
    }

    [Fact]
    public void AsteroidsLeaveWhenTheShipDetonatesAndTheSpawningStops()
    {
        Play(1);
        Engine.Run(0.1f);
        Assert.Single(Flying());
        scene.SetDetonating();
        Engine.Step(0.02f);
        Assert.Empty(Flying());
        Assert.Empty(AsteroidSpawns(10));
    }
}
