using System;
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

// The screen overlay of the city: its camera, and the resource particles that fly from a point
// to the resource counters. A gain of coins or gems flies to its counter, which then shows the
// new count (the main interface itself refreshes the counters on load and on spending).
public class HUD : MonoBehaviour
{
	public static HUD instance;

	// Raised when a flight of particles reaches its counter: item id, count, count before.
	public static event Action<int, int, int> OnResourceParticlesArrived;

	public float ParticlesFlightTime = 0.8f;

	[Tooltip("Счётчики, к которым летят частицы")]
	[SerializeField]
	private Text coinsCounter;
	[SerializeField]
	private Text gemsCounter;

	private PlayerItems items;

	// The camera of the HUD's canvas; none for an overlay canvas, as screen-space maths expects.
	public static Camera Camera
	{
		get
		{
			Canvas canvas = instance != null ? instance.GetComponentInParent<Canvas>() : null;
			return canvas != null ? canvas.worldCamera : null;
		}
	}

	private void Awake()
	{
		instance = this;
		Player.OnLoaded += OnPlayerLoaded;
		OnResourceParticlesArrived += OnArrived;
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
		Player.OnLoaded -= OnPlayerLoaded;
		OnResourceParticlesArrived -= OnArrived;
		if (items != null)
			items.ItemUpdatedEventEnd -= OnItemEffect;
	}

	public void SetupResourceParticles(int _itemId, Vector3 _position, int _count, int _previousCount)
	{
		if (_count <= 0)
			return;
		StartCoroutine(Fly(_itemId, _count, _previousCount));
	}

	private IEnumerator Fly(int _itemId, int _count, int _previousCount)
	{
		yield return new WaitForSeconds(ParticlesFlightTime);
		if (OnResourceParticlesArrived != null)
			OnResourceParticlesArrived(_itemId, _count, _previousCount);
	}

	private void OnPlayerLoaded(Player _player, bool _isFirstLoad)
	{
		if (!_player.IsCurrent() || _player.Items == items)
			return;
		if (items != null)
			items.ItemUpdatedEventEnd -= OnItemEffect;
		items = _player.Items;
		if (items != null)
			items.ItemUpdatedEventEnd += OnItemEffect;
	}

	// A gain of a counted item flies to its counter; a hidden one shows at once, and a popup's
	// flight starts when its window closes.
	private void OnItemEffect(int _id, int _count, GameObject _target, DisplayType _display, bool _isFirstTime)
	{
		if (_count <= 0 || Counter(_id) == null)
			return;
		if (_display == DisplayType.Hidden)
			OnArrived(_id, _count, items.ItemCount(_id) - _count);
		else if (_display != DisplayType.Popup)
			SetupResourceParticles(_id, _target != null ? _target.transform.position : Vector3.zero, _count, items.ItemCount(_id) - _count);
	}

	private void OnArrived(int _id, int _count, int _previousCount)
	{
		Text counter = Counter(_id);
		if (counter != null && Player.Current != null && Player.Current.Items != null)
			counter.text = Player.Current.Items.ItemCount(_id).ToString();
	}

	private Text Counter(int _id)
	{
		if (ItemDatabase.instance == null)
			return null;
		if (_id == ItemDatabase.instance.basicCurrencyId)
			return coinsCounter;
		if (_id == ItemDatabase.instance.bankCurrencyId)
			return gemsCounter;
		return null;
	}
}
