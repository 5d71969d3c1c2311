/*
 * Spins the object every frame by x, y and z degrees per second about its own axes, one axis after
 * another.
 */
using UnityEngine;


//测试代码  特效自转  可以在特效跟目录下挂载此脚本
public class self_roate : MonoBehaviour {

    public float x;
    public float y;
    public float z;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.Rotate(Time.deltaTime*x, 0, 0);
        transform.Rotate(0, Time.deltaTime* y, 0);
        transform.Rotate(0, 0, Time.deltaTime* z);

    }
}
