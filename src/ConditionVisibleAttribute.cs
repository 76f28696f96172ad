using System;
using UnityEngine;

// Shows a field in the inspector only while the named field holds the given value.
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ConditionVisibleAttribute : PropertyAttribute
{
	public readonly string Field;
	public readonly string Value;

	public ConditionVisibleAttribute(string _field, string _value)
	{
		Field = _field;
		Value = _value;
	}
}
