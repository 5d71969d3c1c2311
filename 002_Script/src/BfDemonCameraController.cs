/*
 * Drives Camera.main directly from stored targets instead of through base-class animations. Focus
 * requests set the look-at point, the target field of view and the state. Each Update then either
 * eases the camera toward the pose computed from _targetRot, targetLookAtPos and _targetHeight, or
 * snaps straight to it. Animation, normal and Buzhen activations are empty, and
 * PlayCameraAnimation returns 0. StopUpdating freezes all of this and resets the main camera's
 * local pose.
 */
using System;
using VALSANEX;
using UnityEngine;

[Serializable]
public class BfDemonCameraController : BfCameraController
{
    /// <summary>
    /// The easing curve applied to each position axis in the eased update.
    /// </summary>
    public MathUtils.EaseType _ease = MathUtils.EaseType.LINER;

    /// <summary>
    /// Captured when an immediate focus begins, from Camera.main's current pose and field of view.
    /// </summary>
    private Vector3 _lastPosBeforeFocus = Vector3.zero;
    private Vector3 _lastRotBeforFocus = Vector3.zero;
    private Vector3 _targetRot = Vector3.zero;
    /// <summary>
    /// Multiplied by deltaTime to give the per-frame blend fraction; at 60 fps that is about 0.033.
    /// </summary>
    private const float NORMAL_ACCELERATION = 2.0f;

    const float FOV_NORMAL = 60.0f;
    const float FOV_FOCUS = 40.0f;

    private Demon_State _lastState = Demon_State.INVALID;
    private Demon_State _curState = Demon_State.INVALID; // by default
    private bool _should_stop_updating = false;

    private float _targetFov = 0.0f;
    private float _lastFovBeforeFocus = 0.0f;

    /// <summary>
    /// isMultiPlayer is not forwarded: the base always receives false and SIDE_RED. The camera
    /// starts at the origin, and the target rotation and height come from the base's csv values.
    /// </summary>
    public BfDemonCameraController(bool isMultiPlayer, int nAreaIndex, int nCamId)
        : base(false, nAreaIndex, nCamId, ESIDE.SIDE_RED)
    {
        m_camera.transform.position = Vector3.zero;
        m_camera.transform.rotation = Quaternion.identity;
        _targetRot = _csv_rotAngle;
        _targetHeight = _csv_height;
    }

    /// <summary>
    /// Moves the existing targetLookAtPos toward (x, 0, z) by a capped step rather than jumping
    /// there. withoutClamp and speed are not read; easing speed comes from NORMAL_ACCELERATION.
    /// </summary>
    public override void ActiveFocus(float x, float z, bool withoutClamp = false, float speed = NORMAL_ACCELERATION)
    {
        _lastState = _curState;
        _curState = Demon_State.FOCUS;
        _should_stop_updating = false;

        _targetFov = FOV_NORMAL;

        Vector3 targetPos = new Vector3(x, 0.0f, z);
        Vector3 targetPosInViewport = UnityTools.GetViewportPosition(targetPos);
        Vector3 clamped = targetPosInViewport;
        // Keeps the target inside the inner 0.2 to 0.8 box of the viewport.
        clamped.x = Mathf.Clamp(clamped.x, 0.2f, 0.8f);
        clamped.y = Mathf.Clamp(clamped.y, 0.2f, 0.8f);

        // For a point outside the box, the ground point under the clamped viewport position is
        // used instead, and each axis step is capped at 20. Example: look-at (0,0,0) and point
        // (30,0,5) give delta (-30,0,-5), clamped to (-20,0,-5), so the new look-at is (20,0,5).
        if (clamped != targetPosInViewport)
        {
            Plane xzPlane = new Plane(Vector3.up, Vector3.zero);
            // Uses Camera.main rather than m_camera. If the ray misses the ground, the original
            // point is kept.
            Ray targetRay = Camera.main.ViewportPointToRay(clamped);
            float intersectDist;
            if (xzPlane.Raycast(targetRay, out intersectDist))
            {
                targetPos = targetRay.GetPoint(intersectDist);
            }
            Vector3 deltaPos = targetLookAtPos - targetPos;
            deltaPos.x = Mathf.Clamp(deltaPos.x, -20.0f, 20.0f);
            deltaPos.z = Mathf.Clamp(deltaPos.z, -20.0f, 20.0f);
            targetLookAtPos -= deltaPos;
        }
        else
        {
            // Inside the box the step per axis is capped at 6 units.
            Vector3 deltaPos = targetLookAtPos - targetPos;
            deltaPos.x = Mathf.Clamp(deltaPos.x, -6.0f, 6.0f);
            deltaPos.z = Mathf.Clamp(deltaPos.z, -6.0f, 6.0f);
            targetLookAtPos -= deltaPos;
        }

        lookAtOffset = Vector3.zero;
    }

    /// <summary>
    /// Sets the look-at exactly; the FOCUS_IMMEDIATELY state makes Update snap rather than ease.
    /// </summary>
    public void ActivateFocusOnTargetImmediately(Vector3 lookAtPos)
    {
        _lastState = _curState;
        _curState = Demon_State.FOCUS_IMMEDIATELY;
        _should_stop_updating = false;

        targetLookAtPos = lookAtPos;

        _targetFov = FOV_NORMAL;
        Camera mainCam = Camera.main;
        if (mainCam != null)
        {
            _lastPosBeforeFocus = mainCam.transform.position;
            _lastRotBeforFocus = mainCam.transform.eulerAngles;
            _lastFovBeforeFocus = mainCam.fieldOfView;
        }
    }

    /// <summary>
    /// Passing false only resumes Update; the pose reset by a previous true is not undone.
    /// </summary>
    public void StopUpdating(bool should_stop)
    {
        _should_stop_updating = should_stop;
        if (_should_stop_updating == true)
        {
            Camera.main.transform.localPosition = Vector3.zero;
            Camera.main.transform.localRotation = Quaternion.identity;
        }
    }

    public override void Update()
    {
        Camera mainCam = Camera.main;
        if ((null == mainCam) || _should_stop_updating)
        {
            return;
        }

        // In INVALID or NORMAL state the camera is left alone.
        switch (_curState)
        {
            case Demon_State.FOCUS:
                {
                    _UpdateCamera(true);
                }
                break;
            case Demon_State.FOCUS_IMMEDIATELY:
                {
                    _UpdateCamera(false);
                }
                break;
        }
    }

    private void _UpdateCamera(bool bEase)
    {
        Camera mainCam = Camera.main;
        if (bEase)
        {
            // Clamped to [0,1], so a frame of half a second or more lands exactly on the target.
            float factor = Mathf.Clamp(Time.deltaTime * NORMAL_ACCELERATION, 0.0f, 1.0f);
            Vector3 endPos = UnityTools.CalPosByFocalPos(_targetRot, targetLookAtPos, _targetHeight);
            endPos.x = MathUtils.ease(Camera.main.transform.position.x, endPos.x, factor, _ease);
            endPos.y = MathUtils.ease(Camera.main.transform.position.y, endPos.y, factor, _ease);
            endPos.z = MathUtils.ease(Camera.main.transform.position.z, endPos.z, factor, _ease);

            mainCam.transform.position = endPos;
            // Rotation and field of view blend by the same fraction as position.
            mainCam.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, Quaternion.Euler(_targetRot), factor);
            mainCam.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, _targetFov, factor);
        }
        else
        {
            Vector3 endPos = UnityTools.CalPosByFocalPos(_targetRot, targetLookAtPos, _targetHeight);
            mainCam.transform.position = endPos;
            mainCam.transform.rotation = Quaternion.Euler(_targetRot);
            mainCam.fieldOfView = _targetFov;
        }
        // The base class's shake runs after the pose is set, in both modes.
        UpdateCameraShake();
    }

    public override float PlayCameraAnimation(string name)
    {
        return 0.0f;
    }

    public override void StopCameraAnimation()
    {
    }

    public override void ActivateNormal(float switchSpeed)
    {
    }

    public override void ActivateBuzhen(int type)
    {
    }

    /// <summary>
    /// Stored as a byte. INVALID is the starting value of both state fields.
    /// </summary>
    private enum Demon_State : byte
    {
        INVALID = 0,
        NORMAL,
        FOCUS,
        FOCUS_IMMEDIATELY,
    }
}
