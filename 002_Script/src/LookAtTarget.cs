/*
 * Eases the object each frame toward a rotation derived from its direction to the camera that
 * Start finds.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Look At Target")]
public class LookAtTarget : MonoBehaviour
{
	public int	level = 0;

	public Transform target;
	public float speed = 8f;

	private Transform mTrans;

	void Start ()
	{
		mTrans = transform;

		// Replaces any inspector target unless no camera exists.
		Camera cam = Camera.main;
		if (cam == null)
		{
			GameObject obj = GameObject.FindWithTag("MainCamera");
			if (obj == null) 
			{
				Debug.LogError("cannot find maincamera");
				return;
			}
			target = obj.transform;
		}
		else{
			target = cam.gameObject.transform;
		}
	}

	void LateUpdate ()
	{
		if (enabled && target != null)
		{
			Vector3 euler = mTrans.eulerAngles;
			Vector3 dir = (target.position - mTrans.position);
			float mag = dir.magnitude;

			if (mag > 0.001f)
			{
				Quaternion rot = Quaternion.LookRotation(dir);
				euler.y = rot.eulerAngles.y + 90f;
				// Roll takes a fifth of pitch: pitch 10 gives (10−360)×0.2+90 = 20.
				euler.z = (rot.eulerAngles.x - 360) * 0.2f + 90;
				rot = Quaternion.Euler(euler);
				// Speed 8 at 60 fps moves about 0.13 of the way.
				mTrans.rotation = Quaternion.Slerp(mTrans.rotation, rot, Mathf.Clamp01(speed * Time.deltaTime));
				mag = 0f;
			}
		}
	}
}
