/*
 * Holds one group's bubbles, lets callers pick out those of a single bubble type, and hides the
 * group through Bubbles.Hide.
 */
using System.Collections.Generic;
using UnityEngine;

// The bubbles shown together over one object.
public class BubbleGroup : MonoBehaviour
{
	public Bubble[] bubbles = new Bubble[0];

	public List<T> GetBubbles<T>() where T : Bubble
	{
		List<T> result = new List<T>();
		if (bubbles == null)
			return result;
		foreach (Bubble bubble in bubbles)
		{
			// Null slots and bubbles of other types fail the cast and are skipped.
			T typed = bubble as T;
			if (typed != null)
				result.Add(typed);
		}
		return result;
	}

	public void Hide(float _time)
	{
		Bubbles.Hide(this, _time);
	}
}
