using System;
using UnityEngine;

// Something that walks on the map and tells when it stops.
public class Unit : MonoBehaviour
{
	public event Action<Unit> OnStop;

	public UnitAppearance appearance;

	public virtual bool IsMoving
	{
		get { return false; }
	}

	// Creates an inactive copy of the prefab with the unit component, so the caller sets it up
	// before the copy wakes.
	public static T Create<T>(GameObject _prefab) where T : Unit
	{
		bool wasActive = _prefab.activeSelf;
		_prefab.SetActive(false);
		GameObject obj = Instantiate(_prefab);
		_prefab.SetActive(wasActive);
		T unit = obj.GetComponent<T>() ?? obj.AddComponent<T>();
		if (unit.appearance == null)
			unit.appearance = obj.GetComponentInChildren<UnitAppearance>(true);
		return unit;
	}

	protected void RaiseStop()
	{
		if (OnStop != null)
			OnStop(this);
	}
}
