/*
 * Moves the camera over the x/z plane at a fixed yaw, taken from its rotation with pitch and roll
 * zeroed. In pan mode a CameraManipulator reports single-touch drags that move m_targetPos inside
 * m_clampArea, and Update eases the camera toward it; after EnableMultiTouchMove, pinches change
 * the camera's distance from a focal point found by a raycast. ActiveFollowMode blends the camera
 * toward the position UnityTools.CalPosByFocalPos gives for a focus point, then returns to pan
 * mode. ResetCamera, called from Awake, must find the camera before m_cachedTransform is used.
 * FollowCameraBase separately keeps Camera.main behind a focus point, smoothing height, yaw and
 * FOV.
 */
using UnityEngine;

/// <summary>
/// 跟随摄像机.
/// 
/// 1. 摄像机的角度固定
/// 2. 摄像机的位置由targetPos确定
/// 
/// 3. 摄像机移动方式:
///  A) 在 Follow 模式 ， 摄像机将会平滑到 targetPos
///  B) 在 pan 模式， 可以通过拖动屏幕来移动 (对于摄像机，就是横向pan+高度pan)
/// </summary>
public class FixedRotCameraCtrl : MonoBehaviour
{
    private enum Mode
    {
        PAN_MODE = 0,
        FOLLOW_MODE = 1,
    }

    /// <summary>
    /// Follow mode lasts only while a switch runs; _SwitchCamera returns to pan mode when it ends.
    /// </summary>
    private Mode m_camMode = Mode.PAN_MODE;

    // ---- 在 FOLLOW_MODE 与 PAN_MODE 之间切换
    private bool m_bSwitchingToFollowMode = false;
    private float m_fSwitchTime = 0.0f;
    private float m_fSwitchElapse = 0.0f;
    private Vector3 m_fSwitchStartPos;

    private bool m_bClickUI = false;

    private CameraManipulator m_kCamManipulator;
    private float m_fMovingRatioX;
    private float m_fMovingRatioY;

    // ---- param
    private Quaternion m_rot;
    /// <summary>
    /// Set by ResetCamera; it stays null if no camera was found.
    /// </summary>
    private Transform m_cachedTransform;
    /// <summary>
    /// In pan mode this is the camera position to ease toward; in follow mode it is the focus point
    /// given to CalPosByFocalPos.
    /// </summary>
    private Vector3 m_targetPos;

    private bool m_enabled = true;

    // 人在地板上 (相机的位置 - targetPos.Y) 方向上的位移
    public float HEIGHT_OFFSET = 9.0f;
    /// <summary>
    /// Rect x limits world x and Rect y limits world z.
    /// </summary>
    private Rect m_clampArea = Rect.MinMaxRect(-1000f, -1000f, 1000f, 1000f);

    public float m_fPanSpeed = 1.0f;

    /// <summary>
    /// Update does nothing while disabled, and the manipulator is reset so a drag does not carry
    /// across the toggle.
    /// </summary>
    public void SetEnable(bool enable)
    {
        m_enabled = enable;

        if (m_kCamManipulator != null)
        {
            m_kCamManipulator.Reset();
        }
    }
    public bool IsEnabled()
    {
        return m_enabled;
    }

    /// <summary>
    /// m_TargetPoint is set only by the raycast in PanCameraToPos and then shifted by drags.
    /// </summary>
    public Vector3 GetViewPos()
    {
        return m_TargetPoint;
    }

    //-------------------------------------
    private void _OnSingleTouchMove(Vector3 delta)
    {
        // Pixel deltas are scaled to world units and turned by the yaw-only rotation, so panning
        // stays level. The focal point moves as well, so later zooming stays centred on the panned
        // view; only m_targetPos is clamped.
        if (m_camMode == Mode.PAN_MODE)
        {
            float dir_y = delta.y * m_fMovingRatioY * m_fPanSpeed;
            float dir_x = delta.x * m_fMovingRatioX * m_fPanSpeed;
            m_targetPos += m_rot * new Vector3(-dir_x, 0, -dir_y);
            m_TargetPoint += m_rot * new Vector3(-dir_x, 0, -dir_y);

            _ClampTargetPos();
        }
    }

    Vector3 m_TargetPoint;
    Vector3 m_InitPoint;
    Vector3 m_Diff;
    private void _OnMultiTouchMove(float fDelta)
    {
        // A positive pinch delta brings the camera closer. With limits 5..20, distance 10 and
        // delta 3 gives 7, while delta 8 is clamped to 5.
        if (m_camMode == Mode.PAN_MODE)
        {
            m_DistanceTarget -= fDelta;
            m_DistanceTarget = Mathf.Clamp(m_DistanceTarget, m_YAxis.x, m_YAxis.y);
        }
    }

    void Awake()
    {
        MessageHelper.AddListener(MessageName.MN_Click_On_UI, OnClickUI);

        // Only single-touch panning is wired here; pinch zoom is added by EnableMultiTouchMove.
        m_kCamManipulator = new CameraManipulator();
        m_kCamManipulator.OnSingleTouchMove = _OnSingleTouchMove;

        ResetCamera(HEIGHT_OFFSET);

        if (Camera.main != null)
        {
            // A full-screen drag moves the camera by the frustum's width at height 0, times the
            // pan speed. Without a camera the fallback is 80 / (1000 * 7), about 0.0114 per pixel
            // on a 1000 px screen.
            Vector2 size = UnityTools.CalFrustumIntersectSize(Camera.main, 0.0f);

            m_fMovingRatioX = size.x / Screen.width;
            m_fMovingRatioY = size.y / Screen.height;
        }
        else
        {
            m_fMovingRatioX = 80.0f / (Screen.width * 7.0f);
            m_fMovingRatioY = 80.0f / (Screen.height * 7.0f);
        }
    }

    public void EnableMultiTouchMove()
    {
        m_kCamManipulator.OnMultiTouchMove = _OnMultiTouchMove;
    }

    //  focal distance 设置范围
    public void SetDistanceRange(float fDistanceMin, float fDistanceMax)
    {
        // x is the minimum and y the maximum zoom distance.
        m_YAxis.x = fDistanceMin;
        m_YAxis.y = fDistanceMax;
    }

    public void ResetCamera(float heightOffset)
    {
        if (Camera.main == null)
        {
            //  可能主相机被隐藏了，使其无法获取到，找主相机
            GameObject obj = GameObject.FindGameObjectWithTag("MainCamera");
            if (obj != null)
            {
                m_cachedTransform = obj.transform;
            }
            else
            {
                // Returns before HEIGHT_OFFSET is updated, so a failed lookup keeps the old offset
                // too.
                return;
            }
        }
        else
        {
            m_cachedTransform = Camera.main.transform;
        }

        Vector3 vEulerAngle = m_cachedTransform.rotation.eulerAngles;

        vEulerAngle.x = 0.0f;
        vEulerAngle.z = 0.0f;

        m_rot = Quaternion.Euler(vEulerAngle);

        HEIGHT_OFFSET = heightOffset;
    }

    public void SetClampArea(float clampMinX, float clampMinY, float clampMaxX, float clampMaxY)
    {
        m_clampArea = Rect.MinMaxRect(clampMinX, clampMinY, clampMaxX, clampMaxY);
    }

    public void ActivePanMode(float panSpeed)
    {
        m_camMode = Mode.PAN_MODE;

        // Starting from the current position stops the camera from jumping, and it cancels any
        // follow blend in progress.
        m_targetPos = m_cachedTransform.position;

        m_bSwitchingToFollowMode = false;

        m_fPanSpeed = panSpeed;
    }

    public void ActiveFollowMode(float switchTime, Vector3 targetPosition)
    {
        // A blend starts only when coming from pan mode; during a blend this call only changes the
        // focus point.
        if (m_camMode == Mode.PAN_MODE)
        {
            m_bSwitchingToFollowMode = true;
            m_fSwitchTime = switchTime;
            m_fSwitchElapse = 0.0f;

            m_fSwitchStartPos = m_cachedTransform.position;
        }

        m_targetPos = targetPosition;

        m_camMode = Mode.FOLLOW_MODE;
    }

    void OnDestroy()
    {
        MessageHelper.RemoveListener(MessageName.MN_Click_On_UI, OnClickUI);
    }

    public virtual void Update()
    {
        if (!m_enabled)
        {
            return;
        }

        // In pan mode a UI click skips panning and zooming for that frame. Zoom runs only once
        // multi-touch is enabled and the eased distance is more than 0.1 from its target. Clamping
        // runs in either mode.
        if (m_camMode == Mode.FOLLOW_MODE)
        {
            if (m_bSwitchingToFollowMode)
            {
                _SwitchCamera();
            }
        }
        else if (m_camMode == Mode.PAN_MODE)
        {
            if (!m_bClickUI)
            {
                _PanCamera();

                if (m_kCamManipulator.OnMultiTouchMove != null)
                {
                    if (Mathf.Abs(m_DistanceTarget - m_CurDistanceTarget) > 0.1f)
                    {
                         _FocalTick();
                    }
                }
            }
            m_bClickUI = false;
        }
        
        _ClampCamera();
    }

    public void PanCameraTarget(float speed, float pos_x, float pos_z)
    {
        ActivePanMode(speed);

        // Offsets are added to the current position after ActivePanMode; the target is not clamped
        // here, but the camera is clamped each Update.
        m_targetPos.x += pos_x;
        m_targetPos.z += pos_z;
    }

    public void PanCameraToPos(float speed, float pos_x, float pos_z)
    {
        ActivePanMode(speed);

        // Places the camera at once, then raycasts forward to set the focal point and distance for
        // zooming; if nothing is hit, the old zoom values remain.
        m_cachedTransform.position = UnityTools.CalPosByFocalPos(m_cachedTransform.rotation.eulerAngles, new Vector3(pos_x, 0, pos_z), HEIGHT_OFFSET);
        m_targetPos = m_cachedTransform.position;

        Vector3 dir = Quaternion.Euler(m_cachedTransform.rotation.eulerAngles) * Vector3.forward;

        RaycastHit hitInfo;
        if (Physics.Raycast(m_cachedTransform.position, dir, out hitInfo))
        {
            m_TargetPoint = hitInfo.point;
            m_DistanceTarget = hitInfo.distance;
            m_CurDistanceTarget = m_DistanceTarget;
            m_InitPoint = m_targetPos;
        }
    }

    private void _PanCamera()
    {
        if (m_bClickUI)
        {
            m_bClickUI = false;
            return;
        }

        m_kCamManipulator.Update();

        Vector3 curr = m_cachedTransform.position;

        // Only x and z are eased, so the height set by zooming or PanCameraToPos is kept.
        curr.x = VALSANEX.MathUtils.ease(curr.x, m_targetPos.x, Time.deltaTime, VALSANEX.MathUtils.EaseType.easeInOutExpo);
        curr.z = VALSANEX.MathUtils.ease(curr.z, m_targetPos.z, Time.deltaTime, VALSANEX.MathUtils.EaseType.easeInOutExpo);

        m_cachedTransform.position = curr;
    }
    float m_DistanceTarget;
    float m_CurDistanceTarget;
    private void _FocalTick()
    {
        m_kCamManipulator.Update();

        m_CurDistanceTarget = VALSANEX.MathUtils.ease(m_CurDistanceTarget, m_DistanceTarget, Time.deltaTime, VALSANEX.MathUtils.EaseType.easeInOutExpo);
        // Places the camera back along its forward ray from the focal point. With point (0,0,0),
        // forward (0,-0.6,0.8) and distance 10, the camera goes to (0,6,-8). Copying the result
        // into m_targetPos stops pan easing from pulling it back.
        m_cachedTransform.position = m_TargetPoint + m_CurDistanceTarget * (m_cachedTransform.forward * -1.0f);
        m_targetPos = m_cachedTransform.position;
    }

    private void _SwitchCamera()
    {
        m_fSwitchElapse += Time.deltaTime;

        if (m_fSwitchElapse >= m_fSwitchTime)
        {
            m_bSwitchingToFollowMode = false;

            m_camMode = Mode.PAN_MODE;
            // Taking the reached position as the pan target keeps the camera still when pan mode
            // resumes.
            m_targetPos = m_cachedTransform.position;
        }
        else
        {
            Vector3 vecStart = m_fSwitchStartPos;
            // Each frame eases from the fixed start toward the goal, using the elapsed fraction of
            // switchTime as the ease parameter.
            Vector3 vecTarget = UnityTools.CalPosByFocalPos(m_cachedTransform.rotation.eulerAngles, m_targetPos, HEIGHT_OFFSET);

            float ratio = Mathf.Clamp(m_fSwitchElapse / m_fSwitchTime, 0.0f, 1.0f);

            vecStart.x = VALSANEX.MathUtils.ease(vecStart.x, vecTarget.x, ratio, VALSANEX.MathUtils.EaseType.easeInOutExpo);
            vecStart.z = VALSANEX.MathUtils.ease(vecStart.z, vecTarget.z, ratio, VALSANEX.MathUtils.EaseType.easeInOutExpo);

            m_cachedTransform.position = vecStart;
        }
    }

    private void _ClampTargetPos()
    {
        Vector3 v = m_targetPos;

        v.x = Mathf.Clamp(v.x, m_clampArea.xMin, m_clampArea.xMax);
        v.z = Mathf.Clamp(v.z, m_clampArea.yMin, m_clampArea.yMax);

        m_targetPos = v;
    }

    private void _ClampCamera()
    {
        Vector3 v = m_cachedTransform.position;

        v.x = Mathf.Clamp(v.x, m_clampArea.xMin, m_clampArea.xMax);
        v.z = Mathf.Clamp(v.z, m_clampArea.yMin, m_clampArea.yMax);

        m_cachedTransform.position = v;
    }

    private void _FollowCamera()
    {
        m_cachedTransform.position = UnityTools.CalPosByFocalPos(m_cachedTransform, m_targetPos, HEIGHT_OFFSET);
    }

    private void OnClickUI()
    {
        m_bClickUI = true;
    }

    Vector2 m_YAxis = new Vector2(5, 20);
}

/// <summary>
/// Each Update moves the current height, yaw and FOV toward their targets with SmoothDamp, then
/// places Camera.main behind the focus point and aims it above that point.
/// </summary>
[System.Serializable]
public class FollowCameraBase
{
    private float m_fCurrentCamHeight = 0.0f;
    private float m_fCurrentYRot = 0.0f;

    public float m_fTargetCamHeight = 0.0f;
    public float m_fTargetYRot = 0.0f;

    private float m_fCurrentFOV = 60f;
    public float m_fTargetFOV = 60f;

    private float m_fFOVSmoothVel = 0.0f;
    private float m_fHeightSmoothVel = 0.0f;
    private float m_fYRotSmoothVel = 0.0f;

    private float m_fHeightChangeTimeDuration = 1.0f;
    private float m_fYRotChangeTimeDuration = 1.0f;
    private float m_fFOVChangeTimeDuration = 1.0f;

    public float m_fFollowMax = 6.2f;

    public FollowCameraBase(float height = MAX_FOCALHEIGHT, float yRot = 0.0f, float fov = 60.0f)
    {
        // Current values start equal to the targets, so the camera does not move until a target
        // changes.
        m_fCurrentCamHeight = m_fTargetCamHeight = height;
        m_fCurrentYRot = m_fTargetYRot = yRot;
        m_fCurrentFOV = m_fTargetFOV = fov;
    }

    /// <summary>
    /// Evaluates to 3.72.
    /// </summary>
    const float MAX_FOCALHEIGHT = 2f*1.86f;

    public void Update(Vector3 focusPos, float lookAtHeightOffset = LOOKAT_HEIGHTOFFSET)
    {
        if (m_fCurrentCamHeight != m_fTargetCamHeight)
        {
            // The change duration is passed to SmoothDamp as its smooth time.
            m_fCurrentCamHeight = Mathf.SmoothDamp(m_fCurrentCamHeight, m_fTargetCamHeight, ref m_fHeightSmoothVel, m_fHeightChangeTimeDuration);
        }

        if (m_fCurrentYRot != m_fTargetYRot)
        {
            m_fCurrentYRot = Mathf.SmoothDampAngle(m_fCurrentYRot, m_fTargetYRot, ref m_fYRotSmoothVel, m_fYRotChangeTimeDuration);
        }

        if (m_fCurrentFOV != m_fTargetFOV)
        {
            m_fCurrentFOV = Mathf.SmoothDamp(m_fCurrentFOV, m_fTargetFOV, ref m_fFOVSmoothVel, m_fFOVChangeTimeDuration);
        }

        Camera cam = Camera.main;
        if (cam != null)
        {
            Vector3 v = focusPos;
            Quaternion quat = Quaternion.Euler(0.0f, m_fCurrentYRot, 0.0f);
            // At yaw 0 the offset is (0,0,-6.2); at yaw 90 it is (-6.2,0,0).
            Vector3 offset = quat * Vector3.back * m_fFollowMax;

            v.y += m_fCurrentCamHeight;
            v += offset;

            cam.transform.position = v;


            Vector3 lookAt = focusPos;
            lookAt.y += lookAtHeightOffset;
            cam.transform.LookAt(lookAt);

            cam.fieldOfView = m_fCurrentFOV;
        }
    }

    const float LOOKAT_HEIGHTOFFSET = 1.56f;

    public void SetTargetHeight(float camHeight, float timeDuration)
    {
        m_fTargetCamHeight = camHeight;
        // Zeroing the velocity starts the new smoothing from rest.
        m_fHeightSmoothVel = 0.0f;
        m_fHeightChangeTimeDuration = timeDuration;
    }

    public void SetTargetRot(float camYRot, float timeDuration)
    {
        m_fTargetYRot = camYRot;
        m_fYRotSmoothVel = 0.0f;
        m_fYRotChangeTimeDuration = timeDuration;
    }

    public void SetTargetFOV(float targetFOV, float timeDuration)
    {
        m_fTargetFOV = targetFOV;
        m_fFOVSmoothVel = 0.0f;
        m_fFOVChangeTimeDuration = timeDuration;
    }

    public void SetFollowDistance(float distance)
    {
        m_fFollowMax = distance;
    }

    public float GetTargetCamHeight()
    {
        return m_fTargetCamHeight;
    }

    public float GetCamHeightChangeDuration()
    {
        return m_fHeightChangeTimeDuration;
    }

    public float GetTargetCamYRot()
    {
        return m_fTargetYRot;
    }

    public float GetYRotChangeDuration()
    {
        return m_fYRotChangeTimeDuration;
    }

    public float GetTargetFOV()
    {
        return m_fTargetFOV;
    }

    public float GetFOVChangeDuration()
    {
        return m_fFOVChangeTimeDuration;
    }
}
