/*
 * Shakes a camera in one of two ways, depending on whether Game.Instance() exists. With a game
 * instance, it waits m_shakeTime seconds after being enabled and then hands its configured values
 * once to the battlefield camera controller's StartShake. Without one, Start and OnEnable copy the
 * configured values into working fields and record Camera.main's pose. From m_shakeTime to
 * m_shakeTime + m_shakeDuration, each frame rebuilds the camera from that pose plus a fading sine
 * offset. Start and OnEnable run the same reset, so re-enabling restarts the delay.
 */
using UnityEngine;

internal class CameraShake : MonoBehaviour
{
    /// <summary>
    /// Ensures StartShake is sent only once per enable.
    /// </summary>
    private bool m_bCameraShake = false;
    public float m_shakeDuration = 1.0f;            //震动时间
    private float m_shakeStartTime = -1.0f;         //震动开始时间
    public Vector3 m_shakeTranslateAmplitude = new Vector3(1.0f, 1.0f, 1.0f);     //震动平移振幅
    public Vector3 m_shakeTranslateFrequency = new Vector3(45.0f, 45.0f, 45.0f);    //震动平移频率
    public Vector3 m_shakeTranslateSinOffset = new Vector3(0.0f, 0.0f, 0.0f);       //震动平移正弦补偿值
    public Vector3 m_shakeTranslateOffset = new Vector3(0.0f, 0.0f, 0.0f);          //震动平移偏移量
    public Vector3 m_shakeRotateAmplitude = new Vector3(0.0f, 0.0f, 0.0f);          //震动旋转振幅
    public Vector3 m_shakeRotateFrequency = new Vector3(45.0f, 45.0f, 45.0f);       //震动旋转频率
    public Vector3 m_shakeRotateSinOffset = new Vector3(0.0f, 0.0f, 0.0f);          //震动旋转正弦补偿值
    public Vector3 m_shakeRotateOffset = new Vector3(0.0f, 0.0f, 0.0f);             //震动旋转偏移量
    /// <summary>
    /// Working copies: the sine phases grow every frame, so copying them again on enable restarts
    /// from the configured phase.
    /// </summary>
    private Vector3 m_currentTranslateAmplitude = Vector3.zero;
    private Vector3 m_currentTranslateFrequency = Vector3.zero;
    private Vector3 m_currentTranslateSinOffset = Vector3.zero;
    private Vector3 m_currentTranslateOffset = Vector3.zero;
    private Vector3 m_currentRotateAmplitude = Vector3.zero;
    private Vector3 m_currentRotateFrequency = Vector3.zero;
    private Vector3 m_currentRotateSinOffset = Vector3.zero;
    private Vector3 m_currentRotateOffset = Vector3.zero;
    /// <summary>
    /// Each frame restores this pose before adding the new offset, so offsets never pile up in the
    /// transform; only the current frame's offset is visible.
    /// </summary>
    private Vector3 m_lastCameraPosition;
    private Quaternion m_lastCameraRotation;

    private Camera m_camera;

    /// <summary>
    /// Chooses the fade curve in the local shake, and is passed to StartShake otherwise.
    /// </summary>
    public CameraAttenType m_shakeAttenType;
    /// <summary>
    /// Delay in seconds, measured from m_startTime, before the shake begins.
    /// </summary>
    public float m_shakeTime;
    private float m_startTime;

    private void Start()
    {
        m_startTime = Time.time;
        m_bCameraShake = false;
        //如果是UI摄象机, 不需要设置震动系数
        if (Game.Instance() == null)
        {
            m_currentTranslateAmplitude = m_shakeTranslateAmplitude;
            m_currentTranslateFrequency = m_shakeTranslateFrequency;
            m_currentTranslateSinOffset = m_shakeTranslateSinOffset;
            m_currentTranslateOffset = m_shakeTranslateOffset;
            m_currentRotateAmplitude = m_shakeRotateAmplitude;
            m_currentRotateFrequency = m_shakeRotateFrequency;
            m_currentRotateSinOffset = m_shakeRotateSinOffset;
            m_currentRotateOffset = m_shakeRotateOffset;

            Camera cam = Camera.main;
            if (cam != null)
            {
                m_lastCameraPosition = cam.transform.position;
                m_lastCameraRotation = cam.transform.rotation;
            }
        }
    }
    private void Update()
    {
        if (null != Game.Instance())
        {
            // The strict comparison starts the shake on the first frame after the delay has
            // passed.
            if (false == m_bCameraShake && Time.time - m_startTime > m_shakeTime)
            {
                m_bCameraShake = true;
                m_shakeStartTime = Time.time;
                Game.Instance().GetBattlefield().GetCameraCtrl().StartShake(m_shakeAttenType, m_shakeDuration,
                                                          m_shakeTranslateAmplitude, m_shakeTranslateFrequency, m_shakeTranslateSinOffset,
                                                          m_shakeRotateAmplitude, m_shakeRotateFrequency, m_shakeRotateSinOffset);
            }
        }
        else
        {
            Camera camera = Camera.main;
            // Runs only while the time past the delay is in (0, m_shakeDuration]. Outside that
            // window the camera is not touched here.
            if (camera != null && Time.time - m_startTime > m_shakeTime && Time.time - m_startTime - m_shakeTime <= m_shakeDuration)
            {
                camera.transform.position = m_lastCameraPosition;
                camera.transform.rotation = m_lastCameraRotation;
                // The fraction of the window still remaining, from 1 down to 0. Example: delay
                // 0.5, duration 1, and 1.0 s after start gives (0.5+1-1.0)/1 = 0.5.
                float scale = (m_startTime + m_shakeTime + m_shakeDuration - Time.time) / m_shakeDuration;
                scale = Mathf.Clamp(scale, 0.0f, 1.0f);
                if (m_shakeAttenType == CameraAttenType.Normal)
                {
                    // Smoothstep, 3s² - 2s³: 0.5 stays 0.5 and 0.25 becomes about 0.156. Normal
                    // and Medium use the same curve, and any other type keeps the linear value.
                    scale = scale * scale * (3 - 2 * scale);
                }
                else if (m_shakeAttenType == CameraAttenType.Medium)
                {
                    scale = scale * scale * (3 - 2 * scale);
                }
                else if (m_shakeAttenType == CameraAttenType.Fast)
                {
                    // Piecewise linear: values from 0.15 to 1 map to 0.85 to 1, and values below
                    // 0.15 fall from 0.85 to 0. The shake therefore stays near full strength until
                    // the last 15% of the window. Example: 0.5 becomes about 0.912.
                    if (scale < 0.15f)
                    {
                        scale = 0.85f * (scale / 0.15f);
                    }
                    else
                    {
                        scale = 0.85f + (scale - 0.15f) / 0.85f * 0.15f;
                    }
                }
                Vector3 translate = Vector3.zero;
                // The phase advances by frequency times deltaTime times scale, so the oscillation
                // slows as it fades. Example: 45 at full scale and 60 fps adds 0.75 radians per
                // frame.
                m_currentTranslateSinOffset = m_currentTranslateSinOffset + Time.deltaTime * m_currentTranslateFrequency * scale;
                translate.x = m_currentTranslateAmplitude.x * (Mathf.Sin(m_currentTranslateSinOffset.x)) * scale;
                translate.y = m_currentTranslateAmplitude.y * (Mathf.Sin(m_currentTranslateSinOffset.y)) * scale;
                translate.z = m_currentTranslateAmplitude.z * (Mathf.Sin(m_currentTranslateSinOffset.z)) * scale;
                m_currentTranslateOffset = m_currentTranslateOffset + translate;
                
                Vector3 rotate = Vector3.zero;
                m_currentRotateSinOffset = m_currentRotateSinOffset + Time.deltaTime * m_currentRotateFrequency * scale;
                rotate.x = m_currentRotateAmplitude.x * (Mathf.Sin(m_currentRotateSinOffset.x)) * scale;
                rotate.y = m_currentRotateAmplitude.y * (Mathf.Sin(m_currentRotateSinOffset.y)) * scale;
                rotate.z = m_currentRotateAmplitude.z * (Mathf.Sin(m_currentRotateSinOffset.z)) * scale;
                m_currentRotateOffset = m_currentRotateOffset + rotate;

                camera.transform.position += translate;
                // Pre-multiplying applies the rotation offset, in degrees, about world axes on top
                // of the restored rotation.
                camera.transform.rotation = Quaternion.Euler(rotate.x, rotate.y, rotate.z) * camera.transform.rotation;
            }
        }
    }

    private void OnEnable()
    {
        m_startTime = Time.time;
        m_bCameraShake = false;
        //如果是UI摄象机, 不需要设置震动系数
        if (Game.Instance() == null)
        {
            m_currentTranslateAmplitude = m_shakeTranslateAmplitude;
            m_currentTranslateFrequency = m_shakeTranslateFrequency;
            m_currentTranslateSinOffset = m_shakeTranslateSinOffset;
            m_currentTranslateOffset = m_shakeTranslateOffset;
            m_currentRotateAmplitude = m_shakeRotateAmplitude;
            m_currentRotateFrequency = m_shakeRotateFrequency;
            m_currentRotateSinOffset = m_shakeRotateSinOffset;
            m_currentRotateOffset = m_shakeRotateOffset;

            Camera cam = Camera.main;
            if (cam != null)
            {
                m_lastCameraPosition = cam.transform.position;
                m_lastCameraRotation = cam.transform.rotation;
            }
        }
    }

    private void OnDisable()
    {
        
    }
}
