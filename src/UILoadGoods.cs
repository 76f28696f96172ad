using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

// Chooses how many units of a stored good go into a festival export box. Opened from storage
// for a new good, or from the box itself (_inBox) to change or take out what it holds.
public class UILoadGoods : WindowBase
{
	[SerializeField] private Image icon;
	[SerializeField] private Text countText;
	[SerializeField] private Button plusButton;
	[SerializeField] private Button minusButton;
	[SerializeField] private Button okButton;
	[SerializeField] private Button closeButton;

	private Item item;
	private int box = -1;
	private int count;
	private int max;

	public static void Show(Item _item, int _box, bool _inBox = false)
	{
		if (_item == null || _box < 0)
			return;
		UILoadGoods window = GUIManager.Instance.GetWindow<UILoadGoods>();
		window.Set(_item, _box, _inBox);
		window.Open();
	}

	private void Set(Item _item, int _box, bool _inBox)
	{
		item = _item;
		box = _box;
		int owned = Player.Current.Items.ItemCount(_item.id);
		// Units already put in the other boxes are not free to load again.
		int elsewhere = UINewFestivalInterface.Instance != null ? UINewFestivalInterface.Instance.ItemInListCount(_item) : 0;
		if (_inBox)
			elsewhere -= (int)_item.Count;
		max = Mathf.Max(0, owned - elsewhere);
		count = Mathf.Clamp((int)_item.Count, _inBox ? 0 : 1, max);
		Refresh();
	}

	public override void OnOpen()
	{
		plusButton.onClick.AddListener(() => Change(1));
		minusButton.onClick.AddListener(() => Change(-1));
		okButton.onClick.AddListener(Load);
		closeButton.onClick.AddListener(Close);
		base.OnOpen();
	}

	public override void OnClose()
	{
		plusButton.onClick.RemoveAllListeners();
		minusButton.onClick.RemoveAllListeners();
		okButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
		base.OnClose();
	}

	private void Change(int _delta)
	{
		count = Mathf.Clamp(count + _delta, 0, max);
		Refresh();
	}

	private void Refresh()
	{
		if (item == null)
			return;
		if (item.Data != null)
			icon.sprite = item.Data.icon;
		countText.text = count + "/" + max;
		plusButton.interactable = count < max;
		minusButton.interactable = count > 0;
	}

	// Zero units empty the box.
	private void Load()
	{
		if (item != null && UINewFestivalInterface.Instance != null)
		{
			WindowBase.Close<UINewStorage>();
			// AddItem reopens the festival window, whose opening refreshes its slots.
			WindowBase.Close<UINewFestivalInterface>();
			UINewFestivalInterface.Instance.AddItem(count > 0 ? new Item(item.id, count) : null, box);
		}
		Close();
	}
}
