/*
 * Pulls the attached ParticleSystem's particles toward the nearest point on a target BoxCollider's
 * bounds. Each frame it reads the particles and keeps, per particle keyed by its random seed, a
 * start position, a goal and an elapsed timer. It evaluates one shared paused tweener at that
 * timer to get the eased position, then writes the particles back. Entries for particles that are
 * no longer returned are dropped, and all three maps are reset when the system is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Jalbelio.Base;

public class ParticleAttractor : MHBehaviour {

	public float delay;
	public BoxCollider target;
	public Ease ease;

	ParticleSystem part;
	ParticleSystem.Particle[] particles;
	Dictionary<uint, Vector3> toPositions;
	Dictionary<uint, Vector3> fromPosition;
	Dictionary<uint, float> timers;

	uint particleUUID;
	Tweener tweener;
	Vector3 tweenerValue;
	void Start () {
		base.Start ();
		part = GetComponent<ParticleSystem> ();
		// The tweener is never played; it serves as an ease evaluator whose values and position
		// are set per particle in Update.
		tweener = DOTween.To(() => {return tweenerValue;}, x => {tweenerValue = x;}, Vector3.zero, 1).Pause ();
		tweener.SetEase (ease);
		ClearMemory ();
	}

	protected void ClearMemory() {
		toPositions = new Dictionary<uint, Vector3>(part.maxParticles*2);
		fromPosition = new Dictionary<uint, Vector3>(part.maxParticles*2);
		timers = new Dictionary<uint, float>(part.maxParticles*2);
	}
	void Update () {
		if(target == null)
			return;
		particles = new ParticleSystem.Particle[part.particleCount];
		part.GetParticles(particles);
		if(particles == null || particles.Length == 0)
		{
			if(toPositions.Count > 0)
				ClearMemory ();
			return;
		}

		HashSet<uint> alive = new HashSet<uint>();
		for(int i=0; i < particles.Length; i ++){

			// Remaining lifetime counts down from startLifetime, so with a start lifetime of 5 and
			// a delay of 1, a particle is left alone until 4 seconds remain.
			if(particles[i].lifetime > particles[i].startLifetime - delay)
				continue;

			// The random seed stays fixed for a particle's life, so it serves as a key that lasts
			// across frames.
			particleUUID = particles[i].randomSeed;
			alive.Add(particleUUID);
			if(!toPositions.ContainsKey(particleUUID)){
				timers[particleUUID] = 0;
				fromPosition[particleUUID] = particles[i].position;
				toPositions[particleUUID] = target.ClosestPointOnBounds(fromPosition[particleUUID]);
			}

			timers[particleUUID] += Time.deltaTime;
			// The tween runs over the remaining startLifetime minus delay, and Goto then samples
			// the eased position at this particle's elapsed time.
			tweener.ChangeValues(fromPosition[particleUUID], toPositions[particleUUID], part.startLifetime-delay);
			tweener.Goto(timers[particleUUID]);
			particles[i].position = tweenerValue;
			if(particles[i].lifetime <= 0)
			{
				Debug.Log("FOund a particle that will soon be killed!! Sherlock be aware!");
				toPositions.Remove(particleUUID);
				fromPosition.Remove(particleUUID);
				timers.Remove(particleUUID);
			}
		}
		// Dead particles are no longer returned, so their entries are dropped here.
		foreach(uint uuid in new List<uint>(timers.Keys))
		{
			if(!alive.Contains(uuid))
			{
				toPositions.Remove(uuid);
				fromPosition.Remove(uuid);
				timers.Remove(uuid);
			}
		}

		part.SetParticles(particles, particles.Length);
	}

	void OnDestroy()
	{
		if(tweener != null)
		{
			tweener.Kill(false);
			tweener = null;
		}
	}
}
