using System.Collections.Generic;
using UnityEngine;

// A list of rows made from one template row. getElement(i) gives row i, making rows up to it from
// the template when asked; Clear hides rows, which are kept for reuse.
public class GUIList : MonoBehaviour
{
	[SerializeField]
	private GUIItem template;

	[SerializeField]
	private Transform container;

	private readonly List<GUIItem> items = new List<GUIItem>();

	// The row the list copies; the GUI's prefab rules give it one of the class its owner expects.
	public GUIItem Template
	{
		get { return template; }
		set { template = value; }
	}

	private Transform Container
	{
		get { return container != null ? container : transform; }
	}

	// The shown rows.
	public int count
	{
		get { return items.FindAll(i => i != null && i.gameObject.activeSelf).Count; }
	}

	public IEnumerable<GUIItem> entries
	{
		get { return items.FindAll(i => i != null && i.gameObject.activeSelf); }
	}

	public GUIItem this[int _index]
	{
		get { return _index >= 0 && _index < items.Count ? items[_index] : null; }
	}

	public GUIItem getElement(int _index)
	{
		return getElement(_index, true, true);
	}

	public GUIItem getElement(int _index, bool _create)
	{
		return getElement(_index, _create, true);
	}

	// Null when the row does not exist and _create is false.
	public GUIItem getElement(int _index, bool _create, bool _show)
	{
		if (_index < 0)
			return null;
		if (_index >= items.Count)
		{
			if (!_create || template == null)
				return null;
			while (items.Count <= _index)
			{
				GUIItem item = Instantiate(template, Container, false);
				item.name = template.name + items.Count;
				item.index = items.Count;
				item.gameObject.SetActive(false);
				items.Add(item);
			}
		}
		GUIItem result = items[_index];
		if (_show)
			result.gameObject.SetActive(true);
		return result;
	}

	public void Clear()
	{
		Clear(0);
	}

	// Hides the rows from _from on.
	public void Clear(int _from)
	{
		for (int i = Mathf.Max(0, _from); i < items.Count; i++)
		{
			if (items[i] != null)
				items[i].gameObject.SetActive(false);
		}
	}

	private void Awake()
	{
		// The template is a row of the list itself when it sits under the container.
		if (template != null && template.transform.parent == Container)
			template.gameObject.SetActive(false);
	}
}
