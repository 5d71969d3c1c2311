/*
 * Fires a burst of BulletBase projectiles from one source with a random count, spacing, roll and
 * duration. SetBullet or SetTrackingBullet must be called first. It stores the parameters, draws
 * the count and a cumulative delay schedule, and creates a "MultiBullet" root. Each Update
 * advances elapsed time, creates a bullet for every delay just passed under its own child of the
 * root, then updates all bullets created so far.
 */
using UnityEngine;
using System.Collections.Generic;

class MultiBullet : MonoBehaviour
{
    // delay
    public float m_randomDelayMin;
    public float m_randomDelayMax;
    // rot
    public float m_randomRotMin;
    public float m_randomRotMax;
    // dur
    public float m_randomDurationRatioMin = 1f;
    public float m_randomDurationRatioMax = 1f;
    // count
    public int m_randomCountMin = 1;
    public int m_randomCountMax = 1;

    #region private attributes
    private Transform m_srcTransform;
    private Transform m_targetTransform;

    private string m_strEffect;
    private string m_strCurveControl;
    private string m_strHitEffect;
    private float m_duration;
    private float m_rotAngle = 0f;
    private float m_height;
    private Vector3 m_src;
    private Vector3 m_target;
    private bool m_bTrackTarget;
    private bool m_bAutoDestroy;
    private bool m_bAlignWithMovingDir = true;
    
    private List<BulletBase> m_bulletInstances = new List<BulletBase>();
    private List<float> m_delays = new List<float>();
    
    /// <summary>
    /// Index of the first delay not yet fired; every delay before it has spawned its bullet.
    /// </summary>
    private int m_delayStartIndex;
    private int m_totalCount;
    private int m_currentCount;
    private float m_elapseTime;

    private GameObject m_kRoot;
    #endregion

    /// <summary>
    /// Creates count bullets, each with a fresh duration ratio and roll angle and its effects
    /// loaded by path. The per-bullet root is passed as bulletGo, so an auto-destroying bullet
    /// removes it on arrival.
    /// </summary>
    private void _GenerateBullet(int count)
    {
        for (int ix = 0; ix < count; ++ix)
        {
            GameObject _bulletRoot = new GameObject("bullet");
            _bulletRoot.transform.parent = m_kRoot.transform;
            BulletBase _kBullet = new BulletBase();
            if (m_bTrackTarget)
            {
                _kBullet.SetTrackingBullet(m_src, m_targetTransform, Random.Range(m_randomDurationRatioMin, m_randomDurationRatioMax) * m_duration, m_height,
                                                m_strEffect, m_strCurveControl, m_strHitEffect, _bulletRoot, m_bAutoDestroy, 0, m_bAlignWithMovingDir);
            }
            else
            {
                _kBullet.SetBullet(m_src, m_target, Random.Range(m_randomDurationRatioMin, m_randomDurationRatioMax) * m_duration, m_height,
                                            m_strEffect, m_strCurveControl, m_strHitEffect, _bulletRoot, m_bAutoDestroy, 0, m_bAlignWithMovingDir);
            }
            // Assigned after setup, which does not touch the roll; Update reads it every frame.
            _kBullet.m_rotAngle = Random.Range(m_randomRotMin, m_randomRotMax);
            m_bulletInstances.Add(_kBullet);
        }
        m_currentCount += count;
    }

    public void SetTrackingBullet(Vector3 src, Transform target, float duration, float height,
                                string effect, string curveResource,
                                string hitResource, 
                                float delayMin, float delayMax,
                                float rotMin, float rotMax,
                                float durRatioMin, float durRatioMax,
                                int countMin, int countMax,
                                bool autoDestroy,
                                bool alignWithMovingDir)
    {        
        // SetBullet clears m_bTrackTarget, so the tracking flag and target must be assigned after
        // it returns.
        SetBullet(src, target.position, duration, height, effect, curveResource, hitResource,
                delayMin, delayMax, rotMin, rotMax, durRatioMin, durRatioMax, countMin, countMax, autoDestroy, alignWithMovingDir);

        m_bTrackTarget = true;
        m_targetTransform = target;        
    }

    public void SetBullet(Vector3 src, Vector3 target, float duration, float height,
                                string effect, string curveResource,
                                string hitResource, 
                                float delayMin, float delayMax,
                                float rotMin, float rotMax,
                                float durRatioMin, float durRatioMax,
                                int countMin, int countMax,
                                bool autoDestroy,
                                bool alignWithMovingDir)
    {        
        m_src = src;
        m_target = target;
        m_duration = duration;
        m_height = height;

        m_strEffect = effect;
        m_strCurveControl = curveResource;
        m_strHitEffect = hitResource;
        m_bAutoDestroy = autoDestroy;
        m_bAlignWithMovingDir = alignWithMovingDir;
        

        m_randomDelayMin = delayMin;
        m_randomDelayMax = delayMax;
        m_randomRotMin = rotMin;
        m_randomRotMax = rotMax;
        m_randomDurationRatioMin = durRatioMin;
        m_randomDurationRatioMax = durRatioMax;
        m_randomCountMin = countMin;
        m_randomCountMax = countMax;
        

        m_bTrackTarget = false;
        
        m_elapseTime = 0;
        m_currentCount = 1;
        // Integer Random.Range excludes its upper bound, hence the +1: countMin 2 and countMax 4
        // draw 2, 3 or 4.
        m_totalCount = Random.Range(m_randomCountMin, m_randomCountMax + 1);

        m_delays = new List<float>();
        // Builds a cumulative schedule of m_totalCount − 1 delays, the first at 0. Example:
        // m_totalCount 4 with draws 0.2 and 0.3 gives delays 0, 0.2 and 0.5.
        for (int ix = 0; ix < m_totalCount - 1; ++ix)
        {
            if (ix == 0)
            {
                m_delays.Add(0f);
            }
            else
            {
                m_delays.Add(m_delays[ix - 1] + Random.Range(m_randomDelayMin, m_randomDelayMax));
            }
        }

        m_kRoot = new GameObject("MultiBullet");
        m_kRoot.transform.position = Vector3.zero;
        m_kRoot.transform.rotation = Quaternion.identity;
    }        

    void Update()
    {
        // Nothing runs before a setup call, since m_totalCount starts at 0.
        if (m_totalCount <= 0)
        {
            return;
        }
        m_elapseTime += Time.deltaTime;

        // Finds the first delay still in the future; every delay from m_delayStartIndex up to it
        // is due. Example: delays 0, 0.2 and 0.5 with 0.3 elapsed give _fire_count 2 and spawn two
        // bullets. At 0.6 none is pending, so the count becomes 3 and the last bullet spawns.
        int _fire_count = m_delays.Count;
        for (int ix = m_delayStartIndex; ix < m_delays.Count; ++ix)
        {
            if (m_elapseTime < m_delays[ix])
            {
                _fire_count = ix;
                break;
            }
        }

        if (_fire_count > m_delayStartIndex)
        {
            _GenerateBullet(_fire_count - m_delayStartIndex);
            m_delayStartIndex = _fire_count;
        }
        
        // Finished bullets stay in the list; their Update returns at once after arrival.
        for (int ix = 0, iEnd = m_bulletInstances.Count; ix < iEnd; ++ix)
        {
            m_bulletInstances[ix].Update();
        }
    }
    
}
