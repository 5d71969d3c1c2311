using UnityEngine;

public class CP_Rotate : MonoBehaviour {
    // Use this for initialization
    private Transform m_cachedTransform;
    public float m_rotSpeed = 0.05f;
    public Space m_rotSpace;
	void Start () {
        m_cachedTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
        m_cachedTransform.Rotate(new Vector3(0,1,0), m_rotSpeed, m_rotSpace);
	}
}
