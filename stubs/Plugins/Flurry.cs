// Stand-in for the Flurry analytics plug-in, an analytics service that is not here: a plain
// stand-in that keeps and prints each session start, user id and event with its parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryAndroid
{
    public static readonly List<string> Sessions = new List<string>();
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();
    public static string UserId;

    public static void setContinueSessionMillis(long milliseconds) { }

    public static void onStartSession(string apiKey, bool initializeIAP, bool useUDID)
    {
        Sessions.Add(apiKey);
        Debug.Log("Flurry stand-in: session started");
    }

    public static void setUserID(string userId)
    {
        UserId = userId;
        Debug.Log("Flurry stand-in: user " + userId);
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters)
    {
        Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, parameters));
        Debug.Log("Flurry stand-in: " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
    }
}
