/*
 * Keeps its object across scene loads and calls Messenger.Cleanup when disabled.
 */
using UnityEngine;

public sealed class MessengerHelper : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void OnDisable()
    {
        Messenger.Cleanup();
    }
}
