using System;
using System.Diagnostics;
using System.Globalization;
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
        FlurryAndroid.Events.Clear();
        GoogleIAB.AnswerPaidInTests(false);
        Facebook.instance.nextError = null;
        AdColony.Available = Advertisement.Ready = AdColony.Watched = true;
        Advertisement.Outcome = ShowResult.Finished;
        Engine.LoadingSeconds = 1;
        UnityEngine.Random.seed = 7;
    }

    public void Dispose()
    {
        Engine.Reset("");
    }

    /// <summary>An object as a scene holds it, still asleep so that its fields can be set first.</summary>
    protected static T Make<T>(string name = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    protected static void Wake(params Component[] components)
    {
        foreach (var c in components) c.gameObject.SetActive(true);
    }

    protected static UILabel Label(string name = "Label")
    {
        return new GameObject(name, typeof(UILabel)).GetComponent<UILabel>();
    }

    protected static GameObject Thing(string name = "Thing")
    {
        return new GameObject(name);
    }

    /// <summary>Wires what the scene would: a label, object or input for each empty widget field.</summary>
    protected static T Fill<T>(T component) where T : Component
    {
        foreach (var field in typeof(T).GetFields())
        {
            if (field.GetValue(component) != null) continue;
            if (field.FieldType == typeof(UILabel)) field.SetValue(component, Label(field.Name));
            else if (field.FieldType == typeof(GameObject)) field.SetValue(component, Thing(field.Name));
            else if (field.FieldType == typeof(UIInput)) field.SetValue(component, new GameObject(field.Name, typeof(UIInput)).GetComponent<UIInput>());
            else if (field.FieldType == typeof(UILabel[])) field.SetValue(component, Enumerable.Range(0, 10).Select(i => Label(field.Name + i)).ToArray());
        }
        return component;
    }

    /// <summary>A level's CameraManager with its three cameras; its Awake readies the level's singletons.</summary>
    protected static CameraManager Cameras()
    {
        var cameras = Make<CameraManager>();
        cameras.InitCamera = new GameObject("InitCamera", typeof(Camera)).GetComponent<Camera>();
        cameras.GameCamera = new GameObject("GameCamera", typeof(Camera)).GetComponent<Camera>();
        cameras.EndCamera = new GameObject("EndCamera", typeof(Camera)).GetComponent<Camera>();
        Wake(cameras);
        return cameras;
    }

    protected static void StepUntil(Func<bool> done, float seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("Not done in time");
            Engine.Step(0.02f);
        }
    }
}
