/*
 * An item icon that pulses when pressed and, on release, can open a hint window for the item or,
 * when isItem is false, for an entity with the same id. The Init overloads set the id, icon and
 * counter; the hint opens only while showHint is set.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickableItemPrefab : ItemPrefab, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
	protected TweenScale iconScaleTweener;

	protected int myId;

	[SerializeField]
	protected bool showHint;

	protected bool isItem = true;

	public int ItemId
	{
		get
		{
			return myId;
		}
	}

	protected void MaximazeIcon()
	{
		iconScaleTweener.method = UITweener.Method.EaseInOut;
		iconScaleTweener.from = Vector3.one;
		iconScaleTweener.to = Vector3.one * 1.3f;
		iconScaleTweener.duration = 0.15f;
		// Each press replaces the finish callbacks: after growing from 1 to 1.3 in 0.15 s, the
		// tween is set to run from 1.3 back to 1 and played again.
		iconScaleTweener.onFinished = new List<EventDelegate>
		{
			new EventDelegate(delegate
			{
				iconScaleTweener.from = Vector3.one * 1.3f;
				iconScaleTweener.to = Vector3.one * 1f;
				iconScaleTweener.PlayForward();
			})
		};
		iconScaleTweener.ResetToBeginning();
		iconScaleTweener.PlayForward();
	}

	protected void MinIcon()
	{
		image.transform.localScale = Vector3.one;
	}

	public virtual void Init(int id, int count, int need, bool _showHint = false)
	{
		myId = id;
		showHint = _showHint;
		image.sprite = ItemDatabase.instance[id].icon;
		countText.text = $"{count}/{need}";
		// Meeting the need counts as good: 3/3 is good, 2/3 is bad.
		if (count >= need)
		{
			countText.color = GoodColor;
		}
		else
		{
			countText.color = BadColor;
		}
	}

	public override void Init(int id, string count)
	{
		base.Init(id, count);
		// The string-count form always turns the hint on.
		showHint = true;
		myId = id;
	}

	public virtual void OnPointerDown(PointerEventData eventData)
	{
		MaximazeIcon();
	}

	public virtual void OnPointerUp(PointerEventData eventData)
	{
		ShowHint();
	}

	protected virtual void ShowHint()
	{
		if (showHint)
		{
			if (isItem)
			{
				GUIManager.Instance.GetWindow<UIItemHInt>().Init(new Item(myId, 0));
			}
			else
			{
				GUIManager.Instance.GetWindow<UIItemHInt>().Init(EntityDatabase.instance[myId]);
			}
		}
	}
}
