/*
 * Plays a single ScreenOverlay fade on the UI camera as soon as it starts, then removes itself
 * after m_fDuring seconds. The static m_bInEffect flag lets other code check whether such a fade
 * is running. It is set in Start and cleared both on expiry and in OnDestroy.
 */
using VALSANEX;
using UnityEngine;

public class FadeEffectControl : MonoBehaviour
{
    private ScreenOverlayFadeEffect m_kFadeEffect;
    public float m_fTo = 0;
    public float m_fDuring = 1;
    public float m_fFrom = 2;
    private float m_elapseTime;
    public static bool m_bInEffect = false;
    public MathUtils.EaseType easeType = MathUtils.EaseType.EASE_ON_IN_OUT;

    void Start()
    {
        this.m_kFadeEffect = new ScreenOverlayFadeEffect(m_fDuring, m_fFrom, m_fTo, easeType);
        // Counts down from the fade duration, so the component outlives the fade by at most one
        // frame.
        m_elapseTime = m_fDuring;
        m_bInEffect = true;
        m_kFadeEffect.Start(Game.Instance().UiCamera);
    }

    public void Update()
    {
        if (this.m_kFadeEffect != null)
        {
            this.m_kFadeEffect.Update(Time.deltaTime);
        }

        this.m_elapseTime -= Time.deltaTime;
        if (this.m_elapseTime <= 0.0f)
        {
            m_bInEffect = false;
            // Destroys only this component, not its GameObject; OnDestroy then clears the flag and
            // releases the effect.
            GameObject.Destroy(this);
        }
    }

    public void OnDestroy()
    {
        m_bInEffect = false;
        if (m_kFadeEffect != null)
        {
            m_kFadeEffect.OnDestroy();
            m_kFadeEffect = null;
        }
    }
}
