/*
 * Wraps a string and caches its Animator hash, recomputing it lazily once Value has been replaced.
 */
using System;
using UnityEngine;

// A name with its Animator hash, computed once.
[Serializable]
public class StringHashed
{
	public string Value;

	[NonSerialized]
	private int hash;
	[NonSerialized]
	private string hashed;

	public StringHashed(string _value)
	{
		Value = _value;
	}

	public int Hash
	{
		get
		{
			// This is a reference check, so any new string object rehashes. A null Value at first
			// matches the null hashed, so 0 comes back without hashing.
			if (!ReferenceEquals(hashed, Value))
			{
				hash = Animator.StringToHash(Value ?? string.Empty);
				hashed = Value;
			}
			return hash;
		}
	}

	public override string ToString()
	{
		return Value;
	}

	public static implicit operator StringHashed(string _value)
	{
		return new StringHashed(_value);
	}

	public static implicit operator string(StringHashed _value)
	{
		return _value != null ? _value.Value : null;
	}
}
