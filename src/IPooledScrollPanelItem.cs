using UnityEngine;

// A row that a PooledScrollPanel reuses for whichever entry scrolls into view.
public interface IPooledScrollPanelItem
{
	GameObject gameObject { get; }

	Transform transform { get; }

	object Data { get; set; }

	void OnShow();

	void OnHide();
}
