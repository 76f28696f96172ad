using System;
using UnityEngine;
using UnityEngine.UI;

// A row of a GUIList. index is its place in the list; ShowInfo turns the row to its info side (hidden
// until then), which shows InfoText, until HideInfo (its close button).
public class GUIItem : MonoBehaviour
{
	public int index;

	[SerializeField]
	protected GameObject infoView;
	[SerializeField]
	protected Button infoCloseButton;

	private Action onInfoClosed;

	// What the info side tells of the row's subject.
	protected virtual string InfoText
	{
		get { return string.Empty; }
	}

	public virtual void ShowInfo(Action _onClosed)
	{
		if (infoView == null)
		{
			if (_onClosed != null)
				_onClosed();
			return;
		}
		onInfoClosed = _onClosed;
		Text text = infoView.GetComponent<Text>();
		if (text != null)
			text.text = InfoText;
		infoView.SetActive(true);
		if (infoCloseButton != null)
		{
			infoCloseButton.onClick.RemoveListener(HideInfo);
			infoCloseButton.onClick.AddListener(HideInfo);
		}
	}

	public virtual void HideInfo()
	{
		if (infoView != null)
			infoView.SetActive(false);
		if (infoCloseButton != null)
			infoCloseButton.onClick.RemoveListener(HideInfo);
		Action callback = onInfoClosed;
		onInfoClosed = null;
		if (callback != null)
			callback();
	}
}
