/*
 * Drives in-game music from scene-state broadcasts: it subscribes in Start and maps each
 * transition to an AudioManager call.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    #region MonoBehaviour Methods

    

    private void Start()
    {
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
    }

    #endregion

    /// <summary>
    /// Only these exact transitions act: Preparing to Ready starts the track, Pause to Ready
    /// resumes it, Ready to Pause pauses it, and entering Win or GameOver stops it. Detonating
    /// changes nothing.
    /// </summary>
    private void SceneStateChanged(SceneStateChangedEventArgs e)
    {
        if (e.NewState == StateScenes.Ready && e.OldState == StateScenes.Preparing)
        {
            Singleton<AudioManager>.Instance.PlayMusic(AudioKey.InGameMusic);
        }
        else if (e.NewState == StateScenes.Ready && e.OldState == StateScenes.Pause)
        {
            Singleton<AudioManager>.Instance.ReplayMusic();
        }
        else if (e.NewState == StateScenes.Pause && e.OldState == StateScenes.Ready)
        {
            Singleton<AudioManager>.Instance.PauseMusic();
        }
        else if (e.NewState == StateScenes.Win || e.NewState == StateScenes.GameOver)
        {
            Singleton<AudioManager>.Instance.StopMusic();
        }
    }
}
