using System;
using UnityEngine;

// Moves a progress between 0 and 1 at a constant speed per second and applies
// value = Lerp(from, to, progress). onFinished gets true at the forward end, false at the start.
public class FloatLinearTweener : MonoBehaviour
{
	public float from;
	public float to = 1f;
	public float forwardSpeed = 1f;
	public float reverseSpeed = 1f;

	public Action<float> onApplyValue;
	public Action<bool> onFinished;

	private float progress;
	private int direction;

	public float value
	{
		get { return Mathf.Lerp(from, to, progress); }
	}

	public void Set(float _value, float _from, float _to, float _forwardSpeed, float _reverseSpeed, Action<float> _onUpdate, Action<bool> _onFinished = null)
	{
		from = _from;
		to = _to;
		forwardSpeed = _forwardSpeed;
		reverseSpeed = _reverseSpeed;
		onApplyValue = _onUpdate;
		onFinished = _onFinished;
		progress = Mathf.Approximately(_from, _to) ? 0f : Mathf.Clamp01(Mathf.InverseLerp(_from, _to, _value));
		direction = 0;
		Apply();
	}

	public void ResetToBeginning()
	{
		progress = 0f;
		direction = 0;
		Apply();
	}

	public void PlayForward()
	{
		direction = 1;
		enabled = true;
	}

	public void PlayReverse()
	{
		direction = -1;
		enabled = true;
	}

	private void Update()
	{
		if (direction == 0)
			return;

		float speed = direction > 0 ? forwardSpeed : reverseSpeed;
		// A speed of zero or less jumps straight to the end.
		progress = speed > 0f ? Mathf.Clamp01(progress + direction * speed * Time.deltaTime) : (direction > 0 ? 1f : 0f);
		Apply();

		if ((direction > 0 && progress >= 1f) || (direction < 0 && progress <= 0f))
		{
			bool forward = direction > 0;
			direction = 0;
			if (onFinished != null)
				onFinished(forward);
		}
	}

	private void Apply()
	{
		if (onApplyValue != null)
			onApplyValue(value);
	}
}
