/*
 * Moves the main camera over a fief map in three states: a draggable distant view, a close view
 * aimed at a point, and a moving state used while tweens run. Update acts only in the distant
 * view. There UpdateCameraDrag turns a one-finger or left-mouse drag into a target position, eases
 * the current position toward it, and Update clamps x and z to mCameraPosArea. ActiveCloseMode,
 * ActiveDistantMode and ActiveMovingMode start tweens, set the moving state, and start a coroutine
 * that sets the final state once the tween time has passed. Start must find the camera and record
 * its starting pose before any of these run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FiefCameraControl : MonoBehaviour {
    public MeshRenderer wall;
    /// <summary>
    /// Indexed from 1 by SetWallMaterial, so index 1 selects element 0.
    /// </summary>
    public List<Material> wallMaterialList;

    /// <summary>
    /// The Rect's x range limits world x and its y range limits world z; with the defaults, x stays
    /// in -100..400 and z in -450..800.
    /// </summary>
    public Rect mCameraPosArea = Rect.MinMaxRect(-100.0f, -450.0f, 400.0f, 800.0f);
    Rect mCameraRotArea = new Rect();

    /// <summary>
    /// startDragging is set on press and cleared when input stops; isDragging is reset every frame
    /// and is true only on frames where the press is held.
    /// </summary>
    bool startDragging = false;
    bool isDragging = false;

    Vector3 startDragPos;
    Vector3 currDragPos;

    /// <summary>
    /// Captured once in Start; ResetCamera restores them, and the y of initCameraPos is the fixed
    /// height of the distant view.
    /// </summary>
    Vector3 initCameraPos;
    Vector3 initCameraRot;
    float initCameraFov;

    /// <summary>
    /// startMovingPos is the position when the drag began, targetMovingPos is the goal, and
    /// currMovingPos is the eased value that Update writes to the camera.
    /// </summary>
    Vector3 startMovingPos;
    Vector3 currMovingPos;
    Vector3 targetMovingPos;
    float startMovingTime;
    Vector3 targetClosePos;
    Vector3 targetClosRot;
    int multiTouchMode = 0;
    float height;
    float distance;

    bool clickUI;

    /// <summary>
    /// cameraRotDistant is refreshed on each press and turns screen drags into world directions;
    /// the inner and outer rotations are the close-view orientations.
    /// </summary>
    Quaternion cameraRotDistant;
    Quaternion cameraRotInner;
    Quaternion cameraRotOuter;

    /// <summary>
    /// Pixels to world units: 100 / Screen.width, so a drag across the full width moves 100 *
    /// movingSpeed = 500 units.
    /// </summary>
    float movingRatioX;
    float movingRatioY;
    float movingSpeed = 5.0f;                   //  划屏比率，每次拖动乘以这个倍数

    EFiefCamMode cameraMode;

    Vignetting vignette;
    FastMobilePostProcessing.FastMobileBloomDOF fastBloom;
    ColorCorrectionCurves colorCorrection;
    QualityLevel qualityLevel = QualityLevel.Low;



    Camera mainCamera;
    /// <summary>
    /// The ratios are computed once, so a later change in screen size does not update them; on a
    /// 1000 px wide screen movingRatioX is 0.1.
    /// </summary>
    void Awake() {
        if (Game.Instance() != null) {
            Game.Instance().SetFiefCameraCtrl(this);
        }

        MessageHelper.AddListener(MessageName.MN_Click_On_UI, OnClickUI);

        movingRatioX = 100.0f / Screen.width;
        movingRatioY = 100.0f / Screen.height;

        //	Enable the gyro
        //	if we are using a mobile device, we must enable the gyro
        if (SystemInfo.supportsGyroscope) Input.gyro.enabled = true;
    }

    /// <summary>
    /// If no camera is found it returns early and leaves mainCamera null, which makes Update return
    /// at once.
    /// </summary>
    void Start() {
        mainCamera = Camera.main;

        if (mainCamera == null) {
            //  主相机被隐藏的情况，使其无法获取到，找测试主相机
            var obj = GameObject.FindWithTag("MainCamera");
            if (obj == null) {
                Debug.LogError("cannot find maincamera");
                return;
            }

            mainCamera = obj.GetComponent<Camera>();

            if (mainCamera == null) {
                Debug.LogError("cannot find fief maincamera");
                return;
            }
        }

        // Local position and Euler angles are stored, so restores and clamps work in the parent's
        // space.
        initCameraPos = mainCamera.transform.localPosition;
        initCameraRot = mainCamera.transform.localEulerAngles;
        initCameraFov = mainCamera.fieldOfView;

        startMovingPos = initCameraPos;
        currMovingPos = initCameraPos;
        targetMovingPos = initCameraPos;

        cameraRotDistant = mainCamera.transform.rotation;
        // Both close-view rotations face yaw 90; inner pitches down 30 degrees and outer 45, and
        // ActiveCloseMode and MoveCamera rebuild outer with an extra angle.
        cameraRotInner = Quaternion.Euler(new Vector3(30.0f, 90.0f, 0.0f));
        cameraRotOuter = Quaternion.Euler(new Vector3(45.0f, 90.0f, 0.0f));

        colorCorrection = mainCamera.gameObject.GetComponent<ColorCorrectionCurves>();
        vignette = mainCamera.gameObject.GetComponent<Vignetting>();
        fastBloom = mainCamera.gameObject.GetComponent<FastMobilePostProcessing.FastMobileBloomDOF>();

        qualityLevel = VALSANEX.Singleton<QualityManager>.Instance().GetQualityLevel();

        //  只在高画质下开启FastMobileBloomDOF，提升画面效果
        if (fastBloom != null) {
            // Bloom is turned on only at High quality or above.
            fastBloom.enabled = qualityLevel >= QualityLevel.High ? true : false;
        }
    }

    void Update() {
        if (!enabled)
            return;

        if (mainCamera == null) return;

        if (cameraMode == EFiefCamMode.FCM_DISTANTVIEW) {
            // Pinning y before the drag step keeps the height fixed, because the drag step eases
            // only x and z.
            currMovingPos.y = initCameraPos.y;

            UpdateCameraDrag();

            Vector3 pos = currMovingPos;
            // Clamping happens after easing, so a position eased to x = 500 is written as 400.
            pos.x = Mathf.Clamp(pos.x, mCameraPosArea.xMin, mCameraPosArea.xMax);
            pos.z = Mathf.Clamp(pos.z, mCameraPosArea.yMin, mCameraPosArea.yMax);
            currMovingPos = pos;

            mainCamera.transform.localPosition = currMovingPos;
        }
    }

    void OnDestroy() {
        if (Game.Instance() != null) {
            Game.Instance().SetFiefCameraCtrl(null);
        }

        MessageHelper.RemoveListener(MessageName.MN_Click_On_UI, OnClickUI);
    }

    void UpdateCameraDrag() {
        // A UI click skips exactly one frame of drag handling, easing included, so a tap on UI
        // does not start a drag.
        if (clickUI) {
            clickUI = false;
            return;
        }

        isDragging = false;

        if (SanguoDef.canTouch()) {
            // Only a single touch drags; any other touch count cancels the drag.
            if (Input.touchCount == 1) {
                if (Input.GetTouch(0).phase == TouchPhase.Began) {
                    startDragging = true;

                    startDragPos = Input.GetTouch(0).position;

                    targetMovingPos = currMovingPos;
                    startMovingPos = targetMovingPos;
                    cameraRotDistant = Quaternion.Euler(mainCamera.transform.rotation.eulerAngles);

                    startMovingTime = Time.time;
                } else if (Input.GetTouch(0).phase == TouchPhase.Moved && startDragging) {
                    isDragging = true;
                    currDragPos = Input.GetTouch(0).position;
                }
            } else {
                // multiTouchMode is reset here but not read anywhere in this class.
                multiTouchMode = 0;
                startDragging = false;
            }
        } else {
            if (Input.GetMouseButtonDown(0)) {
                startDragging = true;

                startDragPos = Input.mousePosition;

                targetMovingPos = currMovingPos;
                startMovingPos = targetMovingPos;
                cameraRotDistant = Quaternion.Euler(mainCamera.transform.rotation.eulerAngles);

                startMovingTime = Time.time;
            } else if (Input.GetMouseButton(0) && startDragging) {
                isDragging = true;
                currDragPos = Input.mousePosition;
            } else {
                startDragging = false;
            }
        }

        // The offset is measured from the press point rather than the previous frame, so the
        // target is the start position plus the whole drag.
        if (isDragging) {
            Vector3 dragDir = currDragPos - startDragPos;

            float dir_x = dragDir.x * movingRatioX * movingSpeed;
            float dir_y = dragDir.y * movingRatioY * movingSpeed;

            // Negated so the map follows the finger. Example: a 100 px drag right on a 1000 px
            // screen gives dir_x = 100 * 0.1 * 5 = 50, and the target moves 50 units along the
            // drag-start camera's left.
            targetMovingPos = startMovingPos + cameraRotDistant * new Vector3(-dir_x, 0, -dir_y);
        }

        Vector3 pos = currMovingPos;

        // Each axis aims 1.2 times the remaining gap past the target: from x = 0 with target 10 it
        // eases toward 22. This keeps running after release, so the camera glides on.
        Vector3 Diff = targetMovingPos - pos;
        pos.x = VALSANEX.MathUtils.ease(pos.x, targetMovingPos.x + Diff.x*1.2f, Time.deltaTime, VALSANEX.MathUtils.EaseType.easeInOutExpo);
        pos.z = VALSANEX.MathUtils.ease(pos.z, targetMovingPos.z + Diff.z*1.2f, Time.deltaTime, VALSANEX.MathUtils.EaseType.easeInOutExpo);

        currMovingPos = pos;
    }

    void OnClickUI() {
        clickUI = true;        
    }

    public EFiefCamMode GetCameraMode() {
        return cameraMode;
    }

    /// <summary>
    /// 0.4 s plus 1 s per 1000 units from the camera's local position: a 600-unit move gives 1.0 s.
    /// </summary>
    float GetTweenTime(Vector3 pos) {
        float timePara = 0.4f + Vector3.Distance(pos, mainCamera.gameObject.transform.localPosition) / 1000.0f;
    
        return timePara;
    }

    /// <summary>
    /// Returns 0 and does nothing when already distant or moving. Otherwise it tweens back to the
    /// last distant position and the initial rotation, and HideVignette switches to the distant
    /// view when the returned time has passed.
    /// </summary>
    public float ActiveDistantMode() {
        if (cameraMode == EFiefCamMode.FCM_DISTANTVIEW || cameraMode == EFiefCamMode.FCM_MOVING) {
            return 0.0f;
        }

        float timePara = GetTweenTime(currMovingPos);

        TweenPosition.BeginEaseInOut(mainCamera.gameObject, timePara, currMovingPos);
        TweenRotation.BeginEaseInOut(mainCamera.gameObject, timePara, Quaternion.Euler(initCameraRot));

        cameraMode = EFiefCamMode.FCM_MOVING;

        StartCoroutine("HideVignette", timePara);

        return timePara;
    }

    public void SetDistantMode() {
        cameraMode = EFiefCamMode.FCM_DISTANTVIEW;
    }

    /// <summary>
    /// Returns 0 when already close or moving. The outer rotation uses yaw 90 + angle and keeps the
    /// current roll, and ShowVignette sets the close view at the end.
    /// </summary>
    public float ActiveCloseMode(Vector3 pos, bool inner, float angle = 0.0f) {
        if (cameraMode == EFiefCamMode.FCM_CLOSEVIEW || cameraMode == EFiefCamMode.FCM_MOVING) {
            return 0.0f;
        }

        cameraRotOuter = Quaternion.Euler(new Vector3(45.0f, 90.0f + angle, mainCamera.transform.rotation.eulerAngles.z));

        float timePara = GetTweenTime(pos);

        TweenPosition.BeginEaseInOut(mainCamera.gameObject, timePara, pos);
        TweenRotation.BeginEaseInOut(mainCamera.gameObject, timePara, inner ? cameraRotInner : cameraRotOuter);

        cameraMode = EFiefCamMode.FCM_MOVING;

        StartCoroutine("ShowVignette", timePara);

        return timePara;
    }

    /// <summary>
    /// pos.x becomes world x and pos.y becomes world z, at the initial height. currMovingPos is set
    /// at once, so Update resumes from endPos with no jump when SwitchMovingMode returns to the
    /// distant view.
    /// </summary>
    public float ActiveMovingMode(Vector2 pos) {
        if (cameraMode == EFiefCamMode.FCM_MOVING || cameraMode == EFiefCamMode.FCM_CLOSEVIEW) {
            return 0.0f;
        }


        Vector3 endPos = new Vector3(pos.x, initCameraPos.y, pos.y);
        endPos.x = Mathf.Clamp(endPos.x, mCameraPosArea.xMin, mCameraPosArea.xMax);
        endPos.z = Mathf.Clamp(endPos.z, mCameraPosArea.yMin, mCameraPosArea.yMax);


        cameraMode = EFiefCamMode.FCM_MOVING;

        targetMovingPos = endPos;
        currMovingPos = targetMovingPos;

        float timePara = GetTweenTime(endPos);

        TweenPosition.BeginEaseInOut(mainCamera.gameObject, timePara, endPos);

        StartCoroutine("SwitchMovingMode", timePara);

        return timePara;
    }


    /// <summary>
    /// Tweens 28 units along local z over 0.3 s whatever the mode; reverse picks +z.
    /// </summary>
    public void ShakeCamera(bool reverse) {
        Vector3 offset = new Vector3(0.0f, 0.0f, reverse ? 28.0f : -28.0f);
        Vector3 endPos = mainCamera.gameObject.transform.localPosition + offset;

        TweenPosition.BeginEaseInOut(mainCamera.gameObject, 0.3f, endPos);
    }

    /// <summary>
    /// Works only in the close view and keeps that state; the outer yaw here is 70 + angle instead
    /// of 90 + angle.
    /// </summary>
    public float MoveCamera(Vector3 pos, bool inner, float angle = 0.0f) {
        if (cameraMode == EFiefCamMode.FCM_DISTANTVIEW || cameraMode == EFiefCamMode.FCM_MOVING) {
            return 0.0f;
        }

        cameraRotOuter = Quaternion.Euler(new Vector3(45.0f, 70.0f + angle, mainCamera.transform.rotation.eulerAngles.z));

        float timePara = GetTweenTime(pos);

        TweenPosition.BeginEaseInOut(mainCamera.gameObject, timePara, pos);
        TweenRotation.BeginEaseInOut(mainCamera.gameObject, timePara, inner ? cameraRotInner : cameraRotOuter);

        return timePara;
    }

    /// <summary>
    /// Restores the pose at once and resets the drag positions, but leaves cameraMode as it is.
    /// </summary>
    public void ResetCamera() {
        mainCamera.transform.localPosition = initCameraPos;
        mainCamera.transform.localEulerAngles = initCameraRot;
        mainCamera.fieldOfView = initCameraFov;

        startMovingPos = initCameraPos;
        currMovingPos = initCameraPos;
        targetMovingPos = initCameraPos;
    }

    public void SetQuality(bool highQuality) {
        // Looks these components up again instead of using the fields cached in Start, and sets
        // both to the given flag.
        ColorCorrectionCurves colorCorrection = mainCamera.gameObject.GetComponent<ColorCorrectionCurves>();
        FastBloom fastBloom = mainCamera.gameObject.GetComponent<FastBloom>();

        colorCorrection.enabled = highQuality;
        fastBloom.enabled = highQuality;
    }

    /// <summary>
    /// Intensity rises linearly from 0 to 6: with time 1.0, it is 3 at 0.5 s. The vignette is
    /// enabled only above Low quality.
    /// </summary>
    IEnumerator ShowVignette(float time) {
        if (qualityLevel > QualityLevel.Low) {
            vignette.enabled = true;
        }

        float totalTime = 0.0f;
        while (totalTime <= time) {
            if (qualityLevel > QualityLevel.Low) {
                vignette.intensity = 6.0f * (totalTime / time);
            }
            totalTime += Time.deltaTime;
            yield return null;
        }
        vignette.intensity = 6.0f;

        cameraMode = EFiefCamMode.FCM_CLOSEVIEW;
    }

    /// <summary>
    /// The mirror of ShowVignette: intensity falls from 6 to 0, and the vignette ends disabled.
    /// </summary>
    IEnumerator HideVignette(float time) {
        float totalTime = 0.0f;
        while (totalTime <= time) {
            if (qualityLevel > QualityLevel.Low) {
                vignette.intensity = 6.0f * (1.0f - totalTime / time);
            }
            totalTime += Time.deltaTime;
            yield return null;
        }
        vignette.intensity = 0.0f;
        vignette.enabled = false;

        cameraMode = EFiefCamMode.FCM_DISTANTVIEW;
    }

    /// <summary>
    /// Only waits out the tween time, then returns to the distant view so Update resumes dragging.
    /// </summary>
    IEnumerator SwitchMovingMode(float time) {
        float totalTime = 0.0f;
        while (totalTime <= time) {
            totalTime += Time.deltaTime;
            yield return null;
        }

        cameraMode = EFiefCamMode.FCM_DISTANTVIEW;
    }

    /// <summary>
    ///  对地标建筑设置高亮(加亮）
    /// </summary>
    /// <param name="go"></param>
    /// <param name="show"> true显示高亮（加亮），false取消高亮</param>
    public void SetBuildingHighlight(GameObject go, bool show) {
        if (go == null) {
            return;
        }

        // Falls back to the first MeshRenderer found among the children.
        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        if(mr == null)
        {
            mr = go.GetComponentInChildren<MeshRenderer>();
        }

        if (mr == null) {
            return;
        }

        for (int i = 0; i < mr.materials.Length; i++) {
            float v = mr.materials[i].GetFloat("_LightMapMultiplier");
            // Multiplying or dividing by 1.25 makes show then hide return to the old value, while
            // repeated shows compound: 1 becomes 1.25, then 1.5625.
            mr.materials[i].SetFloat("_LightMapMultiplier",show ? v * 1.25f : v / 1.25f);
        }
    }

    public void SetWallMaterial(int index)
    {
        // Indexes 0 and above the list count are ignored.
        if(index < 1 || index > wallMaterialList.Count)
        {
            return;
        }

        wall.material = wallMaterialList[index-1];
    }
}
