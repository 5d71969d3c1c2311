/*
 * Moves one projectile effect from a start point toward a fixed point or a moving Transform,
 * taking its position each frame from a separately animated curve-control object. A Set… method or
 * CloneBullet fills the path state and sets m_bInited. After that the owner must call Update every
 * frame, which maps the curve control's animated position into world space along the aim
 * direction. When the curve animation reports its end, Update shows the hit effect, dispatches a
 * nonzero buff id to Lua, destroys or hides the bullet, clears m_bInited and only then invokes
 * ArrivedCallback. SetNewTarget re-arms a finished bullet for another flight.
 */
using UnityEngine;

[System.Serializable]
class BulletBase
{
    /// <summary>
    /// Invoked by Update once per flight, after the bullet has been released or hidden and
    /// m_bInited cleared.
    /// </summary>
    public delegate void OnArrived();
    #region public attributes
    public Transform m_srcTransform;
    public Transform m_targetTransform;
    /// <summary>
    /// Added to the target's position when aiming in Update, SetNewTarget and the parameterless
    /// SetTrackingBullet; the GameObject overload of SetTrackingBullet leaves it out of its first
    /// aim, and Update adds it from the first tracked frame on.
    /// </summary>
    public Vector3 m_kOffset;
    public GameObject m_kEffect;        //子弹   
    public GameObject m_kCurveControl;  //子弹飞行过程曲线中间  
    /// <summary>
    /// Kept inactive during flight and shown at the effect's position on arrival.
    /// </summary>
    public GameObject m_kHitEffect;
    public float m_duration;
    /// <summary>
    /// Roll in degrees around the aim direction, applied to the curve offset, so identical curves
    /// with different angles fan out around the straight line.
    /// </summary>
    public float m_rotAngle = 0f;
    #endregion

    #region private attributes
    /// <summary>
    /// Owner-supplied root object destroyed by Fini; may be null.
    /// </summary>
    private GameObject m_kBulletGo;
    /// <summary>
    /// Snapshot of the start position; the flight does not follow the source once this is set.
    /// </summary>
    private Vector3 m_src;  
    private Vector3 m_target;
    /// <summary>
    /// m_dirQuat aims from m_src at the target, and m_dist is that straight-line length, which
    /// Update uses to scale the curve's z.
    /// </summary>
    private Quaternion m_dirQuat;
    private float m_dist;
    /// <summary>
    /// When set, Update re-aims at m_targetTransform every frame so a moving target is followed.
    /// </summary>
    private bool m_bTrackTarget;    
    private bool m_bAlignWithMovingDir = true;

    #endregion

    /// <summary>
    /// Arrival is decided by this animation ending; Pause and Resume act only on it.
    /// </summary>
    private FxCurveAnimation m_kCurveAnimation;
    /// <summary>
    /// Curve-control transform, reset to the origin at setup so that its animated position reads as
    /// an offset from m_src.
    /// </summary>
    private Transform m_kCachedTransform;             
    private Transform m_kCachedEffectTransform;
    /// <summary>
    /// Gates Update and Fini; cleared on arrival so a finished bullet does nothing until it is
    /// re-armed.
    /// </summary>
    private bool m_bInited = false;
    /// <summary>
    /// On arrival, true releases effect, curve control and root through Fini; false only hides the
    /// effect so the objects can be reused.
    /// </summary>
    private bool m_bAutoDestroy;
    /// <summary>
    /// Nonzero ids are sent to Lua through "event_dispatch" on arrival.
    /// </summary>
    private int m_buff_id = 0;

    public OnArrived ArrivedCallback = null;    

    /// <summary>
    /// Makes an independent copy. It instantiates the effect and curve control under root, plus a
    /// hidden copy of the hit effect that is not parented, copies the path state and resets the
    /// curve animation. The clone is marked ready and auto-destroying; it receives no bullet root,
    /// buff id or ArrivedCallback from the source.
    /// </summary>
    public BulletBase CloneBullet(Transform root)
    {        
        BulletBase _kBullet = new BulletBase();
        _kBullet.m_srcTransform = m_srcTransform;
        _kBullet.m_targetTransform = m_targetTransform;
        _kBullet.m_kOffset = m_kOffset;
        _kBullet.m_kEffect = GameObject.Instantiate(m_kEffect) as GameObject;
        _kBullet.m_kEffect.transform.parent = root;
        _kBullet.m_kCurveControl = GameObject.Instantiate(m_kCurveControl) as GameObject;
        if (m_kHitEffect != null)
        {            
            _kBullet.m_kHitEffect = GameObject.Instantiate(m_kHitEffect) as GameObject;
            _kBullet.m_kHitEffect.SetActive(false);
        }
        _kBullet.m_kCurveControl.transform.parent = root;

        _kBullet.m_duration = m_duration;        
        _kBullet.m_src = m_src;
        _kBullet.m_target = m_target;
        _kBullet.m_dirQuat = m_dirQuat;
        _kBullet.m_dist = m_dist;
        _kBullet.m_bTrackTarget = m_bTrackTarget;
        _kBullet.m_rotAngle = m_rotAngle;

        _kBullet.m_kCurveAnimation = _kBullet.m_kCurveControl.GetComponent<FxCurveAnimation>();
        _kBullet.m_kCachedTransform = _kBullet.m_kCurveControl.transform;
        // Zeroing the curve control makes its animated offset from m_src start at nothing.
        _kBullet.m_kCachedTransform.position = Vector3.zero;
        _kBullet.m_kCachedTransform.rotation = Quaternion.identity;

        _kBullet.m_kCachedEffectTransform = _kBullet.m_kEffect.transform;

        _kBullet.m_kCurveAnimation.ResetAnimation();
        _kBullet.m_bInited = true;
        _kBullet.m_bAutoDestroy = true;
        _kBullet.m_bAlignWithMovingDir = m_bAlignWithMovingDir;

        return _kBullet;
    }    

    public void Update()
    {
        if (!m_bInited)
        {
            return;
        }
        // Re-aim from the fixed start point to the target's current position plus offset; the
        // 0.001 guard keeps LookRotation from receiving a zero vector when the target sits on the
        // start.
        if (m_bTrackTarget && m_targetTransform != null)
        {
            Vector3 dir = (m_targetTransform.position + m_kOffset) - m_src;
            m_dist = dir.magnitude;
            if (m_dist > 0.001f)
            {
                m_dirQuat = Quaternion.LookRotation(dir.normalized);
            }
            else
            {
                m_dirQuat = Quaternion.identity;
            }
        }
        // The curve position is an offset in aim space where only z is scaled by the path length,
        // so x and y stay in world units. Example: with m_dist 10 and curve position (0, 2, 0.5),
        // the offset becomes (0, 2, 5), which is then rotated by the curve's own rotation, the
        // m_rotAngle roll about forward and finally the aim rotation.
        Vector3 currentPos = m_kCachedTransform.position;
        currentPos.z *= m_dist;
        Vector3 move = m_dirQuat * Quaternion.AngleAxis(m_rotAngle, Vector3.forward) * m_kCachedTransform.rotation * currentPos;

        if (m_bAlignWithMovingDir)
        {
            // Face the effect along this frame's step, from its current position to its new one; a
            // zero step keeps the last rotation.
            Vector3 effectDir = (m_src + move - m_kCachedEffectTransform.position);
            if (effectDir != Vector3.zero)
            {
                m_kCachedEffectTransform.rotation = Quaternion.LookRotation(effectDir);
            }
        }
        m_kCachedEffectTransform.position = m_src + move;
        
        // Arrival comes from the curve animation finishing, not from distance to the target.
        if (m_kCurveAnimation.IsEndAnimation())
        {          
            if (m_kHitEffect != null)
            {
                m_kHitEffect.transform.position = m_kEffect.transform.position;
                m_kHitEffect.SetActive(true);
                // Lifetime comes from HideSelfAfterTime, or 3 seconds when absent. That component
                // is removed so the object is not merely hidden; instead a destroy is scheduled
                // through ParticleControl, or through an added DestroySelfAfterTime when
                // ParticleControl declines. An existing DestroySelfAfterTime is left to do the
                // job.
                HideSelfAfterTime _hideSelf = m_kHitEffect.GetComponent<HideSelfAfterTime>();
                float _delay = 3f;
                if (_hideSelf != null)
                {
                    _delay = _hideSelf.timeToHide;
                    GameObject.Destroy(_hideSelf);
                }
                DestroySelfAfterTime _distroySelf = m_kHitEffect.GetComponent<DestroySelfAfterTime>();
                if (_distroySelf == null)
                {
                    if (!ParticleControl.Destroy(m_kHitEffect, _delay))
                    {
                        _distroySelf = m_kHitEffect.AddComponent<DestroySelfAfterTime>();
                        _distroySelf._timeToHide = _delay;
                    }
                }
            }
            if (m_buff_id != 0)
            {
                VALSANEX.Singleton<ScriptMgr>.Instance().CallLua("event_dispatch", 1, m_buff_id);
            }

            // Fini does nothing unless m_bInited is true, so the flag is cleared only after this
            // branch.
            if (m_bAutoDestroy)
            {
                Fini();
            }
            else
            {
                // A reusable bullet only hides its effect, through ParticleControl when it handles
                // the object, otherwise by deactivating it.
                if (!ParticleControl.Hide(m_kEffect, 0f))
                {
                    m_kEffect.SetActive(false);
                }
            }
            m_bInited = false;

            // Fired last, after m_bInited is false, so a handler can re-arm the bullet with
            // SetNewTarget without this Update undoing it.
            if (ArrivedCallback != null) 
            { 
                ArrivedCallback(); 
            }
        }
    }

    /// <summary>
    /// Releases the bullet's objects, only while m_bInited is set. The effect is offered to
    /// ParticleControl first, the curve control is kept when its animation destructs itself, and
    /// the owner root is destroyed.
    /// </summary>
    public void Fini()
    {
        if (m_bInited)
        {
            if (m_kEffect != null && !ParticleControl.Destroy(m_kEffect, 0f))
            {
                GameObject.Destroy(m_kEffect);
                m_kEffect = null;
            }
            if (m_kCurveControl != null && m_kCurveAnimation != null && !m_kCurveAnimation.m_bAutoDestruct)
            {
                GameObject.Destroy(m_kCurveControl);
            }
            if (m_kBulletGo != null)
            {
                GameObject.Destroy(m_kBulletGo);
                m_kBulletGo = null;
            }
        }
    }

    /// <summary>
    /// Arms a tracking flight from the preset m_srcTransform and m_targetTransform with the stored
    /// m_duration; both transforms, m_kEffect and m_kCurveControl must already be set. Unlike
    /// SetNewTarget, it does not reset the curve animation.
    /// </summary>
    public void SetTrackingBullet()
    {
        Vector3 dir = (m_targetTransform.position + m_kOffset) - m_src;
        m_dist = dir.magnitude;
        if (m_dist > 0.001f)
        {
            m_dirQuat = Quaternion.LookRotation(dir.normalized);
        }
        else
        {
            m_dirQuat = Quaternion.identity;
        }        

        m_bTrackTarget = true;

        m_kEffect.transform.position = m_srcTransform.position;
        m_kEffect.transform.rotation = m_dirQuat;
        m_kCachedEffectTransform = m_kEffect.transform;
        m_src = m_srcTransform.position;
        m_kCachedTransform = m_kCurveControl.transform;
        m_kCachedTransform.position = Vector3.zero;
        m_kCachedTransform.rotation = Quaternion.identity;

        m_kCurveAnimation = m_kCurveControl.GetComponent<FxCurveAnimation>();
        m_bInited = true;
        m_bTrackTarget = true;

        m_kCurveAnimation.m_fDurationTime = m_duration;        
    }

    /// <summary>
    /// Loads the effect, curve and optional hit resources by path, then arms a tracking flight with
    /// zero offset. A failed effect or curve load logs an error and leaves the bullet unarmed,
    /// destroying the already loaded effect when the curve fails. A failed hit load is only logged,
    /// and the bullet flies without a hit effect.
    /// </summary>
    public void SetTrackingBullet(Vector3 src, Transform target, float duration, float height, string effectResource, string curveResource,
                                string hitResource, GameObject bulletGo, bool autoDestroy, int buff_id, bool alignWithMovingDir)
    {
        GameObject _resEffect = VALSANEX.ResourceMgr.SyncLoadResource(effectResource, true, true);
        if (_resEffect == null)
        {
            Debug.LogError("Failed to Load Bullet Effect " + effectResource);
            return;
        }

        GameObject _resCurve = VALSANEX.ResourceMgr.SyncLoadResource(curveResource, true, true);
        if (_resCurve == null)
        {
            Debug.LogError("Failed to Load Bullet Curve Control " + curveResource);
            GameObject.Destroy(_resEffect);
            return;
        }

        GameObject _resHit = null;
        if (hitResource != string.Empty && hitResource != null)
        {
            _resHit = VALSANEX.ResourceMgr.SyncLoadResource(hitResource, true, true);
            if (_resHit == null)
            {
                Debug.LogError("Failed to Load Hit Effect " + hitResource);

            }
        }
            
        SetTrackingBullet(src, target, duration, height,
                                _resEffect, _resCurve, _resHit, bulletGo, autoDestroy, buff_id, alignWithMovingDir, Vector3.zero);
    }

    /// <summary>
    /// Same loading rules as the path-based SetTrackingBullet, for a flight to a fixed point.
    /// </summary>
    public void SetBullet(Vector3 src, Vector3 target, float duration, float height, string effectResource, string curveResource,
                                    string hitResource, GameObject bulletGo, bool autoDestroy, int buff_id, bool alignWithMovingDir)
    {
        GameObject _resEffect = VALSANEX.ResourceMgr.SyncLoadResource(effectResource, true, true);
        if (_resEffect == null)
        {
            Debug.LogError("Failed to Load Bullet Effect " + effectResource);
            return;
        }

        GameObject _resCurve = VALSANEX.ResourceMgr.SyncLoadResource(curveResource, true, true);
        if (_resCurve == null)
        {
            Debug.LogError("Failed to Load Bullet Curve Control " + curveResource);
            GameObject.Destroy(_resEffect);
            return;
        }

        GameObject _resHit = null;
        if (hitResource != string.Empty && hitResource != null)
        {
            _resHit = VALSANEX.ResourceMgr.SyncLoadResource(hitResource, true, true);
            if (_resHit == null)
            {
                Debug.LogError("Failed to Load Hit Effect " + hitResource);

            }
        }

        SetBullet(src, target, duration, height,
                                _resEffect, _resCurve, _resHit, bulletGo, autoDestroy, buff_id, alignWithMovingDir);
    }

    /// <summary>
    /// Arms a flight that follows target. A null effect or curveControl logs an error and returns
    /// with m_bInited unchanged. A curveControl without FxCurveAnimation leaves m_bInited false.
    /// Otherwise the "height" curve is scaled and the animation duration set.
    /// </summary>
    public void SetTrackingBullet(Vector3 src, Transform target, float duration, float height,
                        GameObject effect, GameObject curveControl,
                        GameObject hit, GameObject bulletGo, bool autoDestroy, int buff_id, bool alignWithMovingDir,
                        Vector3 offset)
    {
        m_src = src;
        m_targetTransform = target;
        m_kOffset = offset;

        m_dirQuat = Quaternion.LookRotation((m_targetTransform.position - src).normalized);
        m_dist = (m_targetTransform.position - src).magnitude;
        m_bTrackTarget = true;

        m_duration = duration;

        m_kEffect = effect;
        m_bAutoDestroy = autoDestroy;
        m_kBulletGo = bulletGo;
        m_buff_id = buff_id;
        m_bAlignWithMovingDir = alignWithMovingDir;        

        if (m_kEffect == null)
        {
            Debug.LogError("Bullet is Null");
            return;
        }
        else
        {
            m_kCachedEffectTransform = m_kEffect.transform;
            m_kEffect.transform.position = src;
            m_kEffect.transform.rotation = m_dirQuat;
            // The effect is shown at the start, already facing the target.
            m_kEffect.SetActive(true);
        }

        m_kHitEffect = hit;
        if (m_kHitEffect != null)
        {
            m_kHitEffect.SetActive(false);
        }

        m_kCurveControl = curveControl;
        if (m_kCurveControl == null)
        {
            Debug.LogError("BulletControl is Null");
            return;
        }
        else
        {
            m_kCachedTransform = m_kCurveControl.transform;
            m_kCachedTransform.position = Vector3.zero;
            m_kCachedTransform.rotation = Quaternion.identity;

            m_kCurveAnimation = m_kCurveControl.GetComponent<FxCurveAnimation>();
            if (m_kCurveAnimation == null)
            {
                m_bInited = false;
            }
            else
            {
                // height multiplies the curve named "height", so one curve asset serves arcs of
                // any height; a curve asset without that channel ignores the argument.
                FxCurveAnimation.NcInfoCurve _curveInfo = m_kCurveAnimation.GetCurveInfo("height");
                if (_curveInfo != null)
                {
                    _curveInfo.m_fValueScale = height;
                }
                m_kCurveAnimation.m_fDurationTime = duration;
                m_bInited = true;
            }
        }
    }

    /// <summary>
    /// Arms a non-tracking flight to a fixed point. Setup follows the GameObject SetTrackingBullet,
    /// except that the effect's active state is left as given.
    /// </summary>
    public void SetBullet(Vector3 src, Vector3 target, float duration, float height,
                        GameObject effect, GameObject curveControl,
                        GameObject hit, GameObject bulletGo,  bool autoDestroy, int buff_id, bool alignWithMovingDir)
    {
        m_src = src;
        m_target = target;

        m_dirQuat = Quaternion.LookRotation((target - src).normalized);
        m_dist = (target - src).magnitude;
        m_bTrackTarget = false;

        m_duration = duration;

        m_kEffect = effect;
        m_kBulletGo = bulletGo;
        m_bAutoDestroy = autoDestroy;
        m_buff_id = buff_id;
        m_bAlignWithMovingDir = alignWithMovingDir;
        if (m_kEffect == null)
        {
            Debug.LogError("Bullet is Null");
            return;
        }
        else
        {
            m_kCachedEffectTransform = m_kEffect.transform;
            m_kEffect.transform.position = src;
            m_kEffect.transform.rotation = m_dirQuat;
        }

        m_kHitEffect = hit;
        if (m_kHitEffect != null)
        {
            m_kHitEffect.SetActive(false);
        }

        m_kCurveControl = curveControl;
        if (m_kCurveControl == null)
        {
            Debug.LogError("BulletControl is Null");
            return;
        }
        else
        {
            m_kCachedTransform = m_kCurveControl.transform;
            m_kCachedTransform.position = Vector3.zero;
            m_kCachedTransform.rotation = Quaternion.identity;

            m_kCurveAnimation = m_kCurveControl.GetComponent<FxCurveAnimation>();
            if (m_kCurveAnimation == null)
            {
                m_bInited = false;
            }
            else
            {
                FxCurveAnimation.NcInfoCurve _curveInfo = m_kCurveAnimation.GetCurveInfo("height");
                if (_curveInfo != null)
                {
                    _curveInfo.m_fValueScale = height;
                }
                m_kCurveAnimation.m_fDurationTime = duration;
                m_bInited = true;
            }
        }
    }

    /// <summary>
    /// Update keeps reading the curve transform, so only the animation's own state changes here.
    /// </summary>
    public void Pause()
    {
        if (m_kCurveAnimation != null)
        {
            m_kCurveAnimation.PauseAnimation();
        }
    }

    public void Resume()
    {
        if (m_kCurveAnimation != null)
        {
            m_kCurveAnimation.ResumeAnimation();
        }
    }

    /// <summary>
    /// Re-arms the bullet, including after arrival, for a tracking flight from src's current
    /// position. The curve animation is reset and the hit effect hidden.
    /// </summary>
    public void SetNewTarget(Transform src, Transform target)
    {
        m_targetTransform = target;
        m_srcTransform = src;
        m_dirQuat = Quaternion.LookRotation((target.position + m_kOffset - src.position).normalized);
        m_dist = (target.position + m_kOffset - src.position).magnitude;
        m_bTrackTarget = true;

        m_kEffect.transform.position = src.position;
        m_kEffect.transform.rotation = m_dirQuat;
        m_kCachedEffectTransform = m_kEffect.transform;
        m_src = src.position;
        m_kCachedTransform = m_kCurveControl.transform;
        m_kCachedTransform.position = Vector3.zero;
        m_kCachedTransform.rotation = Quaternion.identity;

        m_kCurveAnimation = m_kCurveControl.GetComponent<FxCurveAnimation>();
        m_kCurveAnimation.ResetAnimation();
        m_bInited = true;

        m_kCurveAnimation.m_fDurationTime = m_duration;

        if (m_kHitEffect != null)
        {
            m_kHitEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Like the Transform overload, but aims at a fixed point with tracking off, still adding
    /// m_kOffset. m_targetTransform keeps its old value and goes unused while m_bTrackTarget is
    /// false.
    /// </summary>
    public void SetNewTarget(Transform src, Vector3 target)
    {
        m_srcTransform = src;
        m_dirQuat = Quaternion.LookRotation((target + m_kOffset - src.position).normalized);
        m_dist = (target + m_kOffset - src.position).magnitude;
        m_bTrackTarget = false;

        m_kEffect.transform.position = src.position;
        m_kEffect.transform.rotation = m_dirQuat;
        m_kCachedEffectTransform = m_kEffect.transform;
        m_src = src.position;
        m_kCachedTransform = m_kCurveControl.transform;
        m_kCachedTransform.position = Vector3.zero;
        m_kCachedTransform.rotation = Quaternion.identity;

        m_kCurveAnimation = m_kCurveControl.GetComponent<FxCurveAnimation>();
        m_kCurveAnimation.ResetAnimation();
        m_bInited = true;

        m_kCurveAnimation.m_fDurationTime = m_duration;

        if (m_kHitEffect != null)
        {
            m_kHitEffect.SetActive(false);
        }
    }
}
