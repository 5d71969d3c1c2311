/*
 * Stops a GameObject's child particle systems and then, once none of them has particles left,
 * either destroys the whole object or removes this component and deactivates the object. The
 * static Destroy and Hide calls attach or reuse the component, set its flags and start time, and
 * may run the first check at once. After that, Update polls every frame until the delay has passed
 * and the systems have drained.
 */
using UnityEngine;

public class ParticleControl : MonoBehaviour
{
	
	public static bool UseControl = true;	//for debug
	private ParticleSystem[] _CachedSystem;

	private ParticleSystem[] systems
	{
		get
		{
			if (_CachedSystem == null)
			{
				// Filled on first access only, so child systems added after that are never seen.
				_CachedSystem = GetComponentsInChildren<ParticleSystem>();
			}
			return _CachedSystem;
		}
	}

	bool need_destroy = false;
	bool need_stop_emitting = false;
	bool emitting_stopped = false;
	
	float enable_time = 0f;
	
	void Update()
	{
		// enable_time is the request time plus its delay, so a delay of 2 requested at time 10
		// does nothing until time 12.
		if (enable_time > Time.time) {
			return;
		}
		
		StopEmitting ();
	}
	
	void StopEmitting()
	{
		if (need_stop_emitting)
		{
			// The stop calls run once per request; later frames only re-check the particle counts.
			if (!emitting_stopped)
			{
				emitting_stopped = true;
				for(var i=0;i<systems.Length;i++)
				{
					bool have_alive_particle = false;
					// At most 10 particles are sampled. If one of them has more than 5 seconds
					// left, its system is stopped and cleared; otherwise the remaining particles
					// are left to die out.
					ParticleSystem.Particle[] particles = new ParticleSystem.Particle[10]; //GetParticles won't get all particles, but we use this method to speed up when no alive particles
					var count = systems[i].GetParticles(particles);
					for (var j=0;j<count;j++) {
						var p = particles[j];
						if (p.remainingLifetime > 5) {
							have_alive_particle = true;
						}
					}
					if (have_alive_particle) {
						systems[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
					} else {
						systems[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
					}
				}
			}

			for (var i=0; i<systems.Length; i++)
			{
				if (systems[i].particleCount > 0)
				{
					// Any live particle puts cleanup off to a later Update.
					return;
				}
			}

			if (need_destroy) {
				Object.Destroy(gameObject);
			} else {
				// Only this component goes, so a later Hide or Destroy adds a fresh one.
				Destroy(this);
				gameObject.SetActive(false);
			}
		}
	}

	/**
	 * delay_time 延迟时间 单位秒
	 * **/
	public static bool Destroy(GameObject go, float delay_time = 0f)
	{
		if (!UseControl) {
			return false;
		}
		
		var control = go.GetComponent<ParticleControl>();
		if (control == null)
		{
			control = go.AddComponent<ParticleControl>();
		}
		control.need_destroy = true;
		control.need_stop_emitting = true;
		control.emitting_stopped = false;
		control.enable_time = Time.time + delay_time;
		
		// With no delay, the first check runs now, and an object with no particles goes at once.
		if (delay_time == 0f) {
			control.StopEmitting();
		}
		
		return true;
	}

	/**
	 * delay_time 延迟时间 单位秒
	 * **/
	public static bool Hide(GameObject go, float delay_time = 0f)
	{
		if (!UseControl) {
			return false;
		}
		
		var control = go.GetComponent<ParticleControl>();
		if (control == null)
		{
			control = go.AddComponent<ParticleControl>();
		}
		control.need_destroy = false;
		control.need_stop_emitting = true;
		control.emitting_stopped = false;
		control.enable_time = Time.time + delay_time;
		
		if (delay_time == 0f) {
			control.StopEmitting();
		}
		
		return true;
	}
}
