/*
 * Ties a menu's open state to its GameObject's active flag and shows or hides the shared window
 * background alongside it, passing itself as the owner.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuBase : GUIElement<MenuBase>, IDeselectHandler
{
	protected virtual void Awake () 
	{

	}
	public bool IsOpened
	{
		get { return gameObject.activeSelf; }
	}

	public virtual void Open()
	{
		MarkOpened ();

		gameObject.SetActive (true);

		Mimenia.SDK.GUI.WindowBackground.Show (true, this);
	}

	public virtual void Close()
	{
		gameObject.SetActive (false);

		Mimenia.SDK.GUI.WindowBackground.Show (false, this);

		MarkClosed ();
	}

	#region IDeselectHandler implementation

	/// <summary>
	/// Only writes a log line on deselection; nothing else happens.
	/// </summary>
	public void OnDeselect (BaseEventData eventData)
	{
		Debug.Log ("Click!!!");
	}

	#endregion

	// END CLASS ===================
}
