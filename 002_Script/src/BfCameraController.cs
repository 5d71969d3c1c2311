/*
 * Drives the main battlefield camera as a small state machine. Each frame, Update feeds drag and
 * pinch input through the manipulator, then dispatches to tween, normal or focus handling, and
 * each of those passes a blend factor to UpdateCamera. Placement data comes from a static table of
 * CameraConfig rows, which InitConfig fills and the constructor reads by id, so rows must be
 * registered before an instance is built. Normal mode frames focus-target warriors by their
 * viewport bounding box, buzhen mode starts from table poses and pans inside table limits, and
 * focus mode eases toward a given ground point. Shake is layered onto the pose after every update,
 * and tweens save and later restore the previous state, ease and move permission.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VALSANEX;
using config;
using GameCsvConfig;

[System.Serializable]
public class BfCameraController
{
    /// <summary>
    /// One row of camera placement data, keyed by id in camera_configs and copied field by field
    /// into the _csv_ fields by _LoadCSV. ActivateBuzhen uses the "1" poses for the DETAIL type and
    /// the "2" poses for any other type.
    /// </summary>
    public struct CameraConfig
    {
        /// <summary>
        /// Half-extents of the pan area in normal mode; _LoadCSV also divides them by the screen
        /// size to get world units per pixel.
        /// </summary>
        public float xMaxInWorld;
        public float zMaxInWorld; 
        /// <summary>
        /// Half-extents of the pan area in buzhen mode, used the same way as the normal-mode pair.
        /// </summary>
        public float xMaxBuzhen;
        public float zMaxBuzhen;
        public float camFocusHeight;
        public float idleRot;
        public Vector3 posInitBuzhen1;
        public Vector3 rotInitBuzhen1;
        public Vector3 posFinalBuzhen1;
        public Vector3 rotFinalBuzhen1;
        public Vector3 posInitBuzhen2;
        public Vector3 rotInitBuzhen2;
        public Vector3 posFinalBuzhen2;
        public Vector3 rotFinalBuzhen2;
        public float durationBuzhen;
        public float fov;
        public float fovBuzhen;
        public Vector3 rotAngle;
        public float camHeight;
        /// <summary>
        /// Look-at shifts that ActivateBuzhen adds only in multiplayer; the Z value is signed by
        /// area index and scaled to 60% for non-DETAIL layouts.
        /// </summary>
        public float buzhenOffsetPerTroopX;
        public float buzhenOffsetPerTroopZ;
    }
    private const float BIRDS_EYE_TO_NORMAL_DURATION = 2f;
    /// <summary>
    /// Extra gain applied only to the normal-mode drag conversion in OnSingleTouchMove, on top of
    /// the per-pixel ratio.
    /// </summary>
    private const float MOVING_RATIO_FROM_SCREEN_TO_WORLD = 1.414f;
    /// <summary>
    /// Squared pixel length that a single move event must exceed before drag mode starts; 100 means
    /// a step longer than 10 pixels.
    /// </summary>
    private const float MOVING_START_TOLERANT_SQR = 100;
    /// <summary>
    /// Limit for the seconds accumulated in _stopChangingCameraTime at touch end; once it is
    /// passed, the drag mode bit is cleared.
    /// </summary>
    private const float CHANGING_TIMEOUT = 10000f;
    /// <summary>
    /// Multiplied by Time.deltaTime to get the per-frame blend fraction; at 60 fps, 4 × 0.0167 ≈
    /// 0.067, so the camera closes about 6.7% of the remaining gap each frame.
    /// </summary>
    private const float NORMAL_ACCELERATION = 4.0f;
    /// <summary>
    /// In normal mode, caps a drag's world offset to ±15 per axis before the start point is added;
    /// in buzhen mode, shifts the edges of the clamp window.
    /// </summary>
    private const float MAX_MOVE = 15f;

    private float _csv_fov_normal = 60.0f;
    private float _csv_fov_buzhen_normal = 60.0f;
    /// <summary>
    /// Added to _targetHeight in UpdateCamera when the desired camera position is computed.
    /// </summary>
    public float _heightOffset = 0.0f;

    /// <summary>
    /// Added to the pitch only for position in UpdateCamera; the rotation slerp target leaves it
    /// out.
    /// </summary>
    private float _rotOffset = 0.0f;

    const float FOV_MIN = 40.0f;
    const float FOV_MAX = 60.0f;
    /// <summary>
    /// Field of view used for the DETAIL buzhen layout in place of the table's buzhen fov.
    /// </summary>
    const float FOV_BUZHEN_1v1_DETAIL = 35;

    private float _targetHeightOffset = 0.0f;
    private float _targetRotOffset = 0.0f;

    /// <summary>
    /// Default normal-mode Euler angles until _LoadCSV overrides them; ActivateNormal copies them
    /// into _rotAngle.
    /// </summary>
    protected Vector3 _csv_rotAngle = new Vector3(10, 45, 0);
    /// <summary>
    /// Full camera height in normal mode; the target height is this value times _heightRatio, for
    /// example 24 × 0.7 = 16.8.
    /// </summary>
    public float _csv_height = 24.0f;

    public float _csv_idleRotAngle = 0.0f;
    public Vector3 _csv_buzhenCamInitPos1;
    public Vector3 _csv_buzhenCamInitRot1;
    public Vector3 _csv_buzhenCamInitPos2;
    public Vector3 _csv_buzhenCamInitRot2;
    public Vector3 _csv_buzhenCamPosFinal1;
    public Vector3 _csv_buzhenCamRotFinal1;
    public Vector3 _csv_buzhenCamPosFinal2;
    public Vector3 _csv_buzhenCamRotFinal2;
    public float _csv_buzhenDuration = 2.0f;
    private float _csv_movingXMaxInWorld;
    private float _csv_movingZMaxInWorld;
    private float _csv_movingXMaxInWorldBuzhen;
    private float _csv_movingZMaxInWorldBuzhen;
    /// <summary>
    /// World units per screen pixel, computed once in _LoadCSV from the Screen size at that moment;
    /// for example, an xMax of 40 on a 1920-pixel-wide screen gives about 0.0208 per pixel.
    /// </summary>
    private float _csv_movingRatioXScreen;
    private float _csv_movingRatioYScreen;
    private float _csv_movingRatioXBuzhen;
    private float _csv_movingRatioYBuzhen;
    public float _csv_buzhenOffsetPerTroopX;
    public float _csv_buzhenOffsetPerTroopZ;
    public float _csv_focusHeight = 21.6f;

    /// <summary>
    /// Viewport rectangle that ClampViewPos keeps a focus point inside: x from 0.2 to 0.8, y from
    /// 0.2 to 0.6 until SetClampRange replaces it.
    /// </summary>
    private float _clampRangeXmin = 0.2f;
    private float _clampRangeYmin = 0.2f;
    private float _clampRangeXmax = 0.8f;
    private float _clampRangeYmax = 0.6f;  

    /// <summary>
    /// Shared by every instance; InitConfig keeps the first row registered for an id and logs and
    /// ignores later duplicates.
    /// </summary>
    private static Dictionary<int /* camera_config表中的ID */, CameraConfig> camera_configs = new Dictionary<int, CameraConfig>();
    
    /// <summary>
    /// The numeric values are the ints accepted by SetState and returned by GetState. INVALID holds
    /// only until the first activation, and ActivateBuzhen uses it to detect its first run.
    /// </summary>
    enum State : byte
    {
        INVALID = 0,
        NORMAL = 1,
        FOCUS = 2,
        TWEEN = 3,
    }
    enum NormalMode : byte
    {
        /// <summary>
        /// Set once the user drags past the tolerance. While it is set, normal mode stops
        /// auto-framing and UpdateCamera leaves the rotation alone.
        /// </summary>
        CUSTOMIZED_POSITION = (1 << 0),
    }
    private ESIDE _side;
    private State _lastState;
    private State _curState;
    /// <summary>
    /// Bit field of NormalMode flags. The touch handlers treat any nonzero value as drag mode;
    /// SetCenterX, SetModeMask and the touch-end timeout clear it.
    /// </summary>
    private byte _normalModeMask = 0;
    /// <summary>
    /// Time.time after which Update resets _camSpeed to NORMAL_ACCELERATION; 0 means no reset is
    /// pending.
    /// </summary>
    private float _stateSwitchTime = 0.0f;
    private CameraManipulator m_kManipulator;
       
    /// <summary>
    /// When true, auto-framing keeps the current height, and a normal-mode drag skips the ±MAX_MOVE
    /// cap.
    /// </summary>
    public bool _heightFixedCamera = false;
    /// <summary>
    /// Animator controller saved before PlayCameraAnimation installs an override;
    /// StopCameraAnimation puts it back.
    /// </summary>
    protected RuntimeAnimatorController _prevAnimController;

    public VALSANEX.MathUtils.EaseType _curEase = MathUtils.EaseType.easeInQuad;
    public VALSANEX.MathUtils.EaseType _lastEase = MathUtils.EaseType.easeInQuad;
    public float _camSpeed= NORMAL_ACCELERATION;
    public Vector3 _rotAngle = new Vector3(10, 45, 0);
    /// <summary>
    /// Fling speed in pixels per second above which a buzhen touch end adds glide.
    /// </summary>
    public float _threshold = 500;
    /// <summary>
    /// Look-at saved when the state changes; RevertState restores it, and ActivateNormal restores
    /// it while drag mode is set.
    /// </summary>
    private Vector3 _lastLookAtPos;    
    public Vector3 targetLookAtPos;
    public Vector3 lookAtOffset;  
    /// <summary>
    /// Fraction of _csv_height used for the normal-mode height, kept in [0.5, 1] and moved by at
    /// most 0.002 per frame.
    /// </summary>
    protected float _heightRatio = 1.0f;
    public float _targetHeight;
    private float _targetFov;
    private float _zoomDist;

    /// <summary>
    /// Tween timing in seconds: elapsed counts up from 0, motion waits until it passes the start
    /// time, and the tween completes when it reaches the total time.
    /// </summary>
    public float _tweenElapsedTime;
    public float _tweenTotalTime;
    public float _tweenStartTime;
    private Vector3 _tweenStartPos;
    private Quaternion _tweenStartRot;

    /// <summary>
    /// Time the current touch began; 0 means no drag is in progress, and the move and end handlers
    /// then return early.
    /// </summary>
    private float _startMoveTime;
    private float _stopChangingCameraTime;
    /// <summary>
    /// Average drag velocity in pixels per second, measured from touch begin; OnTouchEnd uses it
    /// for fling glide.
    /// </summary>
    private Vector3 _moveDir;
    private Vector3 _lookAtPosWhenStartMoving;
    private Vector3 _moveInScreen;
    protected bool _heightStable = true;
    /// <summary>
    /// Cos and sin of the buzhen yaw, used to rotate screen drags into world axes. Before
    /// ActivateBuzhen sets them, the values 0 and 1 match a yaw of 90°.
    /// </summary>
    private float _cosRotYInBuzhen;
    private float _sinRotYInBuzhen = 1.0f;
    private bool _canMove = true;
    private bool _lastCanMove = true;
    private bool _ignoreMove = false;
    private bool _lastFrameMoved = true;
    private bool _isBuzhen;
    private bool _isFocus;
    private bool _forceSync;
    private bool _curFrameMoved = false;
    protected bool _isMultiPlayer = false;
    /// <summary>
    /// Multiplayer area: 1 shifts the buzhen look-at by +Z, 3 by -Z, and any other value adds no Z
    /// shift.
    /// </summary>
    private int _nAreaIndex = 1;

    /// <summary>
    /// Centre of the normal-mode x pan window; SetCenterX and ActivateCWNormal set it.
    /// </summary>
    private float _center_x = 0;
    private bool _lock_red = false;

    /// <summary>
    /// Current and previous shake permission, giving SetShakeEnable and RevertShake a one-level
    /// undo.
    /// </summary>
    private bool m_shakeEnabled = true;
    private bool m_LastshakeEnabled = true;

    /// <summary>
    /// Needs Camera.main to exist, and reads the config row for nCamId. If no row is registered,
    /// every _csv_ field keeps its default, including pan limits of zero, and the camera is not
    /// moved.
    /// </summary>
    public BfCameraController(bool isMultiPlayer, int nAreaIndex, int nCamId, ESIDE side)
    {
        _isMultiPlayer = isMultiPlayer;
        _heightStable = true;
        _nAreaIndex = nAreaIndex;
        _lastState = State.INVALID;
        _curState = State.INVALID;
        _canMove = true;
        _lastCanMove = true;
        // Must be assigned before _LoadCSV, which writes this camera's transform.
        m_camera = Camera.main;
        _side = side;
        _normalModeMask = 0;

        _LoadCSV(nCamId);
        // Shake starts disabled in multiplayer; SetShakeEnable can change that later.
        m_shakeEnabled = !_isMultiPlayer;
        m_kManipulator = new CameraManipulator();
        m_kManipulator.OnSingleTouchBegin = new CameraManipulator.VoidDelegate(OnSingleTouchBegin);
        m_kManipulator.OnSingleTouchMove = new CameraManipulator.Vector3Delegate(OnSingleTouchMove);
        m_kManipulator.OnMultiTouchMove = new CameraManipulator.FloatDelegate(OnMultiTouchMove);
        m_kManipulator.OnTouchEnd = new CameraManipulator.VoidDelegate(OnTouchEnd);
    }

    /// <summary>
    /// Copies a registered row into the _csv_ fields and snaps the camera to the first buzhen start
    /// pose. If the id is missing, it returns before anything changes.
    /// </summary>
    private void _LoadCSV(int id)
    {
        if( !camera_configs.ContainsKey(id) )
        {
            return;
        }
        CameraConfig c = camera_configs[id];
        _csv_movingXMaxInWorld  = c.xMaxInWorld;
        _csv_movingZMaxInWorld  = c.zMaxInWorld;
        _csv_movingXMaxInWorldBuzhen    = c.xMaxBuzhen;
        _csv_movingZMaxInWorldBuzhen    = c.zMaxBuzhen;
        _csv_focusHeight = c.camFocusHeight;
        _csv_idleRotAngle = c.idleRot;
        // 按照美术、策划确定的数据进行摄像机放置
        _csv_buzhenCamInitPos1 = c.posInitBuzhen1;
        _csv_buzhenCamInitRot1 = c.rotInitBuzhen1;
        _csv_buzhenCamPosFinal1 = c.posFinalBuzhen1;
        _csv_buzhenCamRotFinal1 = c.rotFinalBuzhen1;
        _csv_buzhenCamInitPos2 = c.posInitBuzhen2;
        _csv_buzhenCamInitRot2 = c.rotInitBuzhen2;
        _csv_buzhenCamPosFinal2 = c.posFinalBuzhen2;
        _csv_buzhenCamRotFinal2 = c.rotFinalBuzhen2;
        _csv_buzhenDuration = c.durationBuzhen;

        _csv_fov_normal = c.fov;
        _csv_fov_buzhen_normal = c.fovBuzhen;

        _csv_rotAngle = c.rotAngle;
        _csv_height = c.camHeight;
        _csv_buzhenOffsetPerTroopX = c.buzhenOffsetPerTroopX;
        _csv_buzhenOffsetPerTroopZ = c.buzhenOffsetPerTroopZ;

        // Pixel-to-world ratios are fixed here; for example, an xMaxBuzhen of 30 on a
        // 1920-pixel-wide screen gives 0.015625 world units per pixel.
        _csv_movingRatioXScreen = _csv_movingXMaxInWorld / Screen.width;
        _csv_movingRatioYScreen = _csv_movingZMaxInWorld / Screen.height;
        _csv_movingRatioXBuzhen = _csv_movingXMaxInWorldBuzhen / Screen.width;
        _csv_movingRatioYBuzhen = _csv_movingZMaxInWorldBuzhen / Screen.height;

        // 这很关键
        m_camera.transform.position = _csv_buzhenCamInitPos1;
        m_camera.transform.rotation = Quaternion.Euler(_csv_buzhenCamInitRot1); 
    }

    /// <summary>
    /// Restores the saved controller on the "Camera_Rotation" animator and disables it. The
    /// ScreenOverlay reset is deferred to the end of the frame through the game's coroutine runner.
    /// </summary>
    virtual public void StopCameraAnimation()
    {
        GameObject anim_bundle = GameObject.Find("Camera_Rotation");
        if (anim_bundle != null)
        {
            Animator campAnimator = anim_bundle.GetComponent<Animator>();
            if (campAnimator != null)
            {
                campAnimator.runtimeAnimatorController = _prevAnimController;
                campAnimator.enabled = false;
                Game.Instance().StartCoroutine(NextFrameCameraRestore());
            }
        }
    }

    /// <summary>
    /// After waiting for the end of the frame, resets the overlay intensity to 2 and disables the
    /// effect, if the camera has one.
    /// </summary>
    private IEnumerator NextFrameCameraRestore()
    {
        yield return new WaitForEndOfFrame();

        if (m_camera != null)
        {
            ScreenOverlay cameraEffect = m_camera.GetComponent<ScreenOverlay>();
            if (cameraEffect != null)
            {
                cameraEffect.intensity = 2.0f;
                cameraEffect.enabled = false;
            }
        }
    }

    // return animation's length
    virtual public float PlayCameraAnimation(string name)
    {
        // Returns 0 on any failure. When the clip fails to load, the camera's local pose has
        // already been zeroed.
        Animator campAnimator = null;
        GameObject anim_bundle = GameObject.Find("Camera_Rotation");
        if (anim_bundle != null)
        {
            campAnimator = anim_bundle.GetComponent<Animator>();
            if (campAnimator == null)
            {
                Debug.LogError("PlayCameraAnimation Failed Because Can't Find Animator Component on Node Camera_Rotation");
                return 0.0f;
            }
        }
        else
        {
            Debug.LogError("PlayCameraAnimation Failed Because Can't Find Gameobject Named Camera_Rotation");
            return 0.0f;
        }

        // animation will break camera's offset 
        m_camera.transform.localPosition = Vector3.zero;
        m_camera.transform.localRotation = Quaternion.identity;
        AnimationClip clip = ResourceMgr.SyncLoadAnimationClip(name);                
        if (clip == null)
        {
            Debug.LogError(string.Format("PlayCameraAnimation Failed while Loading AnimationClip {0}", name));
            return 0.0f;
        }

        // Stopping first writes the saved controller back, so the next line saves the base
        // controller and overrides do not stack.
        if (_prevAnimController != null)
            StopCameraAnimation();
        _prevAnimController = campAnimator.runtimeAnimatorController;
        // Plays the clip by substituting it for the "cam_anim_placeholder" clip inside a copy of
        // the current controller.
        AnimatorOverrideController overrideController = new AnimatorOverrideController();
        overrideController.runtimeAnimatorController = campAnimator.runtimeAnimatorController;
        overrideController["cam_anim_placeholder"] = clip;
        campAnimator.runtimeAnimatorController = overrideController;

        campAnimator.enabled = true;

        return clip.length;
    }

    /// <summary>
    /// Eases from the pose captured at tween start, not the current pose, so the ease curve spans
    /// the whole tween. The field of view starts from its current value each frame.
    /// </summary>
    private void UpdateTween()
    {
        _tweenElapsedTime += Time.deltaTime;

        if (_tweenElapsedTime > _tweenStartTime)
        {
            float t = 1.0f;
            if( _tweenTotalTime != _tweenStartTime )
            {
                // Example: with start 1, total 3 and elapsed 2, t = (2 − 1) / (3 − 1) = 0.5. When
                // start equals total, t is 1 on the first frame past the delay.
                t = Mathf.Clamp01((_tweenElapsedTime - _tweenStartTime) / (_tweenTotalTime - _tweenStartTime));
            }

            UpdateCamera(_tweenStartPos, _tweenStartRot, m_camera.fieldOfView, t);

            // On completion, StopTween restores the state that was active before the tween.
            if (t >= 1.0f)
            {
                StopTween();
            }
        }
    }

    private void UpdateNormal()
    {
        // Auto-framing runs only outside focus and while the user has not dragged; otherwise
        // targetLookAtPos keeps its set value.
        if (!_isFocus && (_normalModeMask & (byte)NormalMode.CUSTOMIZED_POSITION) == 0)
        {
            UpdateCameraLookAtTarget();
        }
        // Because the start pose is the current transform, a fixed fraction each frame gives an
        // exponential approach that slows near the target.
        float t = Mathf.Clamp01(Time.deltaTime * _camSpeed);
        // A buzhen drag in progress, or a pending force sync, snaps straight to the target; force
        // sync is consumed after one frame.
        if ((_isBuzhen && _startMoveTime != 0) || _forceSync)
        {
            t = 1f;
            if( _forceSync )
            {
                _forceSync = false;
            }
        }
        UpdateCamera(m_camera.transform.position, m_camera.transform.rotation, m_camera.fieldOfView, t); 
    }

    private void UpdateFocus()
    {
        // Focus mode runs no framing and eases each frame toward the targetLookAtPos set by
        // ActiveFocus.
        float t = Mathf.Clamp01(Time.deltaTime * _camSpeed);
        UpdateCamera(m_camera.transform.position, m_camera.transform.rotation, m_camera.fieldOfView, t); 
    }

    virtual public void Update()
    {
        if (m_camera == null)
            return;

        // Ends the slow switch speed set by ActivateNormal once its 5-second window has passed.
        if (_stateSwitchTime > 0 && _stateSwitchTime < Time.time)
        {
            _stateSwitchTime = 0;
            _camSpeed = NORMAL_ACCELERATION;
        }

        // Touch input is processed only outside focus, when moves are neither ignored nor blocked,
        // and while the height is stable.
        if (!_isFocus && !_ignoreMove && _canMove && _heightStable)
            m_kManipulator.Update();

        // INVALID, before any activation, leaves the camera untouched.
        switch (_curState)
        {
            case State.TWEEN: UpdateTween(); break;
            case State.NORMAL: UpdateNormal(); break;
            case State.FOCUS: UpdateFocus(); break;

            default: break;
        }
    }    

    /// <summary>
    /// Starts a drag: it records the look-at to offset from and clears the accumulated movement and
    /// velocity.
    /// </summary>
    private void OnSingleTouchBegin()
    {
        _startMoveTime = Time.time;
        _lookAtPosWhenStartMoving = targetLookAtPos;
        _moveInScreen = Vector3.zero;
        _moveDir = Vector3.zero;
    }

    /// <summary>
    /// The target is recomputed from the look-at at touch begin plus the total drag so far, not
    /// from the last frame, so repeated events do not drift.
    /// </summary>
    private void OnSingleTouchMove(Vector3 moveInScreen)
    {
        if (_startMoveTime == 0)
            return;

        _moveInScreen += moveInScreen;
        Vector3 tempVector = Vector3.zero;
        // Drag mode starts only when a single event moves more than 10 pixels, so small jitters
        // keep auto-framing active.
        if (_normalModeMask == 0 && moveInScreen.sqrMagnitude > MOVING_START_TOLERANT_SQR)
        {
            _normalModeMask |= (byte)NormalMode.CUSTOMIZED_POSITION;
        }

        if (_normalModeMask != 0)
        {
            // Velocity is the total drag divided by the seconds since touch begin.
            _moveDir = _moveInScreen / (Time.time - _startMoveTime);
            _camSpeed = NORMAL_ACCELERATION;
            _stopChangingCameraTime = 0;

            if (_isBuzhen)
            {
                float move_in_screen_z = _moveInScreen.y;
                float move_in_screen_x = _moveInScreen.x;
                float move_in_world_z  = move_in_screen_z * _csv_movingRatioYBuzhen;
                float move_in_world_x  = move_in_screen_x * _csv_movingRatioXBuzhen;

                // Screen y maps to world z, and the pair is rotated by the buzhen yaw; the minus
                // signs move the ground in the direction of the finger.
                targetLookAtPos.x = -move_in_world_z * _sinRotYInBuzhen - move_in_world_x * _cosRotYInBuzhen;
                targetLookAtPos.y = 0;
                targetLookAtPos.z = -move_in_world_z * _cosRotYInBuzhen + move_in_world_x * _sinRotYInBuzhen;
                targetLookAtPos += _lookAtPosWhenStartMoving;
                // Asymmetric window: x in [−xMax − 5, xMax − 15] and z in [−zMax − 5, zMax + 5],
                // since MAX_MOVE/3 is 5.
                targetLookAtPos.x = Mathf.Clamp(targetLookAtPos.x, -_csv_movingXMaxInWorldBuzhen - MAX_MOVE/3, _csv_movingXMaxInWorldBuzhen - MAX_MOVE);
                targetLookAtPos.z = Mathf.Clamp(targetLookAtPos.z, -_csv_movingZMaxInWorldBuzhen - MAX_MOVE/3, _csv_movingZMaxInWorldBuzhen +  MAX_MOVE/3);
            }
            else
            {
                // Normal mode takes its yaw from the live _rotAngle instead of the cached buzhen
                // values.
                float sinRotY = Mathf.Sin(Mathf.Deg2Rad * _rotAngle.y);
                float cosRotY = Mathf.Cos(Mathf.Deg2Rad * _rotAngle.y);
                float move_in_screen_z = _moveInScreen.y;
                float move_in_screen_x = _moveInScreen.x;
                float move_in_world_z  = move_in_screen_z * _csv_movingRatioYScreen * MOVING_RATIO_FROM_SCREEN_TO_WORLD;
                float move_in_world_x  = move_in_screen_x * _csv_movingRatioXScreen * MOVING_RATIO_FROM_SCREEN_TO_WORLD;                

                // Example: at yaw 45°, a 100-pixel drag right with a ratio of 0.02 gives move_x =
                // 100 × 0.02 × 1.414 ≈ 2.83, so x ≈ −2.0 and z ≈ +2.0.
                targetLookAtPos.x = -move_in_world_z * sinRotY - move_in_world_x * cosRotY;
                targetLookAtPos.z = -move_in_world_z * cosRotY + move_in_world_x * sinRotY;
                if( !_heightFixedCamera && !_isMultiPlayer )
                {
                    targetLookAtPos.x = Mathf.Clamp(targetLookAtPos.x, -MAX_MOVE, MAX_MOVE);
                    targetLookAtPos.z = Mathf.Clamp(targetLookAtPos.z, -MAX_MOVE, MAX_MOVE);                    
                }
                // The look-at is kept on the ground plane.
                targetLookAtPos.y = 0;
                targetLookAtPos += _lookAtPosWhenStartMoving;
                // The x window is centred on _center_x; for example, a centre of 10 with an xMax
                // of 40 allows x from −30 to 50.
                targetLookAtPos.x = Mathf.Clamp(targetLookAtPos.x, -_csv_movingXMaxInWorld + _center_x, _csv_movingXMaxInWorld + _center_x);
                targetLookAtPos.z = Mathf.Clamp(targetLookAtPos.z, -_csv_movingZMaxInWorld, _csv_movingZMaxInWorld);
            }

            _lastFrameMoved = true;
            _curFrameMoved = true;
        }
    }

    private void OnMultiTouchMove(float zoomDistance)
    {
        // Pinching one way resets the height and rotation offset targets to 0, and the other way
        // sets them to 30 and 12.
        if (zoomDistance < 0)
        {
            _targetHeightOffset = 0;
            _targetRotOffset = 0;
        }
        else
        {
            _targetHeightOffset = 30;
            _targetRotOffset = 12;
        }
        _zoomDist = zoomDistance;
    }

    /// <summary>
    /// Ignored unless a touch began. It ends the drag and, in buzhen mode, may add a glide from the
    /// release velocity.
    /// </summary>
    private void OnTouchEnd()
    {
        if (_startMoveTime == 0)
            return;

        _startMoveTime = 0;

        // Shifts the moved flag so IsCameraMoving reports whether the drag that just ended moved
        // the camera.
        _lastFrameMoved = _curFrameMoved;
        _curFrameMoved = false;
        _zoomDist = 0;

        if (_normalModeMask != 0)
        {
            if (_isBuzhen)
            {
                if (_moveDir.magnitude > _threshold)
                {
                    // Velocity is capped at one screen per second per axis, then scaled by 0.1, so
                    // the glide covers at most a tenth of the pan range. For example, 2000 px/s on
                    // a 1920-pixel-wide screen is capped at 1920.
                    float move_in_screen_z = Mathf.Clamp(_moveDir.y, -Screen.height, Screen.height); // 限制时长不大于1秒
                    float move_in_screen_x = Mathf.Clamp(_moveDir.x, -Screen.width, Screen.width);
                    float move_in_world_z  = move_in_screen_z * _csv_movingRatioYBuzhen * 0.1f;
                    float move_in_world_x  = move_in_screen_x * _csv_movingRatioXBuzhen * 0.1f;

                    targetLookAtPos.x += -move_in_world_z * _sinRotYInBuzhen - move_in_world_x * _cosRotYInBuzhen;
                    targetLookAtPos.z += -move_in_world_z * _cosRotYInBuzhen + move_in_world_x * _sinRotYInBuzhen;                    
                    targetLookAtPos.x = Mathf.Clamp(targetLookAtPos.x, -_csv_movingXMaxInWorldBuzhen- MAX_MOVE/3, _csv_movingXMaxInWorldBuzhen - MAX_MOVE);
                    targetLookAtPos.z = Mathf.Clamp(targetLookAtPos.z, -_csv_movingZMaxInWorldBuzhen- MAX_MOVE/3, _csv_movingZMaxInWorldBuzhen + MAX_MOVE/3);                    
                }                
                // The final window is tighter than the one used during the drag: x in [−xMax, xMax
                // − 20] and z in [−zMax, zMax].
                targetLookAtPos.x = Mathf.Clamp(targetLookAtPos.x , -_csv_movingXMaxInWorldBuzhen, _csv_movingXMaxInWorldBuzhen - 20);
                targetLookAtPos.z = Mathf.Clamp(targetLookAtPos.z , -_csv_movingZMaxInWorldBuzhen, _csv_movingZMaxInWorldBuzhen);
                // A speed of 0.5 makes the release glide ease in slowly; UpdateNormal stops
                // snapping because _startMoveTime is now 0.
                _camSpeed = NORMAL_ACCELERATION / 8;
            }
            _stopChangingCameraTime += Time.deltaTime;
            if (_stopChangingCameraTime > CHANGING_TIMEOUT)
            {
                _normalModeMask = 0;
            }
        }
    }

    /// <summary>
    /// Projects the commander position of every focus-target warrior into this camera's viewport
    /// and returns the x/y bounds. It returns false when no warrior is a focus target.
    /// </summary>
    private bool GetWarriorMinMax(Camera cam, ref Vector3 min, ref Vector3 max)
    {
        bool firstValue = true;
        Dictionary<int, Warrior>.ValueCollection warriors = Game.Instance().GetBattlefield().GetWarriors().GetWarriors();

        int count = 0;
        foreach (Warrior w in warriors)
        {
            if (!w.IsFocusTarget())
            {
                continue;
            }
            Unit c = w.GetCommander();
            ++count;
            Vector3 p = cam.WorldToViewportPoint(c.GetPos());
            // A point behind the camera projects mirrored, so negating it flips it back to the
            // correct side.
            if (p.z < 0)
            {
                p *= -1.0f;
            }
            if (firstValue)
            {
                min = max = p;
                firstValue = false;
            }
            else
            {
                // An else-if is enough here, because a value below min cannot also exceed max.
                if (p.x < min.x)
                {
                    min.x = p.x;
                }
                else if (p.x > max.x)
                {
                    max.x = p.x;
                }
                if (p.y < min.y)
                {
                    min.y = p.y;
                }
                else if (p.y > max.y)
                {
                    max.y = p.y;
                }
            }
        }
        return count > 0;
    }

    /// <summary>
    /// Sets the normal-mode look-at from the centre of the warriors' viewport bounding box and,
    /// unless the height is fixed, nudges the height ratio toward the box size. The camera position
    /// is always restored before returning.
    /// </summary>
    protected virtual bool UpdateCameraLookAtTarget()
    {
        Vector3 camPos = m_camera.transform.position;
        // 如果不能改变摄像机高度, 则将摄像机放到一个保险的位置, 让包围盒计算不受限制
        if (_heightFixedCamera)
        {
            m_camera.transform.position = new Vector3(-100.0f, 50.0f, -100.0f);
        }

        // 包围盒
        Vector3 min = Vector3.zero;
        Vector3 max = Vector3.zero;

        // 自动焦距与自动朝向
        if ( !GetWarriorMinMax(m_camera, ref min, ref max) )
        {
            m_camera.transform.position = camPos;
            return false;
        }

        if (_heightFixedCamera == false)
        {
            // Example in single player: a box span of 0.9 gives a range of 0.8. With a current
            // ratio of 1.0, the change of 0.2 is clamped to 0.002, giving 0.998.
            float range_x = max.x - min.x;
            float range_y = max.y - min.y;
            float range = Mathf.Max(range_x, range_y);
            if ( _isMultiPlayer )
            {
                range += 0.05f;
            }
            else
            {
                range -= 0.1f;
            }
            
            float newHeightRatio = Mathf.Min(1.0f, Mathf.Max(0.5f, range));
            float deltaHeight = _heightRatio - newHeightRatio;
            deltaHeight = Mathf.Clamp(deltaHeight, -0.002f, 0.002f);
            _heightRatio -= deltaHeight;

            if (_isMultiPlayer)
            {
                // In multiplayer the height counts as stable at once. In single player it becomes
                // stable only after the ratio falls below 0.7, and this method never sets it back
                // to false.
                _heightStable = true;
            }
            else
            {
                if (_heightRatio < 0.7f)
                {
                    _heightStable = true;
                }
            }
            _targetHeight = _csv_height * _heightRatio;
        }

        Plane floor = new Plane(Vector3.up, Vector3.zero);   //assume player is at (0,0,0) in world
        //Camera.ViewportPointToRay calculates the ray based on pixel center (0.5/Screen.Width, 0.5/Screen.Height)        
        // 以边界盒中心的射线当摄像机的朝向
        Vector3 middle = (min + max) * 0.5f;
        // The ray uses the current transform, which is the moved safe position when the height is
        // fixed.
        Ray ray = m_camera.ViewportPointToRay(middle);
        float distance;
        if (floor.Raycast(ray, out distance))
        {
            //player point in floor plane (xz)
            targetLookAtPos = ray.GetPoint(distance) + lookAtOffset;
        }
        else
        {
            //if the ray is parallel with plane, Raycast return false
            Debug.LogWarning("The camera's direction and XZ plane are NOT intersecting!");
            targetLookAtPos = Vector3.zero;
        }
        
        m_camera.transform.position = camPos;
        return true;
    }    

    /// <summary>
    /// Computes the ideal pose from the look-at, the rotation with pitch offset, and the height
    /// with offset, then eases each position axis by t. The field of view is lerped toward
    /// _targetFov, and shake is applied last.
    /// </summary>
    private void UpdateCamera(Vector3 cameraStartPos, Quaternion cameraStartRot, float cameraStartFov, float t)
    {
        Vector3 pos = Vector3.zero;
        pos = UnityTools.CalPosByFocalPos(_rotAngle + new Vector3(_rotOffset, 0, 0),
                                          targetLookAtPos,
                                          _targetHeight + _heightOffset);
        pos.x = MathUtils.ease(cameraStartPos.x, pos.x, t, _curEase); 
        pos.y = MathUtils.ease(cameraStartPos.y, pos.y, t, _curEase); 
        pos.z = MathUtils.ease(cameraStartPos.z, pos.z, t, _curEase); 

        m_camera.transform.position = pos;
        // Rotation is held while dragging in NORMAL mode, and in every other case it is slerped
        // toward _rotAngle without the pitch offset.
        if (!_forceSync && (_curState != State.NORMAL || (_normalModeMask & (byte)NormalMode.CUSTOMIZED_POSITION) == 0))
        {            
            m_camera.transform.rotation = Quaternion.Slerp(cameraStartRot, Quaternion.Euler(_rotAngle), t);
        }
                
        m_camera.fieldOfView = Mathf.Lerp(cameraStartFov, _targetFov, t);
        // In normal and focus modes, next frame's start pose is this transform, so it includes
        // this frame's shake.
        UpdateCameraShake();
    }

   /// <summary>
   /// Adds the external shaker's offsets when one is active, then a local sinusoidal shake whose
   /// strength t runs from 1 to 0 over its duration.
   /// </summary>
   public void UpdateCameraShake()
    {
        if (!m_shakeEnabled)
        {
            return;
        }
       if (FxShakeCamera.IsShaking)
       {
           m_camera.transform.position +=FxShakeCamera.ShakeLocalPosotion ;
           m_camera.transform.rotation = FxShakeCamera.ShakeLocalRotation  * m_camera.transform.rotation;
       }

        if (m_shakeStartTime != -1)
        {
            //震动衰减,目前提供3种方式，缓慢的，平快的，减速的
            float t = (m_shakeStartTime + m_shakeDuration - Time.time) / m_shakeDuration; //震动衰减，逐渐减小为0（smoothdamp）
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            if (m_shakeAttenType == CameraAttenType.Slow)
            {
                t = t * t * (3.0f - 2.0f * t);
            }
            else if (m_shakeAttenType == CameraAttenType.Medium)
            {
                t = t * t * (3.0f - 2.0f * t);
            }
            else if (m_shakeAttenType == CameraAttenType.Fast)
            {
                // Fast keeps most of the strength until the last 15% of the shake: for example, t
                // = 0.5 becomes 0.85 + 0.35 / 0.85 × 0.15 ≈ 0.912, while t = 0.075 becomes 0.425.
                if (t < 0.15f)
                {
                    t = 0.85f * (t / 0.15f);
                }
                else
                {
                    t = 0.85f + (t - 0.15f) / 0.85f * 0.15f;
                }
            }
            // Smoothstep, 3t² − 2t³; for example, 0.25 becomes about 0.156.
            t = t * t * (3.0f - 2.0f * t);

            Vector3 shakeOffset = Vector3.zero;
            // The phase advances by frequency × t, so the oscillation slows as it fades as well as
            // shrinking.
            m_shakeTranslateSinOffset += Time.deltaTime * m_shakeTranslateFrequency * t;
            shakeOffset.x = m_shakeTranslateAmplitude.x * Mathf.Sin(m_shakeTranslateSinOffset.x) * t;
            shakeOffset.y = m_shakeTranslateAmplitude.y * Mathf.Sin(m_shakeTranslateSinOffset.y) * t;
            shakeOffset.z = m_shakeTranslateAmplitude.z * Mathf.Sin(m_shakeTranslateSinOffset.z) * t;
            m_shakeTranslateOffset += shakeOffset;

            Vector3 shakeRotateOffset = Vector3.zero;
            m_shakeRotateSinOffset += Time.deltaTime * m_shakeRotateFrequency * t;
            shakeRotateOffset.x = m_shakeRotateAmplitude.x * Mathf.Sin(m_shakeRotateSinOffset.x) * t;
            shakeRotateOffset.y = m_shakeRotateAmplitude.y * Mathf.Sin(m_shakeRotateSinOffset.y) * t;
            shakeRotateOffset.z = m_shakeRotateAmplitude.z * Mathf.Sin(m_shakeRotateSinOffset.z) * t;
            m_shakeRotateOffset += shakeRotateOffset;
            m_camera.transform.position += shakeOffset;
            m_camera.transform.rotation = Quaternion.Euler(shakeRotateOffset.x, shakeRotateOffset.y, shakeRotateOffset.z) * m_camera.transform.rotation;            
            // −1 marks the shake as finished, and later calls skip this block until StartShake
            // runs again.
            if (Time.time - m_shakeStartTime > m_shakeDuration)
                m_shakeStartTime = -1;
        }
        
    }
    protected Camera m_camera = null;
    /// <summary>
    /// −1 means no local shake is running.
    /// </summary>
    float m_shakeStartTime = -1;
    float m_shakeDuration;
    Vector3 m_shakeTranslateAmplitude;
    Vector3 m_shakeTranslateFrequency;
    Vector3 m_shakeTranslateSinOffset;
    Vector3 m_shakeTranslateOffset;
    Vector3 m_shakeRotateAmplitude;
    Vector3 m_shakeRotateFrequency;
    Vector3 m_shakeRotateSinOffset;
    Vector3 m_shakeRotateOffset;
    CameraAttenType m_shakeAttenType;

    /// <summary>
    /// Replaces any running shake. The sin offsets are the starting phases in radians, and the
    /// shake begins at the current Time.time.
    /// </summary>
    public void StartShake(CameraAttenType attenType, float shakeDuration, Vector3 shakeTranslateAmplitude, Vector3 shakeTranslateFrequency,
                           Vector3 shakeTranslateSinOffset, Vector3 shakeRotateAmplitude, Vector3 shakeRotateFrequency, Vector3 shakeRotateSinOffset)
    {
        m_shakeAttenType = attenType;
        m_shakeStartTime = Time.time;
        m_shakeDuration = shakeDuration;
        m_shakeTranslateAmplitude = shakeTranslateAmplitude;
        m_shakeTranslateFrequency = shakeTranslateFrequency;
        m_shakeTranslateSinOffset = shakeTranslateSinOffset;
        m_shakeRotateAmplitude = shakeRotateAmplitude;
        m_shakeRotateFrequency = shakeRotateFrequency;
        m_shakeRotateSinOffset = shakeRotateSinOffset;       
    }

    /// <summary>
    /// Only acts in TWEEN. It rebuilds the look-at and height from the camera's actual final pose,
    /// so the restored state continues from where the tween stopped.
    /// </summary>
    private void StopTween()
    {
        if( _curState == State.TWEEN )
        {
            // 由于四元数的原因, W没能在fov改变的过程中保持连续, 导致整个摄像机闪了一下
            // 所以在FOV插值完毕后, 采用摄像机上一帧的旋转值, 保证连续性, 但是由于插值FOV的原因靠近后会有一个旋转跳动
            // 摄像机旋转向量与焦点必须计算一个, 导致摄像机不能看向任意焦点
            // 所以取消摄像机旋转向量, 采用焦点为基准             
            targetLookAtPos = UnityTools.CalFocalPos(m_camera, 0);

            // 根据前面所记录的旋转向量, 当前摄像机位置以及焦点计算缩放倍率
            _targetHeight = m_camera.transform.position.y;
            _curState = _lastState;
            _curEase = _lastEase;
            // Restores the move permission that StartTween saved before disabling it.
            _canMove = _lastCanMove;
        }
    }   

    /// <summary>
    /// Returns a look-at that moves toward lookAtPos while keeping it inside the clamp rectangle,
    /// measured from the current targetLookAtPos.
    /// </summary>
    private Vector3 ClampViewPos(Vector3 lookAtPos)
    {
        Vector3 v = UnityTools.GetViewportPosition(lookAtPos);
        Vector3 v2 = v;
        v.x = Mathf.Clamp(v.x, _clampRangeXmin, _clampRangeXmax);
        v.y = Mathf.Clamp(v.y, _clampRangeYmin, _clampRangeYmax);

        Vector3 endPos;
        if( v2 != v )
        {
            Plane floor = new Plane(Vector3.up, Vector3.zero);   //assume player is at (0,0,0) in world
            //Camera.ViewportPointToRay calculates the ray based on pixel center (0.5/Screen.Width, 0.5/Screen.Height)        	
            Ray ray = m_camera.ViewportPointToRay(v);
            float distance;
            Vector3 step = Vector3.zero;
            // Outside the rectangle, the step is the distance from the ground point under the
            // clamped viewport position to the requested point; if the ray misses the ground, the
            // step stays zero.
            if (floor.Raycast(ray, out distance))
            {
                step = lookAtPos - ray.GetPoint(distance);
            }    

            // Each axis of the step is capped at ±160 world units.
            step.x = Mathf.Clamp(step.x, -20*8, 20*8);
            step.z = Mathf.Clamp(step.z, -20*8, 20*8);
            endPos = targetLookAtPos + step;      
        }
        else
        {
            // Inside the rectangle, the target moves by at most 6 units per axis. Example: target
            // x 0 and point x 10 give an offset of −10, clamped to −6, so endPos.x is 6.
            Vector3 offset = targetLookAtPos - lookAtPos;
            offset.x = Mathf.Clamp(offset.x, -6, 6);
            offset.z = Mathf.Clamp(offset.z, -6, 6);
            endPos = targetLookAtPos - offset;            
        }

        return endPos;
    }

    /// <summary>
    /// Saves the state, ease and move permission only when not already tweening, so a tween started
    /// during another tween still restores the state from before both.
    /// </summary>
    private void StartTween(float startTime, float totalTime, MathUtils.EaseType ease, Vector3 lookAtPos, Vector3 startPos, Quaternion startRot)
    {
        targetLookAtPos = lookAtPos;

        if (_curState != State.TWEEN)
        {
            _lastState = _curState;
            _lastEase = _curEase;
            _lastCanMove = _canMove;
        }
        _canMove = false;

        _curEase = ease;
        _curState = State.TWEEN;
        _tweenElapsedTime = 0;
        _tweenStartTime = startTime;
        _tweenTotalTime = totalTime;
        _tweenStartPos = startPos;
        _tweenStartRot = startRot;
    }

    /// <summary>
    /// Must run before a controller is built with this id; a repeated id keeps its first row.
    /// </summary>
    public static void InitConfig(int id, CameraConfig config)
    {
        if (camera_configs.ContainsKey(id))
        {
            Debug.LogError("Duplicate camera config, id:" + id);
            return;
        }
        camera_configs.Add(id, config);
    }

    /// <summary>
    /// True while a drag is moving the camera; after a touch ends, it reports whether that drag
    /// moved it.
    /// </summary>
    public bool IsCameraMoving()
    {
        return _lastFrameMoved;
    }

    public bool IsCloseToTarget(float dist)
    {
        if (m_camera == null)
        {
            return false;
        }
        // Measures against the pose the camera converges to, without _rotOffset and _heightOffset.
        Vector3 cameraLookAtpos =  UnityTools.CalPosByFocalPos(_rotAngle, targetLookAtPos, _targetHeight);
        float distance = (m_camera.transform.position - cameraLookAtpos).magnitude;


        if (distance < dist)
        {
            return true;
        }
        
        return false;
    }

    public int GetState()
    {
        return (int)_curState;
    }

    /// <summary>
    /// The centre changes only when lock_red is true. Drag mode is always cleared, so auto-framing
    /// resumes.
    /// </summary>
    public void SetCenterX(float x, bool lock_red)
    {
        if (lock_red)
        {
            _center_x = x;
        }
        _lock_red = lock_red;
        _normalModeMask = 0;
    }

    public void SetCameraMoveSpeed(float speed)
    {
        _camSpeed = speed;
    }

    /// <summary>
    /// Clamps the point through ClampViewPos and delegates; by default the tween starts at once and
    /// lasts 0.5 s.
    /// </summary>
    public void StartTween(float x, float y, float z, float startTime = 0.0f, float totalTime = 0.5f, MathUtils.EaseType ease = MathUtils.EaseType.easeInOutQuad)
    {
        Vector3 pos = new Vector3(x, y, z);

        targetLookAtPos = ClampViewPos(pos);

        if (_curState != State.TWEEN)
        {
            _lastState = _curState;
            _lastEase = _curEase;
        }
        _curEase = ease;
        StartTween(startTime, totalTime, ease, targetLookAtPos, m_camera.transform.position, m_camera.transform.rotation);
    }

    /// <summary>
    /// The int must be a State value. The previous state, ease and look-at are saved only when the
    /// state actually changes.
    /// </summary>
    public void SetState(int state, int ease = (int)MathUtils.EaseType.easeInOutQuad, bool new_pos = false, float x = 0, float z = 0)
    {
        if (state != (int)_curState)
        {
            _lastState = _curState;
            _lastEase = _curEase;
            _lastLookAtPos = targetLookAtPos;
        }

        _curState = (State)state;
        _curEase = (MathUtils.EaseType)ease;

        if (new_pos)
        {
            targetLookAtPos = new Vector3(x, 0, z);
        }
    }

    /// <summary>
    /// One-level undo: calling it twice does not go back two states.
    /// </summary>
    public void RevertState(bool revert_pos)
    {
        _isFocus = false;
        _curEase = _lastEase;
        _curState = _lastState;
        if (revert_pos)
        {
            targetLookAtPos = _lastLookAtPos;
        }
    }

    /// <summary>
    /// Gates touch input in Update.
    /// </summary>
    public void SetHeightStable(bool stable)
    {
        _heightStable = stable;
    }

    public  void SetHeightFixed(bool fixCamera)
    {
        _heightFixedCamera = fixCamera;
    }

    public void SetModeMask(int mask)
    {
        _normalModeMask = (byte)mask;
    }

    public void SetStable(bool stable)
    {
        _heightStable = stable;
    }

    public void SetCameraSpeed(float speed)
    {
        _camSpeed = speed;
    }

    public void SetIsBuzhen(bool isBuzhen)
    {
        _isBuzhen = isBuzhen;
    }

    public void SetTargetHeight(float height)
    {
        _targetHeight = height;
    }

    public void SetCanMove(bool canMove)
    {
        _canMove = canMove;
    }

    public void SetIgnoreMove(bool ignore)
    {
        _ignoreMove = ignore;
        // Also cancels a drag in progress, so the remaining move and end events are ignored.
        _startMoveTime = 0;
    }

    public void SetForceSync(bool sync)
    {
        _forceSync = sync;
    }

    public void SetClampRange(float xmin, float ymin, float xmax, float ymax)
    {
        _clampRangeXmin = xmin;
        _clampRangeYmin = ymin;
        _clampRangeXmax = xmax;
        _clampRangeYmax = ymax;
    }

    /// <summary>
    /// Saves the current value so RevertShake can restore it; only one level is kept.
    /// </summary>
    public void SetShakeEnable(bool enable)
    {
        m_LastshakeEnabled = m_shakeEnabled;
        m_shakeEnabled = enable;
    }

    public void RevertShake()
    {
        m_shakeEnabled = m_LastshakeEnabled;
    }

    /// <summary>
    /// A positive switchSpeed slows the blend for 5 seconds; for example, 2 gives a speed of 2.0
    /// until Update resets it to 4.
    /// </summary>
    public virtual void ActivateNormal(float switchSpeed)
    {
        _isFocus = false;
        _curEase = MathUtils.EaseType.easeInOutQuad;

        _lastState = _curState;
        _curState = State.NORMAL;
        if( switchSpeed > 0.0f )
        {
            _camSpeed = NORMAL_ACCELERATION / switchSpeed;
            _stateSwitchTime = Time.time + 5f;
        }
        else
        {
            _camSpeed = NORMAL_ACCELERATION;
            _stateSwitchTime = 0.0f;
        }

        _rotAngle = _csv_rotAngle;
        _targetHeight = _csv_height * _heightRatio;
        // After a drag, the look-at saved at the last state change is restored instead of the
        // dragged one.
        if ((_normalModeMask & (byte)(NormalMode.CUSTOMIZED_POSITION)) != 0)
        {
            targetLookAtPos = _lastLookAtPos;
        }
        _targetFov = _csv_fov_normal;
    }

    public virtual void ActivateBuzhen(int type)
    {
        // The first activation plays the full intro tween; later ones snap to the target.
        bool firstTime = _curState == State.INVALID;

        _isFocus = false;
        _curState = State.NORMAL;

        BuzhenCamType camType = (BuzhenCamType)type;

        if (camType == BuzhenCamType.DETAIL)
        {
            _targetFov = FOV_BUZHEN_1v1_DETAIL;
            // The camera jumps to the table start pose and field of view at once, and the tween
            // then eases toward the final focal point.
            m_camera.transform.position = _csv_buzhenCamInitPos1;
            m_camera.transform.rotation = Quaternion.Euler(_csv_buzhenCamInitRot1);
            _targetHeight = _csv_buzhenCamPosFinal1.y;
            _rotAngle = _csv_buzhenCamRotFinal1;
        }
        else
        {
            _targetFov = _csv_fov_buzhen_normal;
            m_camera.transform.position = _csv_buzhenCamInitPos2;
            m_camera.transform.rotation = Quaternion.Euler(_csv_buzhenCamInitRot2);
            _targetHeight = _csv_buzhenCamPosFinal2.y;
            _rotAngle = _csv_buzhenCamRotFinal2;
        }
        m_camera.fieldOfView = _targetFov;

        // y rot 用于move 摄像机移动

        _cosRotYInBuzhen = Mathf.Cos(_rotAngle.y * Mathf.Deg2Rad);
        _sinRotYInBuzhen = Mathf.Sin(_rotAngle.y * Mathf.Deg2Rad);

        Vector3 posafterbz = UnityTools.CalFocalPos(camType == BuzhenCamType.DETAIL ? _csv_buzhenCamPosFinal1 : _csv_buzhenCamPosFinal2
                                                    ,camType == BuzhenCamType.DETAIL ? _csv_buzhenCamRotFinal1 : _csv_buzhenCamRotFinal2
                                                    ,0);
        if (_isMultiPlayer)
        {
            float z_offset = 0f;
            // Example: with a per-troop Z of 10 and a non-DETAIL layout, area 1 gets +6 and area 3
            // gets −6.
            float ratio = camType == BuzhenCamType.DETAIL ? 1.0f : 0.6f;
            switch (_nAreaIndex)
            {
                case 1: z_offset = _csv_buzhenOffsetPerTroopZ * ratio; break;
                case 3: z_offset = -_csv_buzhenOffsetPerTroopZ * ratio; break;
            }
            posafterbz += _isMultiPlayer ? (new Vector3(_csv_buzhenOffsetPerTroopX, 0, z_offset)) : Vector3.zero;
        }
        // Uses the same window as the final clamp in OnTouchEnd.
        posafterbz.x = Mathf.Clamp(posafterbz.x, -_csv_movingXMaxInWorldBuzhen, _csv_movingXMaxInWorldBuzhen - 20);
        posafterbz.z = Mathf.Clamp(posafterbz.z, -_csv_movingZMaxInWorldBuzhen, _csv_movingZMaxInWorldBuzhen);
        if (firstTime)
        {
            // A 1-second delay followed by the table duration, with exponential ease.
            StartTween(1.0f, _csv_buzhenDuration, MathUtils.EaseType.easeInOutExpo, posafterbz, m_camera.transform.position, m_camera.transform.rotation);
        }
        else
        {
            // Start and total are both zero, so the next update finishes the tween at once.
            StartTween(0.0f, 0.0f, MathUtils.EaseType.easeInOutQuad, posafterbz, m_camera.transform.position, m_camera.transform.rotation);
        }
    }

    /// <summary>
    /// Previous state, ease and look-at are saved only when entering focus. With withoutClamp, the
    /// point is used as given; otherwise ClampViewPos limits it.
    /// </summary>
    public virtual void ActiveFocus(float x, float z, bool withoutClamp = false, float speed = NORMAL_ACCELERATION)
    {
        _isFocus = true;
        if (_curState != State.FOCUS)
        {
            _lastState = _curState;
            _lastEase = _curEase;
            _lastLookAtPos = targetLookAtPos;
        }

        _curState = State.FOCUS;

        _curEase = MathUtils.EaseType.easeInOutQuad;
        _camSpeed = speed;
        Vector3 pos = new Vector3(x, 0, z);
        if (withoutClamp)
        {
            targetLookAtPos = pos;
        }
        else
        {
            targetLookAtPos = ClampViewPos(pos);
        }
    }

    /// <summary>
    /// Fixed-height normal mode built from the first buzhen final pose: x pans are centred on its
    /// x, and the look-at starts at its position.
    /// </summary>
    public void ActivateCWNormal()
    {
        _isFocus = false;
        _curEase = MathUtils.EaseType.easeInOutQuad;

        _lastState = _curState;
        _curState = State.NORMAL;
        _camSpeed = NORMAL_ACCELERATION;

        _heightFixedCamera = true;
        _center_x = _csv_buzhenCamPosFinal1.x;  

        _rotAngle = _csv_buzhenCamRotFinal1;
        _targetHeight = _csv_height * _heightRatio;
        targetLookAtPos = _csv_buzhenCamPosFinal1;
        _targetFov = _csv_fov_normal;
    }
}    
