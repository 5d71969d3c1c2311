/*
 * Unless built in old mode, replaces the base controller's camera animation and look-at logic; in
 * old mode all three overrides hand straight back to the base class. Animations play by finding
 * the scene object "Camera_Rotation" and swapping a loaded clip into its Animator through an
 * override controller. Stopping disables that Animator and, at end of frame, resets and disables a
 * ScreenOverlay on the camera. The look-at point comes from projecting focus-target commanders
 * into viewport space from a temporarily shifted camera, casting the centre of their viewport box
 * onto the ground plane, and easing a height ratio toward the box's spread.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class BfCameraControllerNew : BfCameraController
{
    /// <summary>
    /// Set once in the constructor and never changed, so an instance stays in one mode for its
    /// whole life.
    /// </summary>
    private bool mOldMode;
    /// <summary>
    /// Static, so it is shared by every instance. getLookAtPos treats 0 as "raise the camera to y =
    /// 50" and any other value as a distance to pull the camera back along its forward axis; for
    /// example, 1 moves it one unit backward.
    /// </summary>
    public static int UseNewPos = 1;

    public BfCameraControllerNew(bool isMultiPlayer, int nAreaIndex, int nCamId, ESIDE side, bool oldMode) : base (isMultiPlayer, nAreaIndex, nCamId, side)
    {
        mOldMode = oldMode;
    }

    public override void StopCameraAnimation()
    {
        if (mOldMode)
        {
            base.StopCameraAnimation();
            return;
        }
        // If the object or its Animator is missing, nothing happens, and the overlay restore is
        // not scheduled either.
        GameObject cameraRotObject = GameObject.Find("Camera_Rotation");
        if (cameraRotObject != null)
        {
            Animator animator = cameraRotObject.GetComponent<Animator>();
            if (animator != null)
            {
                animator.enabled = false;
                // The overlay reset is deferred to a coroutine hosted by Game.Instance(), so it
                // runs after the current frame renders rather than right away.
                Game.Instance().StartCoroutine(NextFrameCameraRestore());
            }
        }
    }

    IEnumerator NextFrameCameraRestore()
    {
        yield return new WaitForEndOfFrame();
        if (m_camera != null)
        {
            ScreenOverlay effect = m_camera.GetComponent<ScreenOverlay>();
            if (effect != null)
            {
                effect.intensity = 2.0f;
                effect.enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns the clip length in seconds, or 0 when the object, the Animator or the clip cannot be
    /// found.
    /// </summary>
    public override float PlayCameraAnimation(string name)
    {
        if (mOldMode)
        {
            return base.PlayCameraAnimation(name);
        }
        Animator animator = null;
        GameObject cameraRotObject = GameObject.Find("Camera_Rotation");
        if (cameraRotObject != null)
        {
            animator = cameraRotObject.GetComponent<Animator>();
            if (animator == null)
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


        //enable this for uniform camera start position.
        m_camera.transform.localPosition = Vector3.zero;
        // The camera's local pose is cleared before loading, so it happens even when loading the
        // clip then fails.
        m_camera.transform.localRotation = Quaternion.identity;

        AnimationClip clip = VALSANEX.ResourceMgr.SyncLoadAnimationClip(name, false);
        if (clip == null)
        {
            Debug.LogError(string.Format("PlayCameraAnimation Failed while Loading AnimationClip {0}", name));
            return 0.0f;
        }

        if (_prevAnimController != null)
        {
            StopCameraAnimation();
            animator.runtimeAnimatorController = _prevAnimController;
        }
        _prevAnimController = animator.runtimeAnimatorController;


        // The override is built on the original controller and swaps the clip named
        // "cam_anim_placeholder" for the loaded one. It only takes effect if a state in that
        // controller uses a clip of that name.
        AnimatorOverrideController overrideController = new AnimatorOverrideController();
        overrideController.runtimeAnimatorController = animator.runtimeAnimatorController;
        overrideController["cam_anim_placeholder"] = clip;
        animator.runtimeAnimatorController = overrideController;

        // Enabling the Animator starts playback; StopCameraAnimation turns it off again.
        animator.enabled = true;

        return clip.length;
    }

    /// <summary>
    /// Returns false when no warrior is a focus target, leaving min and max untouched. Only x and y
    /// are widened after the first point, so z in both stays the first commander's depth. Example:
    /// commanders at viewport (0.3,0.4) and (0.7,0.6) give min (0.3,0.4) and max (0.7,0.6).
    /// </summary>
    private bool _GetWarriorMinMax(Camera cam, ref Vector3 min, ref Vector3 max)
    {
        bool bFirstPoint = true;
        var warriorTargets = Game.Instance().GetBattlefield().GetWarriors().GetWarriors();
        int warriorNum = 0;
        foreach (Warrior w in warriorTargets)
        {
            if (!w.IsFocusTarget())
            {
                continue;
            }

            var commander = w.GetCommander();
            ++warriorNum;
            Vector3 viewport = cam.WorldToViewportPoint(commander.GetPos());

            if (bFirstPoint)
            {
                min = max = viewport;
                bFirstPoint = false;
            }
            else
            {
                if (viewport.x < min.x)
                {
                    min.x = viewport.x;
                }
                else if (viewport.x > max.x)
                {
                    max.x = viewport.x;
                }

                if (viewport.y < min.y)
                {
                    min.y = viewport.y;
                }
                else if (viewport.y > max.y)
                {
                    max.y = viewport.y;
                }
            }
        }

        return warriorNum > 0;
    }

    /// <summary>
    /// Returns false only when there are no focus targets. A ray that misses the ground still
    /// returns true, with outPos set to zero.
    /// </summary>
    private bool getLookAtPos(ref Vector3 outPos, ref Vector3 minPoint, ref Vector3 maxPoint)
    {
        Transform trans = m_camera.transform;
        Vector3 camPos = trans.position;

        // The bounds and the centre ray are both measured from this shifted pose. The real
        // position is put back on both return paths.
        if (BfCameraControllerNew.UseNewPos == 0)
            trans.position   = new Vector3(trans.position.x, 50, trans.position.z);
        else
            trans.position   = trans.position - trans.forward * BfCameraControllerNew.UseNewPos;
        
        Vector3 lookAtMinPoint = Vector3.zero;
        Vector3 lookAtMaxPoint = Vector3.zero;
        
        // On this early return, outPos, minPoint and maxPoint keep the caller's values.
        if (!_GetWarriorMinMax(m_camera, ref lookAtMinPoint, ref lookAtMaxPoint))
        {
            trans.position = camPos;
            return false;
        }
        minPoint = lookAtMinPoint;
        maxPoint = lookAtMaxPoint;

        Plane xzPlane = new Plane(Vector3.up, Vector3.zero);
        
        // Only x and y of this point matter for ViewportPointToRay; z is ignored.
        Vector3 viewportCenter = (lookAtMinPoint + lookAtMaxPoint) * 0.5f;

        // The camera is still in its shifted pose here, so the ray matches the pose the bounds
        // were measured from.
        Ray camCenterRay = m_camera.ViewportPointToRay(viewportCenter);
        float intersectDist;
        // Raycast fails when the ray is parallel to or points away from the y = 0 plane.
        if (xzPlane.Raycast(camCenterRay, out intersectDist))
        {
            outPos = camCenterRay.GetPoint(intersectDist) + lookAtOffset;
        }
        else
        {
            Debug.LogWarning("The camera's direction and XZ plane are NOT intersecting!");
            outPos = Vector3.zero;
        }
        trans.position = camPos;
        return true;
    }
    
    protected override bool UpdateCameraLookAtTarget()
    {
        if(mOldMode)
            return base.UpdateCameraLookAtTarget();
        
        Vector3 lookAtMinPoint = Vector3.zero;
        Vector3 lookAtMaxPoint = Vector3.zero;

        Vector3 centerPoint = Vector3.zero;
        // With no focus targets, targetLookAtPos and the height state stay as they were.
        if (!getLookAtPos(ref centerPoint, ref lookAtMinPoint, ref lookAtMaxPoint))
        {
            return false;
        }
        if (!_heightFixedCamera)
        {
            float xRatio = lookAtMaxPoint.x - lookAtMinPoint.x;
            float yRatio = lookAtMaxPoint.y - lookAtMinPoint.y;
            float ratio = Mathf.Max(xRatio, yRatio);
            if (_isMultiPlayer)
            {
                ratio += 0.05f;
            }
            else
            {//add special offset for single play mode.
                ratio -= 0.1f;
            }
          
            float similarTargetHeightRatio = Mathf.Min(1.0f, Mathf.Max(0.5f, ratio));

            float heightDiff = _heightRatio - similarTargetHeightRatio;
            // Limits the change to 0.002 per call, so the ratio creeps toward its target. Example:
            // from 0.8 toward 0.5, it goes to 0.798 on the next call.
            heightDiff = Mathf.Clamp(heightDiff, -0.002f, 0.002f);
            _heightRatio -= heightDiff;
            // _heightStable is only ever set to true here. In single play it waits until the ratio
            // drops below 0.7.
            if (_isMultiPlayer == true)
            {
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

        // Updated even when _heightFixedCamera skips the height step.
        targetLookAtPos = centerPoint;
        return true;
    }
}
