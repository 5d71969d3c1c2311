/*
 * Moves a follow camera from this object's transform each frame. It also plays a ScreenOverlay
 * fade on the UI camera when the city fade-in message arrives. The listener is added in Awake and
 * removed in OnDestroy. Setting the static S_CAMERA_FADE_IN to false skips one fade, and it is
 * reset to true after every message.
 */
using VALSANEX;
using UnityEngine;

public class CameraCtrl : MonoBehaviour
{
    public FollowCameraBase m_kFollowCamera;
    private ScreenOverlayFadeEffect m_kFadeEffect;
    public static bool S_CAMERA_FADE_IN = true;
    private float m_elapseTime;
    private float m_fDelay = 1;
    private bool m_bPlayStartAnimation = true;
    private bool m_uiCameraEnable = true;
    private bool m_uiCameraRestored = true;
    private bool m_enabled = true;

    public void SetEnable(bool enable)
    {
        m_enabled = enable;
    }

    void Awake()
    {
        MessageHelper.AddListener(MessageName.MN_CITY_FADE_IN, SceneLoaded);
        // Going by FadeEffectControl's argument order, this is a 1-second fade from 0 to 2.
        this.m_kFadeEffect = new ScreenOverlayFadeEffect(m_fDelay, 0, 2, MathUtils.EaseType.EASE_ON_IN_OUT);
    }

    public virtual void Start()
    {
        m_kFollowCamera = new FollowCameraBase(3.72f,0.0f,60.0f);
    }

    void OnDestroy()
    {
        MessageHelper.RemoveListener(MessageName.MN_CITY_FADE_IN, SceneLoaded);
    }

    public virtual void Update()
    {
        if (m_enabled)
        {
            m_kFollowCamera.Update(transform.position, 1.56f);
            if (m_bPlayStartAnimation)
            {
                this.m_elapseTime += Time.deltaTime;

                if (this.m_kFadeEffect != null)
                {
                    // The fade advances only while this component is enabled through SetEnable.
                    this.m_kFadeEffect.Update(Time.deltaTime);
                }
            }
            
        }
    }


    private void SceneLoaded()
    {
        if (m_bPlayStartAnimation &&
            S_CAMERA_FADE_IN)
        {
            // m_elapseTime restarts at each fade but is not read elsewhere in this class.
            m_elapseTime = 0;
            m_kFadeEffect.Start(Game.Instance().UiCamera);
        }
        S_CAMERA_FADE_IN = true;
    }    

    /// <summary>
    /// Acts only while m_uiCameraRestored is false, then sets it, so repeated calls do nothing.
    /// </summary>
    void RestoreUICamera()
    {
        if (!m_uiCameraRestored)
        {
            m_uiCameraRestored = true;
            UICamera.currentCamera.enabled = m_uiCameraEnable;
        }
    }
}
