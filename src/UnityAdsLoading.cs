/*
 * Sets up both ad networks when the object wakes: AdColony is configured first, then Unity Ads is
 * initialized with the inspector's game ID, log levels and test mode. Unity Ads setup stops with
 * an error log when the platform is unsupported or the ID is null or empty. In either case
 * AdColony has already been configured.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsLoading : MonoBehaviour {
    public string AndroidGameId;

    public bool ShowInfoLogs;
    public bool ShowDebugLogs;
    public bool ShowWarningLogs = true;
    public bool ShowErrorLogs = true;

    public bool TestMode = true;

    protected void Awake() {
        LoadAdColonyAds();
        LoadUnityAds();
    }

    private void LoadAdColonyAds() {
        AdColony.Configure(@"version:1.0,store:google", 
            @"YOUR_ADCOLONY_APP_ID", 
            @"YOUR_ADCOLONY_ZONE_ID"
        );
    }

    private void LoadUnityAds() {
        if (!Advertisement.isSupported) {
            Debug.LogError(@"Platform not supported for Unity Ads.");
            return;
        }

        if (string.IsNullOrEmpty(AndroidGameId)) {
            Debug.LogError(@"A valid game ID is required to initialize Unity Ads.");
            return;
        }

        // The level is reset to NONE, then built up by OR-ing one flag per enabled option. With
        // the defaults, only WARNING and ERROR are set.
        Advertisement.debugLevel = Advertisement.DebugLevel.NONE;
        if (ShowInfoLogs) {
            Advertisement.debugLevel |= Advertisement.DebugLevel.INFO; 
        }
        if (ShowDebugLogs) {
            Advertisement.debugLevel |= Advertisement.DebugLevel.DEBUG;
        }
        if (ShowWarningLogs) {
            Advertisement.debugLevel |= Advertisement.DebugLevel.WARNING;
        }
        if (ShowErrorLogs) {
            Advertisement.debugLevel |= Advertisement.DebugLevel.ERROR;
        }

        Advertisement.allowPrecache = true;

        Debug.Log(string.Format("Initializing Unity Ads for game ID {0} with test mode {1}...",
                AndroidGameId,
                TestMode == true ? "enabled" : "disabled"));

        // TestMode defaults to true, so test ads are requested unless it is cleared in the
        // inspector.
        Advertisement.Initialize(AndroidGameId, TestMode);
    }
}
