/*
 * Camera shake carried by an effect prefab: while such an effect is alive it offsets the battle camera.
 * The offsets live in static fields that BfCameraController adds to the camera pose each frame; the
 * shake is strongest when the effect starts and fades out over its duration.
 */
using UnityEngine;

public class FxShakeCamera : MonoBehaviour
{
    public float m_fDelayTime = 0f;
    public float m_fDurationTime = 0.5f;
    public Vector3 m_kPositionStrength = new Vector3(0f, 0.5f, 0f);
    public Vector3 m_kRotationStrength = Vector3.zero;
    public float m_fFrequency = 30f;

    public static bool IsShaking;
    public static Vector3 ShakeLocalPosotion = Vector3.zero;
    public static Quaternion ShakeLocalRotation = Quaternion.identity;

    private float m_fStartTime;

    void OnEnable()
    {
        m_fStartTime = Time.time;
    }

    void Update()
    {
        float elapsed = Time.time - m_fStartTime - m_fDelayTime;
        if (elapsed < 0f)
        {
            return;
        }
        if (elapsed >= m_fDurationTime)
        {
            StopShake();
            return;
        }
        float atten = 1f - elapsed / m_fDurationTime;
        float wave = Mathf.Sin(elapsed * m_fFrequency * Mathf.PI * 2f) * atten;
        IsShaking = true;
        ShakeLocalPosotion = m_kPositionStrength * wave;
        ShakeLocalRotation = Quaternion.Euler(m_kRotationStrength * wave);
    }

    void OnDisable()
    {
        StopShake();
    }

    private static void StopShake()
    {
        IsShaking = false;
        ShakeLocalPosotion = Vector3.zero;
        ShakeLocalRotation = Quaternion.identity;
    }
}
