using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK
{
	// A counter on the interface: a label showing a value, with a pulse (a short swell of the label) to draw
	// the eye. ColorTweenerOnFinished ends every pulse, so subclasses restore their colours there.
	public class ResourceIndicator : MonoBehaviour
	{
		public Text label;
		public float PulseScale = 1.2f;
		public float PulseTime = 0.3f;

		private int value;
		private Coroutine pulse;

		public int Value
		{
			get { return value; }
			set
			{
				this.value = value;
				SetValue(value);
			}
		}

		protected virtual void SetValue(int _value)
		{
			label.text = _value.ToString();
		}

		public virtual void Pulse()
		{
			Run(label != null ? label.transform : transform, PulseTime, true);
		}

		public virtual void ColorTweenerOnFinished()
		{
		}

		public virtual void FinalPulse()
		{
			FinalPulse(PulseTime);
		}

		// A pulse of the given length that ends like Pulse.
		public void FinalPulse(float _time)
		{
			Run(label != null ? label.transform : transform, _time, true);
		}

		// A pulse of the whole indicator; the label's colour is left alone.
		public void FinalPulseAnimation(float _time)
		{
			Run(transform, _time, false);
		}

		private void Run(Transform _target, float _time, bool _finish)
		{
			if (pulse != null)
				StopCoroutine(pulse);
			pulse = null;
			if (isActiveAndEnabled)
				pulse = StartCoroutine(Swell(_target, _time, _finish));
			else if (_finish)
				ColorTweenerOnFinished();
		}

		private IEnumerator Swell(Transform _target, float _time, bool _finish)
		{
			Vector3 start = Vector3.one;
			for (float t = 0; t < _time; t += Time.deltaTime)
			{
				// Up to PulseScale at half time and back.
				float k = 1f - Mathf.Abs(2f * t / _time - 1f);
				_target.localScale = start * Mathf.Lerp(1f, PulseScale, k);
				yield return null;
			}
			_target.localScale = start;
			pulse = null;
			if (_finish)
				ColorTweenerOnFinished();
		}
	}
}
