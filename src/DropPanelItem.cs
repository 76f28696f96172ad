/*
 * One clickable drop row: it stores a click callback, shows the item with an "x" count label, runs
 * the callback when clicked and then deactivates itself.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Skins;

public class DropPanelItem :  ItemPrefab, IPointerClickHandler
{
	Action onClick;

	void OnEnable()
	{
		PlayAnimation(true);
	}

    void OnDisable()
    {
		onClick = null;
    }

	public void Init(int id, int count, Action click)
	{
		onClick = click;
		// A count of zero or less shows no label.
		base.Init(id, count > 0 ? "x" + count : string.Empty);
	}
    public void OnPointerClick(PointerEventData eventData)
    {
        onClick.Execute();
        PlayAnimation(false);
    }

    private void PlayAnimation(bool active)
    {
        gameObject.SetActive(active);
    }
}
