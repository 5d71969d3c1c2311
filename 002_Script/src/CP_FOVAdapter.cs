/*
 * Keeps the horizontal view of a camera on screens narrower than a 1.775 aspect. Each frame Update
 * checks the screen aspect, and on a change the vertical FOV is raised in inverse proportion to
 * the aspect. The base FOV is read from the camera in Awake, defaulting to 60 when no camera is
 * found.
 */
using UnityEngine;

public class CP_FOVAdapter : MonoBehaviour {

    const float STANDARD_ACPECT_RATIO = 1.775f;

    public Camera mCamera;

    float _mBaseFOV = 60;
    float _mLastAspecRatio = STANDARD_ACPECT_RATIO;

    void Awake()
    {
        mCamera = mCamera ?? gameObject.GetComponent<Camera>();

        _mBaseFOV = mCamera == null ? _mBaseFOV : mCamera.fieldOfView;
    }

    void OnResolutionChanged(float currentAspecRatio)
    {
        if (currentAspecRatio > STANDARD_ACPECT_RATIO)
        {
            // Wider screens keep the base FOV. It only needs setting again when coming from a
            // narrower ratio, because otherwise it was already at base.
            if (_mLastAspecRatio < STANDARD_ACPECT_RATIO)
            {
                SetFOV(_mBaseFOV);
            }
        }
        else if (currentAspecRatio == STANDARD_ACPECT_RATIO)
        {
            SetFOV(_mBaseFOV);
        }
        else
        {
            // Example: base 60 on a 4:3 screen (1.333) gives scale 0.751 and FOV of about 79.9.
            float aspecScale = currentAspecRatio / STANDARD_ACPECT_RATIO;
            float fov = _mBaseFOV / aspecScale;
            SetFOV(fov);
        }
    }

    void SetFOV(float targetFOV = 60)
    {
        if (mCamera != null)
        {
            mCamera.fieldOfView = targetFOV;
        }
    } 

    void Update()
    {
        float currentAspecRatio = (float)(Screen.width) / (float)(Screen.height);

        // _mLastAspecRatio starts at the standard ratio, so a screen already at 1.775 never
        // triggers an update.
        if (Mathf.Abs(currentAspecRatio - _mLastAspecRatio) > float.Epsilon)
        {
            OnResolutionChanged(currentAspecRatio);
            _mLastAspecRatio = currentAspecRatio;
        }
    }
}
