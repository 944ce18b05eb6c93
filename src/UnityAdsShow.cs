/*
 * Drives a reward-ad button that prefers an AdColony V4VC video and falls back to Unity Ads. When
 * no ad is ready, the button is hidden and polled every 0.2 seconds. A rewarded view hides the
 * button, pays out coins, saves user data and restarts polling. The AdColony callbacks are static
 * delegates assigned on enable and cleared on disable and destroy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class UnityAdsShow : MonoBehaviour {
    private const string AdColonyZoneId = "YOUR_ADCOLONY_ZONE_ID";

    public GameObject UnityAdsButton;

    private void Start() {
        // When a Unity ad is already ready at Start, the button keeps its state and no poll starts
        // until a reward is paid.
        if (!Advertisement.isReady()) {
            UnityAdsButton.SetActive(false);
            StartCoroutine(CheckAdsReady());
        }
    }

    private void OnEnable() {
        AdColony.OnVideoFinished = OnVideoFinished;
        AdColony.OnV4VCResult = OnV4VcResult;
    }

    private void OnDisable() {
        AdColony.OnVideoFinished = null;
        AdColony.OnV4VCResult = null;
    }

    private void OnDestroy() {
        AdColony.OnVideoFinished = null;
        AdColony.OnV4VCResult = null;
    }


    private IEnumerator CheckAdsReady() {
        // The loop has no exit and runs until its GameObject is deactivated or destroyed.
        while (true) {
            yield return new WaitForSeconds(0.2f); 
            UnityAdsButton.SetActive(Advertisement.isReady() || AdColony.IsV4VCAvailable(AdColonyZoneId));
        }
    }

    public void AdsButtonClick() {
        if (AdColony.IsV4VCAvailable(AdColonyZoneId)) {
            ShowAdColonyAds();
        } else if (Advertisement.isReady()) {
            ShowUnityAds();
        }
    }

    #region AdColony

    private void ShowAdColonyAds() {
        // Time is frozen for the AdColony video and set back to 1 in OnVideoFinished, whether or
        // not the ad was shown.
        Time.timeScale = 0;
        AdColony.ShowV4VC(false, AdColonyZoneId);
    }

    private void OnVideoFinished(bool adWasShown) {
        Debug.Log("On Video Finished, Shown: " + adWasShown);
        Time.timeScale = 1;
    }

    private void OnV4VcResult(bool success, string name, int amount) {
        if (success) {
            Debug.Log("V4VC SUCCESS: name = " + name + ", amount = " + amount);

            UnityAdsButton.SetActive(false);
            StartCoroutine(IncreaseMoney());
        } else {
            Debug.LogWarning("V4VC FAILED!");
        }
    }

    #endregion

    #region Unity Ads

    private void ShowUnityAds() {
        // pause = true asks Unity Ads to pause the game during the video, and the result goes to
        // HandleShowResult.
        var options = new ShowOptions { pause = true, resultCallback = HandleShowResult };
        Advertisement.Show(null, options);
    }

    private void HandleShowResult(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                UnityAdsButton.SetActive(false);
                StartCoroutine(IncreaseMoney());
                break;
            // Skipped and failed views pay nothing and leave the button as it is.
            case ShowResult.Skipped:
                Debug.LogError(@"Unity ads video skipped."); 
                break;
            case ShowResult.Failed:
                Debug.LogError(@"The ad failed to be shown."); 
                break;
        }
    }

    #endregion

    private IEnumerator IncreaseMoney() {
        yield return new WaitForSeconds(0.7f);

        // After a 0.7 s delay, five payouts of 50 land 0.3 s apart, 250 in total over 2.2 s.
        for (var i = 0; i < 5; ++i) {
            yield return new WaitForSeconds(0.3f);
            Singleton<GameState>.Instance.AddMoney(50);
            Singleton<AudioManager>.Instance.PlaySound(AudioKey.Coins, 1);
        }

        Singleton<WebManager>.Instance.SaveUserData();

        // Two more seconds pass before polling can show the button again.
        yield return new WaitForSeconds(2f);
        StartCoroutine(CheckAdsReady());
    }
}
