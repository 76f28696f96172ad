using UnityEngine;

// Base of the small pickups on the map, with the puff shown where something appears or vanishes.
public abstract class ClickerObjectBase : MonoBehaviour
{
	public const float PuffLifetime = 1f;

	public static void PlayPuff(Vector3 _position)
	{
		GameObject prefab = ClickerManager.Instance != null ? ClickerManager.Instance.PuffPrefab : null;
		if (prefab == null)
			return;
		GameObject puff = Instantiate(prefab, _position, Quaternion.identity);
		puff.SetActive(true);
		ParticleSystem particles = puff.GetComponentInChildren<ParticleSystem>();
		if (particles != null)
			particles.Play();
		Destroy(puff, PuffLifetime);
	}
}
