/*
 * Moves this object from m_start toward m_target after SetData, stops m_fStopDis short of the
 * target and plays a named clip through Animation or Animator. Mode 1 jumps once, after half of
 * m_fTotalTime, to a point near the line to the target, and otherwise steps toward the target at
 * m_fMoveSpeed. Other modes interpolate along the line by elapsed time. m_bStop is shared by both
 * paths, and SetStop can pause or resume either of them.
 */
using UnityEngine;

public class CP_MoveControl : MonoBehaviour {

    private Vector3 m_target;
    private Vector3 m_start;
    private float m_fTime;
    private float m_fTotalTime;
    private bool m_bStop;
    private float m_fStopDis = 0.5f;

    public string m_strAnimation;
    public float m_fMoveSpeed = 0.2f;
    private bool m_bAnimationMode = true;
    private bool m_bJump = false;
    private int m_nModeType;

    public void SetData(Vector3 target, Vector3 start, float fTime, float fTotalTime,float fdis,string strAnim,int nModeType,bool bAnimationMode)
    {
        m_target = target;
        m_start = start;
        m_fTotalTime = fTotalTime;
        m_fTime = fTime;
        m_bStop = false;
        m_bJump = false;
        m_strAnimation = strAnim;
        m_fStopDis = fdis;
        m_nModeType = nModeType;
        m_bAnimationMode = bAnimationMode;

        if (transform != null)
        {
            //记录并设置角色朝向
            Vector3 vDir = m_target - m_start;
            // Faces the object along the start-to-target direction once, when the data is set;
            // nothing turns it afterwards.
            transform.rotation = Quaternion.LookRotation(vDir.normalized);
        }
    }

    public void SetStop(bool bStop)
    {
        m_bStop = bStop;        
    }

	void Update ()
    {
        if (m_nModeType == 1)
        {
            _UpdateJumpMode();
        }
        else
        {
            _UpdateNormalMode();
        }
	}

    private void _UpdateNormalMode()
    {
        if (m_bStop)
        {
            return;
        }

        m_fTime += Time.deltaTime;
        // m_fTime can start above zero, so movement can resume partway along the path. Example:
        // fTime 0 and total 2 reach the midpoint after 1 second.
        float fSacle = m_fTime / m_fTotalTime;

        if (fSacle >= 1)
        {
            fSacle = 1;
        }
        else if(fSacle <= 0)
        {
            fSacle = 0;
        }

        if (transform != null)
        {
            transform.position = Vector3.Lerp(m_start, m_target, fSacle);

            float fdistance = Vector3.Distance(m_target, transform.position);
            if ( fdistance <= m_fStopDis)
            {
                // Example: start (0,0,0), target (10,0,0) and stop distance 0.5 snap the object to
                // (9.5,0,0).
                Vector3 correctTarget = m_start
                    + (m_target - m_start).normalized * (Vector3.Distance(m_target, m_start) - m_fStopDis);
                transform.position = correctTarget;                
                m_bStop = true;

                PlayAnimation();
            }
        }
    }

    private void _UpdateJumpMode()
    {
        if (m_bStop)
        {
            return;
        }

        if (transform == null)
        {
            return;
        }

        m_fTime += Time.deltaTime;
        float fSacle = m_fTime / m_fTotalTime;

        // The jump happens only once, on the first frame at or past half the total time; m_bJump
        // blocks it afterwards.
        if (!m_bJump && fSacle >= 0.5f)
        {   
            Vector3 temPos = Vector3.Lerp(m_start, m_target, fSacle);
            
            float fdistance = Vector3.Distance(m_target, temPos);
            if ( fdistance <= m_fStopDis){
                // temPos is already within m_fStopDis of the target, so MoveTowards returns temPos
                // itself.
                transform.position = Vector3.MoveTowards(m_target, temPos, m_fStopDis);
            } else {
                // The candidate is clamped to at most 15 units from the target and used only if it
                // is closer than the current position, so the jump never moves the object
                // backward.
                temPos = Vector3.MoveTowards(m_target, temPos, 15);
                float f1 = Vector3.Distance(m_target, transform.position);
                float f2 = Vector3.Distance(m_target, temPos);
                if (f2 < f1){
                    transform.position = temPos;
                }
            }
            m_bJump = true;
        }
        else
        {
            // Moves a fixed m_fMoveSpeed units each frame, not scaled by Time.deltaTime.
            transform.position = Vector3.MoveTowards(transform.position, m_target, m_fMoveSpeed);
        }

        // 距离小于最小距离时，设置m_bStop为True,表示已完毕。
        float fdistance2 = Vector3.Distance(m_target, transform.position);
        // Checked on every frame, including the jump frame, so landing within range stops the
        // object at once.
        if(fdistance2 <= m_fStopDis)
        {
            m_bStop = true;

            PlayAnimation();
        }
    }

    private void PlayAnimation()
    {        
        //播放动画
        if (m_bAnimationMode)
        {
            Animation ani = transform.GetComponentInChildren<Animation>();
            if (ani)
            {
                ani.Play(m_strAnimation);
            }
        }
        else
        {
            Animator ani = transform.GetComponentInChildren<Animator>();
            if (ani)
            {
                // Layer -1 with normalized time 0 restarts the state from its beginning.
                ani.Play(m_strAnimation, -1, 0);
            }
        }
    }
}
