using System;
using Mimenia.SDK;
using UnityEngine;
using UnityEngine.EventSystems;

// A bubble that does something when tapped on the map or clicked.
public class BubbleButton : Bubble, IClickable, IPointerClickHandler
{
	protected Action onClick;

	public void OnTap()
	{
		if (onClick != null)
			onClick();
	}

	public void OnPointerClick(PointerEventData _eventData)
	{
		OnTap();
	}
}
