/*
 * The debug command panel shown when the client is on the developers' LAN; the login view takes it
 * down when it reloads.
 */
using UnityEngine;

public class CommandHelper : MonoBehaviour
{
    public void DestroyDebugPanel()
    {
        Destroy(gameObject);
    }
}
