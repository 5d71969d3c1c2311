/*
 * Fades a camera's ScreenOverlay for a caller that drives it. Start attaches or reuses the
 * overlay, and each Update call advances the time and eases intensity from start to end. When the
 * fade ends, an overlay added here is destroyed; otherwise its earlier enabled state is restored.
 */
using UnityEngine;
using VALSANEX;

class ScreenOverlayFadeEffect {
	private bool m_shouldRemove = false;
	private bool m_oriEnableState;
	private float m_elapseTime = 0f;
	private float m_fStartIntensity;
	private float m_fEndIntensity;
	private ScreenOverlay m_kOverlay = null;
	private bool m_init = false;
	public float m_duration = 0.5f;
	MathUtils.EaseType m_easeType = MathUtils.EaseType.Linear;
	
	/// <summary>
	/// With the default values of 0 to 2, the overlay alpha goes from 1 to 0.
	/// </summary>
	public ScreenOverlayFadeEffect(float duration, float startIntensity = 0f, float endIntensity = 2f, MathUtils.EaseType easeType = MathUtils.EaseType.Linear)
	{
		m_duration = duration;

		m_fStartIntensity = startIntensity;
		m_fEndIntensity = endIntensity;
		m_easeType = easeType;
	}
	
	public void Start(Camera camera)
	{
		if (camera == null)
		{
			return;
		}
		
		
		m_kOverlay = camera.GetComponent<ScreenOverlay>();
		if (m_kOverlay == null)
		{
			m_kOverlay = camera.gameObject.AddComponent<ScreenOverlay>();
			m_shouldRemove = true;
		}
		else
		{
			m_shouldRemove = false;
			m_oriEnableState = m_kOverlay.enabled;
		}
		
		// 不能先disable 再enable，否则效果不会立刻产生，图形效果没有置黑
		m_kOverlay.intensity = m_fStartIntensity;
		m_kOverlay.enabled = true;

		// Resetting the elapsed time lets the same effect be started again.
		m_elapseTime = 0f;
		m_init = true;
	}
	
	public bool Update(float deltaTime)
	{
		if(!m_init)
		{
			// Returns true, meaning finished, when the effect was never started or has already
			// ended.
			return true;
		}
		m_elapseTime += deltaTime;

		if (m_elapseTime > m_duration)
		{
			// 到期了 需要做halt操作 避免overflow
			m_init = false;
			
			if(m_shouldRemove)
			{
				UnityEngine.Object.Destroy(m_kOverlay);
				m_kOverlay = null;	
				return true;
			}
			
			// The effect then applies the final, clamped intensity and returns false once more;
			// the next call returns true.
			m_kOverlay.enabled = m_oriEnableState;
		}

		// The elapsed time is clamped into 0..1 by the duration, so 0.25 seconds of a 0.5 second
		// fade gives 0.5.
		m_kOverlay.intensity = MathUtils.ease(m_fStartIntensity, m_fEndIntensity, Mathf.Clamp(m_elapseTime / m_duration, 0f, 1f), m_easeType); 
		
		return false;
	}

	public void OnDestroy()
	{
		if(!m_init)
		{
			return;
		}
		// An overlay added here is destroyed and one found on the camera gets its earlier enabled
		// state back, but only while the fade is running.
		if (m_kOverlay != null)
		{
			if (m_shouldRemove)
			{
				UnityEngine.Object.Destroy(m_kOverlay);
			}
			else
			{
				m_kOverlay.enabled = m_oriEnableState;
			}
			m_kOverlay = null;
		}
	}
}
