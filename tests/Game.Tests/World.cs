using System;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using StandIn;
using UnityEngine;
using UnityEngine.Advertisements;

// The engine stand-in holds one world, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh world per test, with the game's web service stand-in on this machine.</summary>
public abstract class World : IDisposable
{
    protected static readonly GameService Service = StartService();

    private static GameService StartService()
    {
        // Port 0 lets the system choose a free port; the probe is stopped so the service can bind
        // that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var service = GameService.Start(port);
        Environment.SetEnvironmentVariable("WEB_SERVICES_URL", service.Url);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-" + port + ".json"));
        return service;
    }

    protected World() : this("Asteroids") { }

    protected World(string level)
    {
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Engine.Reset(level);
        PlayerPrefs.DeleteAll();
        Messenger.Cleanup();
        Service.Reset();
        FlurryAndroid.Events.Clear();
        GoogleIAB.AnswerPaidInTests(false);
        Facebook.instance.nextError = null;
        AdColony.Available = Advertisement.Ready = AdColony.Watched = true;
        Advertisement.Outcome = ShowResult.Finished;
        Engine.LoadingSeconds = 1;
        // A fixed seed makes random spawns repeat from test to test.
        UnityEngine.Random.seed = 7;
    }

    public void Dispose()
    {
        Engine.Reset("");
    }

    /// <summary>Runs frames for the given time and gives each T that appears, with its time.</summary>
    protected static List<KeyValuePair<float, T>> Spawns<T>(float seconds) where T : Component
    {
        var spawns = new List<KeyValuePair<float, T>>();
        var seen = new HashSet<T>();
        for (var end = Time.time + seconds; Time.time < end;)
        {
            Engine.Step(0.02f);
            var now = UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToList();
            spawns.AddRange(now.Where(a => !seen.Contains(a)).Select(a => new KeyValuePair<float, T>(Time.time, a)));
            // Only objects present this frame are kept as seen, so one that vanishes and returns
            // later counts as a new spawn.
            seen = new HashSet<T>(now);
        }
        return spawns;
    }

    /// <summary>Makes a call that answers through a callback, and runs frames until it answers.</summary>
    protected static T Ask<T>(Action<Action<T>> call)
    {
        var answered = false;
        var answer = default(T);
        // If the call answers at once, StepUntil runs no frames.
        call(a => { answer = a; answered = true; });
        StepUntil(() => answered);
        return answer;
    }

    protected static void StepUntil(Func<bool> done, float seconds = 10)
    {
        // The limit is wall-clock time, not game time.
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("Not done in time");
            Engine.Step(0.02f);
        }
    }
}
