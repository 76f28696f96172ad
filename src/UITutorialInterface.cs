/*
 * Runs one tutorial popup that shows a text, an optional Next button and an animated unit copied
 * from the world into the UI. Static Show, Hide and IsOpen reach the window through GUIManager.
 * Closing is put off two frames through TryClose, and a Show or OnOpen in that gap cancels it, so
 * back-to-back steps keep the window up. Each step's OnNext callback runs once when the step ends,
 * by Next, by closing or by a newer Show.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class UITutorialInterface : WindowBase
{
	public enum TutorialPosition
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	[SerializeField]
	private Button nextButton;

	[SerializeField]
	private Text text;

	[SerializeField]
	private GameObject defaultMob;

	[SerializeField]
	private float animDelay = 8f;

	private static UITutorialInterface instance;

	/// <summary>
	/// True for one frame after Show, so a weak Hide in that frame leaves the new step up.
	/// </summary>
	private bool justShown;

	private System.Collections.Generic.List<GameObject> allMobs = new System.Collections.Generic.List<GameObject>();

	private Coroutine CloseRoutine;

	private event Action OnNext;

	public static Button NextButton
	{
		get
		{
			return instance.nextButton;
		}
	}

	public static System.Action<WindowBase> onTutorialOpen;

	public static System.Action<WindowBase> onTutorialClose;

	public GameObject mobParent;


	/// <summary>
	/// The two-frame wait gives a following Show time to call CloseCancel; clearing the handle at
	/// the end lets TryClose schedule again.
	/// </summary>
	private System.Collections.IEnumerator TimeoutClose()
	{
		yield return null;
		yield return null;
		this.Close(true);
		OnNext.Execute();
		OnNext = null;
		CloseRoutine = null;
	}

	private System.Collections.IEnumerator JustShownRoutine()
	{
		justShown = true;
		yield return null;
		justShown = false;
	}

	protected override bool TryClose()
	{
		// Returning false holds off the base close, and CloseRoutine keeps at most one timed close
		// pending.
		if (IsOpened && base.gameObject.activeSelf && CloseRoutine == null)
		{
			CloseRoutine = StartCoroutine(TimeoutClose());
		}
		return false;
	}

	private void CloseCancel()
	{
		if (CloseRoutine != null)
		{
			StopCoroutine(CloseRoutine);
			CloseRoutine = null;
		}
	}

	private void NextStep()
	{
		Close();
		OnNext.Execute();
		// Clearing after running keeps a later close from running the same callback again.
		OnNext = null;
	}

	protected override void Awake()
	{
		instance = this;
		Settings = WindowSettings.Popup;
		nextButton.onClick.AddListener(NextStep);
	}

	public override void OnOpen()
	{
		CloseCancel();
		onTutorialOpen.Execute(this);
		GameCamera.Allow(this, GameCamera.Restrictions.None, null, nextButton.gameObject);
	}

	public override void OnClose()
	{
		GameCamera.OnClick -= OnClick;
		// A callback still pending runs on close, so a step ended by a click or by another window
		// still advances.
		OnNext.Execute();
		OnNext = null;
		onTutorialClose.Execute(this);
		GameCamera.Disallow(this);
	}

	private void OnClick(Transform _transform)
	{
		Close();
	}

	public static void Show(string _text, [CanBeNull] Action _onNext, TutorialPosition _position = TutorialPosition.TopLeft, bool _forceButton = false, GameObject mob = null, bool _closeOnAnyClick = false)
	{
		UITutorialInterface window = GUIManager.Instance.GetWindow<UITutorialInterface>();
		window.text.text = _text;
		// The previous step's callback runs before it is replaced, so a step cut short by a new
		// Show is not skipped.
		window.OnNext.Execute();
		window.OnNext = _onNext;
		window.nextButton.gameObject.SetActive(_onNext != null);
		// Removing first keeps at most one subscription; a game-camera click closes the step when
		// a button is forced with no callback, or when closeOnAnyClick is set.
		GameCamera.OnClick -= window.OnClick;
		if (_onNext == null && _forceButton || _closeOnAnyClick)
		{
			GameCamera.OnClick += window.OnClick;
		}
		window.CloseCancel();
		if (!window.IsOpened)
		{
			window.Open();
		}
		// The mob first: its animation start stops every coroutine, the just-shown one too.
		window.ShowMob(mob);
		if (window.gameObject.activeSelf)
		{
			window.StartCoroutine(window.JustShownRoutine());
		}
		// When a main window opens it closes the tutorial, and the handler then unsubscribes
		// itself.
		GUIElement<WindowBase>.OnOpened += OnAnyWindowOpened;
	}

	private static void OnAnyWindowOpened(WindowBase windowBase)
	{
		// Secondary and no-close-all windows open over the tutorial without closing it.
		if (windowBase.Settings.CheckFlag(WindowSettings.Secondary) || windowBase.Settings.CheckFlag(WindowSettings.NoCloseallOnOpen))
		{
			return;
		}
		WindowBase.Close<UITutorialInterface>();
		GUIElement<WindowBase>.OnOpened -= OnAnyWindowOpened;
	}

	public static void Hide(bool _weak = false)
	{
		UITutorialInterface window = GUIManager.Instance.GetWindow<UITutorialInterface>();
		if (window.IsOpened && (!_weak || !window.justShown))
		{
			window.Close();
		}
	}

	public static bool IsOpen()
	{
		UITutorialInterface window = GUIManager.Instance.GetWindow<UITutorialInterface>();
		// A window still active but in its closing phase counts as closed.
		return window.gameObject.activeSelf && !window.isClosing;
	}

	public void ShowMob(GameObject entityCustomer)
	{
		if (entityCustomer == null)
		{
			entityCustomer = defaultMob;
		}
		StopAllCoroutines();
		ShowMobsPrefab(entityCustomer);
	}

	private void HideMobsPrefabs()
	{
		foreach (GameObject mob in allMobs)
		{
			mob.SetActive(false);
		}
	}

	private void ShowMobsPrefab(GameObject prefab)
	{
		HideMobsPrefabs();
		foreach (GameObject mob in allMobs)
		{
			// Copies carry the prefab's name, so asking again for the same prefab reactivates the
			// hidden copy instead of instantiating another.
			if (mob.name == prefab.name)
			{
				mob.gameObject.SetActive(true);
				StartClickerAnim(mob);
				return;
			}
		}
		SetMobsPrefab(prefab);
	}

	/// <summary>
	/// Builds a UI copy of a world unit: gameplay, billboard and click components are switched off,
	/// and the whole hierarchy is moved to the UI layer so the UI camera draws it.
	/// </summary>
	private void SetMobsPrefab(GameObject prefab)
	{
		GameObject mob = Instantiate(prefab);
		// Unity adds a clone suffix to instantiated names; restoring the prefab name is what the
		// lookup above matches.
		mob.name = prefab.name;
		allMobs.Add(mob);
		UnitAppearance appearance = mob.GetComponent<UnitAppearance>();
		if (appearance != null)
		{
			appearance.enabled = false;
		}
		Billboard billboard = mob.GetComponent<Billboard>();
		if (billboard != null)
		{
			billboard.enabled = false;
		}
		YardUnit yardUnit = mob.GetComponent<YardUnit>();
		if (yardUnit != null)
		{
			yardUnit.enabled = false;
		}
		BoxCollider boxCollider = mob.GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			boxCollider.enabled = false;
		}
		ClickerObject clickerObject = mob.GetComponent<ClickerObject>();
		if (clickerObject != null)
		{
			clickerObject.enabled = false;
		}
		mob.layer = LayersManager.uiLayer;
		mob.transform.SetParent(mobParent.transform);
		// Inactive children are included so hidden parts also move to the UI layer.
		Transform[] children = mob.GetComponentsInChildren<Transform>(true);
		mob.layer = LayersManager.uiLayer;
		UnityEngine.Rendering.SortingGroup sortingGroup = mob.GetComponentInChildren<UnityEngine.Rendering.SortingGroup>();
		if (sortingGroup != null)
		{
			sortingGroup.sortingOrder = 1;
		}
		foreach (Transform child in children)
		{
			child.gameObject.layer = LayersManager.uiLayer;
			// A SortingGroup orders the whole unit; without one, each sprite goes to the Overlay
			// sorting layer instead.
			if (sortingGroup == null)
			{
				SpriteRenderer sprite = child.GetComponent<SpriteRenderer>();
				if (sprite != null)
				{
					sprite.sortingLayerName = "Overlay";
				}
			}
		}
		mob.SetActive(false);
		mob.transform.SetParent(mobParent.transform);
		mob.transform.localPosition = Vector3.zero;
		mob.transform.localScale = Vector3.one;
		mob.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
		mob.SetActive(true);
		allMobs.Add(mob);
		StartClickerAnim(mob);
	}

	private void StartClickerAnim(GameObject clicker)
	{
		StopAllCoroutines();
		System.Collections.Generic.List<StringHashed> idleStates = new System.Collections.Generic.List<StringHashed>();
		UnitAppearance appearance = clicker.GetComponent<UnitAppearance>();
		if (appearance != null)
		{
			idleStates = appearance.IdleAnimationStates;
		}
		Animator animator = clicker.GetComponent<Animator>() ?? clicker.GetComponentInChildren<Animator>();
		// Without a UnitAppearance there are no idle states to play.
		if (animator != null && appearance != null)
		{
			StartAnim(animator, appearance);
		}
		SkeletonAnimation spine = clicker.GetComponent<SkeletonAnimation>();
		// With both an Animator and a Spine skeleton, StartAnim must come first, since its
		// StopAllCoroutines would otherwise end the Spine loop.
		if (spine != null && appearance != null)
		{
			StartCoroutine(UpdateClickerAnimation(spine, idleStates));
		}
	}

	private void StartAnim(Animator anim, UnitAppearance _unit)
	{
		StopAllCoroutines();
		StartCoroutine(UpdateAnimation(anim, _unit.IdleAnimationStates));
	}

	private System.Collections.IEnumerator UpdateAnimation(Animator mobAnimator, System.Collections.Generic.List<StringHashed> _animations)
	{
		while (true)
		{
			StringHashed animation = _animations.GetRandom();
			mobAnimator.Play(animation.Hash);
			yield return null;
			// The frame wait lets the Animator report the new state; a 2 s clip at 0.02 s per
			// frame then waits 1.98 s before the next random pick.
			yield return new WaitForSeconds(mobAnimator.GetCurrentAnimatorStateInfo(0).length - Time.deltaTime);
		}
	}

	private System.Collections.IEnumerator UpdateClickerAnimation(SkeletonAnimation spine, System.Collections.Generic.List<StringHashed> idleAnimationStates)
	{
		while (true)
		{
			// Range with int bounds excludes the top, so the index runs from 0 to Count-1; each
			// idle plays for 1.5 s, then "stay_wait" holds for animDelay, 8 s by default.
			spine.AnimationName = idleAnimationStates[UnityEngine.Random.Range(0, idleAnimationStates.Count)];
			yield return new WaitForSeconds(1.5f);
			spine.AnimationName = "stay_wait";
			yield return new WaitForSeconds(animDelay);
		}
	}
}
