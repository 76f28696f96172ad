/*
 * Each function returns _start at progress 0 and _end at progress 1. The EaseFunction delegate
 * lets callers such as FloatingGUI pass a curve in.
 */
using UnityEngine;

// Penner easing: each function maps progress _value (0..1) to a value between _start and _end.
public static class Easing
{
	public delegate float EaseFunction(float _start, float _end, float _value);

	public static float easeInSine(float _start, float _end, float _value)
	{
		float change = _end - _start;
		return -change * Mathf.Cos(_value * (Mathf.PI * 0.5f)) + change + _start;
	}

	public static float easeOutSine(float _start, float _end, float _value)
	{
		return (_end - _start) * Mathf.Sin(_value * (Mathf.PI * 0.5f)) + _start;
	}

	public static float easeInOutSine(float _start, float _end, float _value)
	{
		return -(_end - _start) * 0.5f * (Mathf.Cos(Mathf.PI * _value) - 1f) + _start;
	}

	public static float easeInOutExpo(float _start, float _end, float _value)
	{
		float change = _end - _start;
		// The ends are returned exactly because the exponential formulas only come near them; at 0
		// the formula alone would give about 0.0005 of the change.
		if (_value <= 0f)
			return _start;
		if (_value >= 1f)
			return _end;
		_value *= 2f;
		if (_value < 1f)
			return change * 0.5f * Mathf.Pow(2f, 10f * (_value - 1f)) + _start;
		return change * 0.5f * (-Mathf.Pow(2f, -10f * (_value - 1f)) + 2f) + _start;
	}

	public static float easeInOutBack(float _start, float _end, float _value)
	{
		// s sets how far the curve dips below _start early on and passes _end late before
		// settling.
		float s = 1.70158f * 1.525f;
		float change = _end - _start;
		_value *= 2f;
		if (_value < 1f)
			return change * 0.5f * (_value * _value * ((s + 1f) * _value - s)) + _start;
		_value -= 2f;
		return change * 0.5f * (_value * _value * ((s + 1f) * _value + s) + 2f) + _start;
	}
}
