// The example: plays the Asteroids level at the level saved in PlayerPrefs, holding the fire button
// and sweeping the joystick as a player would, then presses Next level or Retry and exits.
using System;
using StandIn;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        // The game's web service is the stand-in on this machine unless a setting says otherwise.
        if (Environment.GetEnvironmentVariable("WEB_SERVICES_URL") == null)
        {
            Environment.SetEnvironmentVariable("WEB_SERVICES_URL", "http://127.0.0.1:5080/AndroidService.svc");
        }
        Engine.Reset("Asteroids");
        var level = Levels.Asteroids();
        var scene = Singleton<SceneState>.Instance;
        Console.WriteLine("Asteroids level {0}, {1} coins, {2} points saved", Singleton<GameState>.Instance.AsteroidsLevel,
                          Singleton<GameState>.Instance.Money, Singleton<GameState>.Instance.Points);
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, e =>
            Console.WriteLine("[{0,6:F2} s] {1} -> {2}: money {3}, points {4}, shield {5}", Time.time, e.OldState, e.NewState,
                              scene.SceneMoney, scene.Points, scene.ShieldPoints));
        level.FireButton.Pressed = true;
        Engine.Step(0.02f);
        while (!level.Menus.Win.gameObject.activeSelf && !level.Menus.Lose.gameObject.activeSelf)
        {
            level.Joystick.JoystickTouch = new Vector2(0.11f * (float)Math.Sin(Time.time * 1.3), 0.11f * (float)Math.Sin(Time.time * 0.7));
            Engine.Step(0.02f);
            if (Time.time > 600) return 1;
        }
        if (level.Menus.Win.gameObject.activeSelf)
        {
            Console.WriteLine("Won: pressing Next level");
            level.Menus.Win.NextLevelClick();
        }
        else
        {
            Console.WriteLine("Lost: pressing Retry");
            level.Menus.Lose.RetryClick();
        }
        Engine.Run(0.5f);
        Console.WriteLine("Saved: Asteroids level {0}, {1} coins, {2} points; next: {3}", Singleton<GameState>.Instance.AsteroidsLevel,
                          Singleton<GameState>.Instance.Money, Singleton<GameState>.Instance.Points, Application.loadedLevelName);
        // Ends the world once what it sent to the web service has arrived.
        Engine.Reset("");
        return 0;
    }
}
