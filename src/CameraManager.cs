/*
 * Boots the game's shared singletons and switches which of three cameras is live as the scene
 * state changes. Awake initializes the state, audio, upgrade and string singletons, subscribes to
 * scene state messages, caches each camera's GameObject and starts on the intro camera. Each scene
 * state maps to one camera. Game over and win also clear the messenger and free memory a second
 * later. After each handled message, the static CameraChanged event is raised with a null sender
 * and null args.
 */
using System;
using UnityEngine;
using System.Collections;

public class CameraManager : MonoBehaviour {
    public Camera InitCamera;
    public Camera EndCamera;
    public Camera GameCamera;

    private GameObject InitCameraGameObject;
    private GameObject EndCameraGameObject;
    private GameObject GameCameraGameObject;

    public static event EventHandler CameraChanged;

    private void Awake() {
        Singleton<GameState>.Instance.Init();
        Singleton<SceneState>.Instance.Init();
        Singleton<AudioManager>.Instance.Init();
        Singleton<Improvements>.Instance.Init();
        Singleton<TemperatureState>.Instance.Init();
        Singleton<Strings>.Instance.Init();

        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);

        // The Active methods toggle these cached GameObjects, so they must be set before
        // ActiveInitCamera is called below.
        InitCameraGameObject = InitCamera.gameObject;
        EndCameraGameObject = EndCamera.gameObject;
        GameCameraGameObject = GameCamera.gameObject;

        ActiveInitCamera();
    }

    private void SceneStateChanged(SceneStateChangedEventArgs e) {
        // Unity treats a destroyed camera as null, so once any camera is gone the message is
        // ignored and CameraChanged is not raised.
        if (GameCamera == null || EndCamera == null || InitCamera == null) {
            return;
        }

        switch (e.NewState) {
            case StateScenes.Initializing:
                ActiveInitCamera();
                break;
            case StateScenes.Preparing:
            case StateScenes.Ready:
                ActiveGameCamera();
                break;
            case StateScenes.GameOver:
            case StateScenes.Win:
                ActiveEndCamera();
                StartCoroutine(ClearMessenger());
                break;
            // Detonating shows the end camera without the delayed cleanup that game over and win
            // get.
            case StateScenes.Detonating:
                ActiveEndCamera();
                break;
        }
        
        if (CameraChanged != null) {
            CameraChanged(null, null);
        }
    }

    private void ActiveInitCamera() {
        GameCamera.tag = null;
        EndCamera.tag = null;
        // Only the live camera carries the MainCamera tag, so Camera.main resolves to it.
        InitCamera.tag = "MainCamera";

        InitCamera.enabled = true;
        GameCamera.enabled = false;
        EndCamera.enabled = false;

        GameCameraGameObject.SetActive(false);
        EndCameraGameObject.SetActive(false);
        InitCameraGameObject.SetActive(true);
    }

    private void ActiveEndCamera() {
        GameCamera.tag = null;
        InitCamera.tag = null;
        EndCamera.tag = "MainCamera";

        InitCameraGameObject.SetActive(false);
        GameCameraGameObject.SetActive(false);
        EndCameraGameObject.SetActive(true);

        InitCamera.enabled = false;
        GameCamera.enabled = false;
        EndCamera.enabled = true;
    }

    private IEnumerator ClearMessenger() {
        // WaitForSeconds counts scaled time, so while timeScale is 0 the cleanup waits until time
        // resumes.
        yield return new WaitForSeconds(1f);
        Messenger.Cleanup();

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private void ActiveGameCamera() {
        GameCamera.tag = "MainCamera";
        InitCamera.tag = null;
        EndCamera.tag = null;

        EndCameraGameObject.SetActive(false);
        InitCameraGameObject.SetActive(false);
        GameCameraGameObject.SetActive(true);

        InitCamera.enabled = false;
        EndCamera.enabled = false;
        GameCamera.enabled = true;        
    }
}
