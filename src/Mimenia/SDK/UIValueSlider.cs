/*
 * Animates an integer shown on a slider and a count text toward the latest Value. The Value setter
 * cancels any running coroutine and starts a new one from the number currently shown, so a change
 * mid-animation continues from where the display is.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK
{
	// A slider with a count: Value moves the shown value to the new one over AnimationTime; the subclass
	// decides in SetValue how a shown value looks.
	public class UIValueSlider : MonoBehaviour
	{
		public Slider slider;
		public Text countText;
		public int maxValue;
		public float AnimationTime = 0.3f;

		private int value;
		private int shown;
		private Coroutine running;

		public int Value
		{
			get { return value; }
			set
			{
				this.value = value;
				if (running != null)
					StopCoroutine(running);
				running = null;
				// An inactive component cannot run coroutines. In that case, or with a zero
				// AnimationTime or an unchanged value, the new value is shown at once.
				if (isActiveAndEnabled && AnimationTime > 0f && shown != value)
					running = StartCoroutine(Animate(shown, value));
				else
					Show(value);
			}
		}

		public void SetWithoutAnimation(int _value, int _max)
		{
			if (running != null)
				StopCoroutine(running);
			running = null;
			maxValue = _max;
			value = _value;
			Show(_value);
		}

		protected virtual void SetValue(int _value)
		{
			// 30 of 120 fills a quarter of the slider and reads "30/120"; a maxValue of 0 or less
			// leaves the slider empty.
			slider.value = maxValue > 0 ? Mathf.Clamp01((float)_value / maxValue) : 0f;
			countText.text = _value + "/" + maxValue;
		}

		private void Show(int _value)
		{
			shown = _value;
			SetValue(_value);
		}

		private IEnumerator Animate(int _from, int _to)
		{
			for (float t = 0; t < AnimationTime; t += Time.deltaTime)
			{
				Show(Mathf.RoundToInt(Mathf.Lerp(_from, _to, t / AnimationTime)));
				yield return null;
			}
			Show(_to);
			running = null;
		}
	}
}
