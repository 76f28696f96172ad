/*
 * Shows an airplane's path travel: starting a path enables tilt, trail and propellers and stops
 * the idle wiggle, and finishing reverses each. Propeller spin is scaled by a tweener's value, so
 * it ramps up and down rather than jumping.
 */
using UnityEngine;
using System.Collections;

public class Airplane :Vehicle {
	/// <summary>
	/// Assigned in Awake, so the last airplane to wake is the one held.
	/// </summary>
	public static Airplane instance;

	[SerializeField]
	protected GameObject trail;

	//Propeller
	[Header("Propeller")]
	[SerializeField]
	private Transform[] propellers;
	[SerializeField]
	private ParticleSystem[] propellersParticles;
	private FloatLinearTweener propellerSpeedTweener;
	public float propellerSpeed = 900f;
	
	
	protected override void Awake() {
		base.Awake();
		instance = this;
	}

	protected override void OnDisable () {
		base.OnDisable();
	}

	protected override void PathBegin (PathData _data) {
		base.PathBegin(_data);
		ToggleTilt(true);
		trail.SetActive(true);

		TogglePropeller(true);

		ToggleWiggle(false);
	}
	protected override void PathDone (PathData _data) {
		ToggleTilt(false);
		trail.SetActive(false);

		TogglePropeller(false);

		ToggleWiggle(true);
		base.PathDone(_data);
	}

	private void OnTap() {
		if (!available)
			return;
	}

	private void SetupTweener() {
		propellerSpeedTweener = gameObject.AddComponent<FloatLinearTweener>();
		// Stops the spin coroutine only when the callback reports false.
		propellerSpeedTweener.Set(0f, 0f, 1f, 1f, 1f, null, delegate (bool direction) {
			if (!direction)
				StopCoroutine("PropellerRoutine");
		});
	}

	private void TogglePropeller(bool active) {
		if(propellerSpeedTweener == null)
			SetupTweener();

		if(active) {//Включаем
			propellersParticles[0].Play();
			propellersParticles[1].Play();
			// Stopping first keeps two spin routines from running at once and doubling the
			// rotation.
			StopCoroutine("PropellerRoutine");
			StartCoroutine("PropellerRoutine");
			propellerSpeedTweener.PlayForward();

		} else {//ВЫключаем
			propellersParticles[0].Stop();
			propellersParticles[1].Stop();
			propellerSpeedTweener.PlayReverse();
		}
	}

	private IEnumerator PropellerRoutine() {
		var prop = propellers.GetEnumerator();
		while(true) {
			while(prop.MoveNext()) {
				(prop.Current as Transform).Rotate(0f, 0f, Time.deltaTime * Mathf.Lerp(0f, propellerSpeed, propellerSpeedTweener.value));
			}
			// Rewinds the reused enumerator; otherwise MoveNext stays false after the first frame
			// and the blades stop turning.
			prop.Reset();
			yield return null;
		}
	}
}
