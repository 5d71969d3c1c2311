/*
 * Each frame, widens a perspective camera's field of view in proportion to how far the screen's
 * height-to-width ratio exceeds a fixed reference ratio. The base value is the camera's field of
 * view at Start.
 */
using UnityEngine;

public class UT_FOVAdapter : MonoBehaviour
{
    private const float BASE_HEIGHT_WIDTH_RATIO = 0.5633803f;

    private bool m_bCanAdjust = false;

    private float m_fBaseFov = 60.0f;

    public Camera m_kCamera;
    public bool autoRotate = false;

    void Start()
    {
        if (m_kCamera == null)
        {
            m_kCamera = gameObject.GetComponent<Camera>();
        }

        if (m_kCamera == null)
        {
            m_bCanAdjust = false;
            Debug.LogError("UT_FovAdapter try to adjust camera fov, but can't find camera component!");
        }
        else
        {
            m_bCanAdjust = true;
            m_fBaseFov = m_kCamera.fieldOfView;
        }
    }

    void Update()
    {
        if (!m_bCanAdjust)
        {
            return;
        }

        float height_width_ratio = (float)Screen.height / (float)Screen.width;
        
        // Screens at or below the reference ratio keep the current value unless autoRotate is set.
        // With autoRotate, the view also scales down.
        if (height_width_ratio <= BASE_HEIGHT_WIDTH_RATIO && !autoRotate)
        {
            return;
        }

        // A ratio 10% above the reference gives 1.1 times the base, so 60 becomes 66.
        float fov = m_fBaseFov * height_width_ratio / BASE_HEIGHT_WIDTH_RATIO;

        if (m_kCamera != null)
        {
            m_kCamera.fieldOfView = fov;
        }
        else
        {
            m_kCamera = gameObject.GetComponent<Camera>();
            if (m_kCamera != null)
            {
                m_kCamera.fieldOfView = fov;
            }
        }
    }
}
