/*
 * Keeps a static list of enabled targets, adding each on enable and removing it on disable, and
 * raises matching static events so listeners learn when a target appears or goes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// A named object that tutorials can point at while it is enabled.
public class DynamicTarget : MonoBehaviour
{
	public static event Action<DynamicTarget> OnEnabled;
	public static event Action<DynamicTarget> OnDisabled;

	private static readonly List<DynamicTarget> active = new List<DynamicTarget>();

	public StringHashed Name = "";

	public static List<DynamicTarget> Find(StringHashed _name)
	{
		string name = _name;
		// Matches on the string value, so several enabled targets may share a name and all of them
		// are returned.
		return active.FindAll(t => t != null && t.Name != null && t.Name.Value == name);
	}

	private void OnEnable()
	{
		if (!active.Contains(this))
			active.Add(this);
		if (OnEnabled != null)
			OnEnabled(this);
	}

	private void OnDisable()
	{
		active.Remove(this);
		if (OnDisabled != null)
			OnDisabled(this);
	}
}
