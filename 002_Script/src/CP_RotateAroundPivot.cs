using UnityEngine;

public class CP_RotateAroundPivot : MonoBehaviour {
    // Use this for initialization
    private Transform m_cachedTransform;
    public float m_rotSpeed = 0.05f;
    public Vector3 m_pivot;
	void Start () {
        m_cachedTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
        m_cachedTransform.RotateAround(m_pivot, new Vector3(0, 1, 0), m_rotSpeed);
	}
}
