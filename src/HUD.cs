using System;
using System.Collections;
using UnityEngine;

// The screen overlay of the city: its camera, and the resource particles that fly from a point
// to the resource counters.
public class HUD : MonoBehaviour
{
	public static HUD instance;

	// Raised when a flight of particles reaches its counter: item id, count, count before.
	public static event Action<int, int, int> OnResourceParticlesArrived;

	public float ParticlesFlightTime = 0.8f;

	// The camera of the HUD's canvas; none for an overlay canvas, as screen-space maths expects.
	public static Camera Camera
	{
		get
		{
			Canvas canvas = instance != null ? instance.GetComponentInParent<Canvas>() : null;
			return canvas != null ? canvas.worldCamera : null;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void SetupResourceParticles(int _itemId, Vector3 _position, int _count, int _previousCount)
	{
		if (_count <= 0)
			return;
		StartCoroutine(Fly(_itemId, _count, _previousCount));
	}

	private IEnumerator Fly(int _itemId, int _count, int _previousCount)
	{
		yield return new WaitForSeconds(ParticlesFlightTime);
		if (OnResourceParticlesArrived != null)
			OnResourceParticlesArrived(_itemId, _count, _previousCount);
	}
}
