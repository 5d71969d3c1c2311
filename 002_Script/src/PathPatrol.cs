/*
 * Moves this object along a spline loaded by SetPath, which adds a SplineAnimator and sets the lap
 * time to 1 / speed. Update counts elapsed time and hides the animator and child renderers once a
 * lap ends. After the interval it shows them again and resets both clocks. Until SetPath succeeds,
 * Update does nothing.
 */
using UnityEngine;

class PathPatrol : MonoBehaviour
{
	public string patrolPath;
	public float offset;
	public float speed = 1.0f;

	private float passedTime;
	private float totalTime;
	public float interval;

	private Spline splinePath;
	private SplineAnimator splineAnimator;
	private Renderer[] cachedRenderers;
	private bool paused;
	
	private void Update()
	{
		if(paused || splineAnimator == null || splinePath == null)
		{
			return;
		}
		
		passedTime += Time.deltaTime;

		// Between the lap end and the interval end the object stays hidden; with totalTime 2 and
		// interval 3 it is hidden from 2 to 5 seconds.
		if(passedTime > totalTime && passedTime < totalTime + interval)
		{
			if(splineAnimator.enabled)
			{
				_EnableSplineAnimator(false);
			}
		}

		// Zeroing both clocks together keeps the animator's lap in step with this timer.
		if(passedTime >= totalTime + interval)
		{
			_EnableSplineAnimator(true);
				
			splineAnimator.passedTime = 0f;			
			passedTime = 0f;
		}
	}

	public Vector3 GetPathPos()
	{
		if(splinePath != null && splinePath.splineNodesArray.Count > 0)
		{
			return splinePath.splineNodesArray[0].Position;
		}
		// Fixed fallback when no path is loaded or it has no nodes.
		return new Vector3(-1000, -10000, -10000);
	}

	private void _EnableSplineAnimator(bool enabled)
	{
		if(splineAnimator != null)
		{
			splineAnimator.enabled = enabled;
			foreach (Renderer r in cachedRenderers)
			{
				r.enabled = enabled;
			}
		}
	}

	public void SetPaused(bool pause)
	{
		paused = pause;
		// Only the animator is toggled here; renderers keep their state, and Update's early return
		// freezes the hide timer.
		if(splineAnimator != null)
		{
			splineAnimator.enabled = !pause;
		}
	}

	public void SetPath(string pathResource, float speed, float offset, float interval)
	{
		this.patrolPath = pathResource;
		this.speed = speed;
		this.offset = offset;
		this.interval = interval;

		GameObject pathResourceGO = VALSANEX.ResourceMgr.SyncLoadResource(patrolPath, true, false);
		if (pathResourceGO == null)
		{
			Debug.LogError("Path Load Failed! The GameObject will not patrol along the path!");
			this.enabled = false;
			return;
		}

		pathResourceGO.transform.parent = this.transform.parent;
		
		pathResourceGO.transform.position = Vector3.zero;
		pathResourceGO.transform.rotation = Quaternion.identity;
		
		splinePath = pathResourceGO.GetComponent<Spline>();
		if(splinePath == null)
		{
			Debug.LogError(
					string.Format("Can't find SplinePath component in {0}! The GameObject will not patrol along the path!", patrolPath));
			this.enabled = false;
			return;
		}
		
		splineAnimator = gameObject.AddComponent<SplineAnimator>();
		
		if (splineAnimator != null)
		{
			splineAnimator.speed = this.speed;
			splineAnimator.offSet = offset;
			splineAnimator.spline = splinePath;
			// Speed 2 gives a lap of 0.5 seconds.
			totalTime = 1.0f / this.speed;
		}
		else
		{
			Debug.LogError(
				string.Format("Can't Add splineAnimator component on {0}! The GameObject will not patrol along the path!", patrolPath));
			this.enabled = false;
			return;
		}

		// Passing true includes inactive children, so their renderers are toggled too.
		cachedRenderers = gameObject.GetComponentsInChildren<Renderer>(true);

		// With an interval of zero the first check in Update never holds, so the object restarts
		// at the lap end without being hidden.
		this.interval = Mathf.Max(this.interval, 0);
		passedTime = 0;
	}

}
