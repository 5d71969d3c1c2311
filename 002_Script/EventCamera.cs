/*
 * Clicks on the 3D world through the camera it sits on (the world map's buildings): while enabled, a
 * pointer press over a collider sends "OnClick" to that object, as the UI camera does for widgets.
 */
using UnityEngine;

public class EventCamera : MonoBehaviour
{
    public float rayDistance = 10000f;
    public int eventMask = -1;

    private Camera m_camera;

    void Start()
    {
        m_camera = GetComponent<Camera>();
    }

    void Update()
    {
        if (m_camera == null || !Input.GetMouseButtonDown(0))
        {
            return;
        }
        RaycastHit hit;
        if (Physics.Raycast(m_camera.ScreenPointToRay(Input.mousePosition), out hit, rayDistance, eventMask))
        {
            hit.collider.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }
}
