/*
 * Scatters copies of fxClone at random local XZ spots within a length by width area, with random
 * angles on the chosen axes, under this object. OnEnable starts one of two coroutines after an
 * optional startTime delay. play builds a pool of fxCnt hidden copies once, then reveals one per
 * interval. playInfinite makes a new copy each interval and destroys it before the next. OnDisable
 * stops the coroutine and hides the pooled copies.
 */
using UnityEngine;
using System.Collections;

public class FxRandomInScale : MonoBehaviour {

	public float length = 1;//长度
	public float width = 1;//宽度
	public float interval = 0.2f;//间隔时间
	public float startTime = 0;//开始播放的间隔时间
	public int fxCnt = 1;//特效个数
	public GameObject fxClone;
	public bool playOriginal = true;//是否播放原始特效
	public bool isRotateX = false;
	public bool isRotateY = false;
	public bool isRotateZ = false;
	public bool infinite = false;//是否无限次数播放，无限次数时每次播放都是新实例化的物体

	private GameObject[] fxs;
	private Coroutine co;
	private GameObject curFx;

	/// <summary>
	/// Assigning parent keeps the world pose, so the clone's local values are restored afterwards.
	/// </summary>
	private void setParent(GameObject fx) {
		Vector3 tmpPos = fx.transform.localPosition;
		Vector3 tmpRotate = fx.transform.localEulerAngles;
		Vector3 tmpScale = fx.transform.localScale;
		fx.transform.parent = transform;
		fx.transform.localPosition = tmpPos;
		fx.transform.localEulerAngles = tmpRotate;
		fx.transform.localScale = tmpScale;
	}

	private void randomDisplayFx(GameObject fx) {
		// The area is centred on this object; length 2 gives x from -1 to 1, while y keeps the
		// clone's height.
		float x = Random.Range(-length / 2, length / 2);
		float z = Random.Range(-width / 2, width / 2);
		fx.transform.localPosition = new Vector3(x, fx.transform.localPosition.y, z);
		float rotateX = 0;
		float rotateY = 0;
		float rotateZ = 0;
		if (isRotateX) {
			// With int arguments Random.Range returns whole degrees from 0 to 359.
			rotateX = Random.Range(0, 360);
		}

		if (isRotateY) {
			rotateY = Random.Range(0, 360);
		}

		if (isRotateZ) {
			rotateZ = Random.Range(0, 360);
		}

		// Rotate adds to the current rotation, so pooled copies gain more turn on each replay.
		fx.transform.Rotate(new Vector3(rotateX, rotateY, rotateZ));
		fx.SetActive(true);
	}

	IEnumerator play() {
		fxClone.SetActive(playOriginal);
		// The pool is built only on the first run; later enables reuse the same copies.
		if (fxs == null) {
			fxs = new GameObject[fxCnt];
			for (int i = 0; i < fxCnt; i++) {
				GameObject tmpFx = Instantiate(fxClone);
				setParent(tmpFx);
				tmpFx.SetActive(false);
				fxs[i] = tmpFx;
			}
		}

		//播放时间间隔
		if (startTime> 0) {
			yield return new WaitForSeconds (startTime);
		}

		for (int i = 0; i < fxCnt; i++) {
			GameObject fx = fxs [i];
			randomDisplayFx (fx);
			yield return new WaitForSeconds (interval);

		}
	}

	IEnumerator playInfinite() {
		fxClone.SetActive(playOriginal);

		//播放时间间隔
		if (startTime> 0) {
			yield return new WaitForSeconds (startTime);
		}

		while (true) {
			GameObject fx = Instantiate (fxClone);
			curFx = fx;
			setParent(fx);
			randomDisplayFx (fx);
			yield return new WaitForSeconds (interval);

			// Each copy lives for about one interval.
			Destroy (fx);
		}
	}

	void OnEnable() {
		if (infinite) {
			co = StartCoroutine (playInfinite ());
		} else {
			co = StartCoroutine (play ());
		}
	}

	void OnDisable() {
		if (co != null) {
			StopCoroutine (co);
		}

		if (curFx != null) {
			Destroy (curFx);
			curFx = null;
		}

		if (fxs != null) {
			for (int i = 0; i < fxCnt; i++) {
				fxs [i].SetActive (false);
			}
		}
	}

	void OnDestroy() {
		if (co != null) {
			StopCoroutine (co);
		}
	}
}
