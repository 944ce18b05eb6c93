// Stand-ins for the AdColony and Unity Ads plug-ins, ad services that are not here: plain
// stand-ins that show nothing. An ad is ready and is watched to the end, unless a test says
// it is unavailable, skipped or failed.
using System;
using System.Linq;
using UnityEngine;

public enum ADCVideoZoneType { None, Interstitial, V4VC }

public static class AdColony
{
    public delegate void VideoFinishedDelegate(bool adWasShown);
    public delegate void V4VCResultDelegate(bool success, string name, int amount);

    public static VideoFinishedDelegate OnVideoFinished;
    public static V4VCResultDelegate OnV4VCResult;

    /// <summary>Set by a test: whether an ad can be had, and whether a shown one is watched to the end.</summary>
    public static bool Available = true;
    public static bool Watched = true;

    private static string[] zones = new string[0];

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        zones = zoneIds;
        Debug.Log("AdColony stand-in configured for " + appId);
    }

    public static bool IsV4VCAvailable(string zoneId) { return Available && zones.Contains(zoneId); }

    public static bool ShowV4VC(bool popup, string zoneId)
    {
        if (!IsV4VCAvailable(zoneId)) return false;
        Debug.Log("AdColony stand-in: an ad would be shown");
        if (OnV4VCResult != null) OnV4VCResult(Watched, "Coins", Watched ? 250 : 0);
        if (OnVideoFinished != null) OnVideoFinished(true);
        return true;
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        [Flags]
        public enum DebugLevel { NONE = 0, ERROR = 1, WARNING = 2, INFO = 4, DEBUG = 8 }

        public static DebugLevel debugLevel;
        public static bool allowPrecache;

        /// <summary>Set by a test: whether an ad is ready, and how a shown one ends.</summary>
        public static bool Ready = true;
        public static ShowResult Outcome = ShowResult.Finished;

        private static bool initialized;

        public static bool isSupported { get { return true; } }

        public static void Initialize(string appId, bool testMode)
        {
            initialized = true;
            Debug.Log("Unity Ads stand-in initialized for " + appId);
        }

        public static bool isReady() { return initialized && Ready; }

        public static void Show(string zoneId, ShowOptions options)
        {
            Debug.Log("Unity Ads stand-in: an ad would be shown");
            if (options != null && options.resultCallback != null) options.resultCallback(isReady() ? Outcome : ShowResult.Failed);
        }
    }
}
