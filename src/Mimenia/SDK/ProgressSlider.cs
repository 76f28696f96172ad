using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK
{
	// A progress bar with a "done/required" count; CalcCorotuineProgress fills the bar to the new share.
	public class ProgressSlider : MonoBehaviour
	{
		public Slider slider;
		public Text count;
		public float FillTime = 0.5f;

		public IEnumerator CalcCorotuineProgress(int _progress, int _required)
		{
			count.text = _progress + "/" + _required;
			float from = slider.value;
			float to = _required > 0 ? Mathf.Clamp01((float)_progress / _required) : 1f;
			for (float t = 0; t < FillTime; t += Time.deltaTime)
			{
				slider.value = Mathf.Lerp(from, to, t / FillTime);
				yield return null;
			}
			slider.value = to;
		}
	}
}
