/*
 * Turns this object each frame so its forward axis points at the main camera. The camera object is
 * cached once found, and frames are skipped while there is no main camera.
 */
using UnityEngine;

class CP_FaceCamera : MonoBehaviour
{
GameObject kCamera = null;
////#################################################
void Update()
{
    if( kCamera == null && Camera.main != null )
        kCamera = Camera.main.gameObject;

    if( kCamera == null )
        return;

    transform.LookAt( kCamera.transform );
}
////#################################################
};
