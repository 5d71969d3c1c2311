/*
 * Flies the object from m_start toward m_dst over m_duration seconds, adding per-axis curve
 * offsets on top of the straight line, and calls m_kOnArrived once the time runs out. Each enable
 * restarts the flight from time zero; Pause and Resume only gate the per-frame step. m_start and
 * m_dst are not serialized, so a caller must set them before enabling.
 */
using UnityEngine;

public class CurveAnimAffector : MonoBehaviour {


	public AnimationCurve m_xCurve;       //left right curve
	public AnimationCurve m_yCurve;		//top down curve
	public AnimationCurve m_zCurve;		//back forwad curve

    public float m_xCurveScale = 20.0f;
    public float m_yCurveScale = 25.0f;
    public float m_zCurveScale = 20.0f;

	private float m_movingTime = 0.0f;

	public float m_duration = 0.0f;

    [System.NonSerialized]
	public Vector3 m_start;
    [System.NonSerialized]
	public Vector3 m_dst;


    private float m_xBeforeValue;
    private float m_yBeforeValue;
    private float m_zBeforeValue;

    private bool m_Move;

    public delegate void OnArrived();

    public OnArrived m_kOnArrived = null;


	// Update is called once per frame
	void Update () {

		// A duration of zero or less means no movement and no arrival callback.
		if(m_Move && m_duration > 0.0f)
		{
			m_movingTime += Time.deltaTime;

			
			
			// The arrival frame does not move the object, so it stays at the previous frame's
			// position rather than at m_dst.
			if(m_movingTime > m_duration)
			{
				m_Move= false;
				

                if (m_kOnArrived!= null)
                {
                     m_kOnArrived.Invoke();   
                }
				
				return;
			}
			
			
			Vector3 pos = Vector3.Lerp(m_start,m_dst,m_movingTime/m_duration);
			transform.position = pos;
			
			
			// For example, halfway through with an x curve value of 0.5 and scale 20, x sits 10
			// units off the straight line.
			transform.position = _Evaluate(transform.position,
					m_movingTime/m_duration);
			
		}
	
	}


	void OnEnable()
	{
		m_Move = true;
		m_movingTime = 0;
	}

	
	Vector3 _Evaluate(Vector3 pos,float time)
	{
		Vector3 backVal = pos;
		
		if(m_xCurve != null)
		{
			
			float val = m_xCurve.Evaluate(time);
			
		
			backVal.x += val  * m_xCurveScale;
			
            m_xBeforeValue = val;

		}
		
		if(m_yCurve != null)
		{
			
			float val = m_yCurve.Evaluate(time);
			
			
			backVal.y += val  * m_yCurveScale;
			
            m_yBeforeValue = val;

		}
		
		if(m_zCurve != null)
		{
			
			float val = m_zCurve.Evaluate(time);
			
			
			backVal.z += val * m_zCurveScale;
			
            m_zBeforeValue = val;

		}

		return backVal;
	}




	public void SetDest(Vector3 pos)
	{
		m_dst = pos;
	}

	public void Pause()
	{
		m_Move = false;	
	}

	public void Resume()
	{
		m_Move = true;
	}
}
