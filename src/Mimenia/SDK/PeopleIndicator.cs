/*
 * Tints a Graphic with the given colour, which fades back to its own over Duration seconds; a new
 * flash replaces the running one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK
{
	// Flashes the population counter: its graphic turns to the given colour and fades back to its own.
	public class PeopleIndicator : MonoBehaviour
	{
		public Graphic Target;
		public float Duration = 0.5f;

		private Color original;
		private Coroutine flash;

		public void StartTween(Color _color)
		{
			var graphic = Target != null ? Target : GetComponent<Graphic>();
			if (graphic == null)
				return;
			// Keeps the colour captured before the first flash, because mid-flash the graphic
			// shows a blend.
			if (flash != null)
				StopCoroutine(flash);
			else
				original = graphic.color;
			flash = null;
			// Coroutines cannot start on an inactive object.
			if (isActiveAndEnabled)
				flash = StartCoroutine(Flash(graphic, _color));
		}

		private IEnumerator Flash(Graphic _graphic, Color _color)
		{
			for (float t = 0; t < Duration; t += Time.deltaTime)
			{
				// With Duration 0.5, the colour is halfway back after 0.25 s.
				_graphic.color = Color.Lerp(_color, original, t / Duration);
				yield return null;
			}
			_graphic.color = original;
			flash = null;
		}
	}
}
