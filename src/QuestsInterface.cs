/*
 * Shows one quest's details in a window: its title, its description, one row per objective across
 * all stages, the rewards of the active stage, and the quest giver's model playing idle
 * animations. Show opens the shared window and calls LoadData, which restarts the filling
 * coroutine and picks the giver model. The take-reward button is rebound on each load and unbound
 * on close. Pressing it closes the window, and it claims the reward only when every objective is
 * complete and skipping was allowed. Giver models are instantiated once, kept under mobParent and
 * found again by name on later shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class QuestsInterface : WindowBase
{
	[SerializeField] private Text titleText;
	[SerializeField] private Text descriptionText;
	[SerializeField] private GUIList rewardsItem;
	[SerializeField] private GUIList questItem;
	[SerializeField] private Button takeRewardButton;

	private static QuestsInterface _wnd;

	private QuestActionsOrder _questActionsOrder;

	[SerializeField] private GameObject defaultMob;
	public GameObject mobParent;

	private Coroutine animationRoutine;

	private bool _isSkip = true;

	[SerializeField]
	private float animDelay = 8f;

	private readonly List<GameObject> allMobs = new List<GameObject>();


	public override void OnOpen()
	{
		GameCamera.instance.StopFollow();
		GameCamera.UpdateRestrictions();
		base.OnOpen();
	}

	public override void OnClose()
	{
		takeRewardButton.onClick.RemoveAllListeners();
		base.OnClose();
	}

	/// <summary>
	/// Returns without opening when there is no order or the order has no owning quest, since
	/// loading reads OwnerQuest; data loads only if Open left the window open.
	/// </summary>
	internal static void Show(QuestActionsOrder _questActionsOrder, bool isSkip = true)
	{
		if (_questActionsOrder == null || _questActionsOrder.OwnerQuest == null)
		{
			return;
		}
		_wnd = GUIManager.Instance.GetWindow<QuestsInterface>();
		_wnd.Open();
		if (_wnd.IsOpened)
		{
			_wnd.LoadData(_questActionsOrder, isSkip);
		}
	}

	/// <summary>
	/// Runs as a coroutine: the header first, then one objective row per frame, then the button,
	/// and the rewards one frame later. The counter i runs across all stages, so every stage
	/// appends to the same row list.
	/// </summary>
	private IEnumerator IenumeratorLoad(QuestActionsOrder questActionsOrder)
	{
		_questActionsOrder = questActionsOrder;
		var questData = _questActionsOrder.OwnerQuest;
		titleText.text = questData.Title;
		descriptionText.text = questData.Description;
		yield return null;

		var i = 0;
		questItem.Clear();
		var stages = _questActionsOrder.Acts;
		var allDone = true;
		var skipPrice = 0;
		var skipList = new List<QuestActions.Objective>();
		foreach (var stage in stages)
		{
			var objectives = stage.GetObjectives();
			foreach (var obj in objectives)
			{
				((QuestLine)questItem.getElement(i++)).Init(obj);
				if (!obj.IsComplete)
				{
					allDone = false;
					skipList.Add(obj);
					skipPrice += obj.ScalePrice(3);
				}
				yield return null;
			}
		}

		// allDone stays true when there are no objectives at all, so an empty order still shows
		// the take-reward label.
		takeRewardButton.GetComponentInChildren<Text>().text = allDone ? Language.Get("take_reward") : "Ok";
		takeRewardButton.onClick.AddListener(() =>
		{
			Close();
			// With isSkip false the button only closes the window, even when every objective is
			// done.
			if (_isSkip && allDone)
			{
				GetReward();
			}
		});

		yield return null;
		// Rewards come from the active stage only, not from every stage listed above.
		SetRewardItems(questActionsOrder.Active.GetReward());
	}


	private void LoadData(QuestActionsOrder questActionsOrder, bool isSkip)
	{
		// Also ends the running idle animation loop; ShowMob below starts a fresh one for the new
		// giver.
		StopAllCoroutines();
		// A listener of an earlier Show would take the reward with that quest's allDone.
		takeRewardButton.onClick.RemoveAllListeners();
		_isSkip = isSkip;
		StartCoroutine(IenumeratorLoad(questActionsOrder));
		ShowMob(questActionsOrder.OwnerQuest.GiverPrefab);
	}

	private void SetRewardItems(IList<Mimenia.SDK.Items.Item> items)
	{
		var i = 0;
		rewardsItem.Clear();
		// Each item fills the next pooled element with its id and its count as text.
		var e = items.GetEnumerator();
		while (e.MoveNext())
		{
			(rewardsItem.getElement(i++) as ItemPrefab).Init(e.Current.id, e.Current.Count.ToString());
		}
	}

	private void GetReward()
	{
		Mimenia.SDK.Player.Current.Quests.GetReward(_questActionsOrder);
	}

	#region Mobs

	public void ShowMob(GameObject entityCustomer)
	{
		// A quest without a giver prefab shows defaultMob instead.
		if (entityCustomer == null)
		{
			entityCustomer = defaultMob;
		}
		ShowMobsPrefab(entityCustomer);

	}

	private void HideMobsPrefabs()
	{
		foreach (var mob in allMobs)
		{
			mob.SetActive(false);
		}
	}

	private void SetMob(GameObject mob)
	{
		defaultMob = mob;
	}


	/// <summary>
	/// Hides every cached model, then reactivates the first whose name contains the prefab's name
	/// or is contained in it. For example, prefab "Farmer" matches a cached "FarmerOld". A new copy
	/// is instantiated only when nothing matches; clone names lose "(Clone)" so later matches work.
	/// </summary>
	private void ShowMobsPrefab(GameObject prefab)
	{
		HideMobsPrefabs();
		foreach (var mob in allMobs)
		{
			if (prefab.name.Contains(mob.name) || mob.name.Contains(prefab.name))
			{
				mob.gameObject.SetActive(true);
				StartClickerAnim(mob);
				return;
			}
		}

		SetMobsPrefab(prefab);
	}

	private void SetMobsPrefab(GameObject prefab)
	{
		// The copy has its world behaviours (appearance, billboard, yard unit, box collider,
		// clicker) disabled so it stays a still display inside the window.
		GameObject mob = Instantiate(prefab);
		mob.name = mob.name.Replace("(Clone)", string.Empty);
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

		// The UI layer is set on the root and every child so the UI camera draws it.
		mob.gameObject.layer = LayersManager.uiLayer;
		mob.transform.SetParent(mobParent.transform);

		Transform[] all = mob.GetComponentsInChildren<Transform>(true);
		mob.layer = LayersManager.uiLayer;

		// With a SortingGroup, setting its order covers its children; without one, each
		// SpriteRenderer is moved to the "Overlay" sorting layer instead.
		var sortingGroup = mob.GetComponentInChildren<UnityEngine.Rendering.SortingGroup>();
		if (sortingGroup != null)
		{
			sortingGroup.sortingOrder = 1;
		}

		foreach (Transform child in all)
		{
			child.gameObject.layer = LayersManager.uiLayer;

			if (sortingGroup == null)
			{
				SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
				if (spriteRenderer != null)
				{
					spriteRenderer.sortingLayerName = "Overlay";
				}
			}
		}

		// The model is deactivated while it is re-parented and reset to the local origin at unit
		// scale, then shown again.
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
		// Ends the earlier idle loop so only one model animates at a time.
		this.StopCoroutine(ref animationRoutine);

		var mobAnimStates = new List<StringHashed>();
		UnitAppearance appearance = clicker.GetComponent<UnitAppearance>();
		if (appearance != null)
		{
			mobAnimStates = appearance.IdleAnimationStates;
		}

		// The Animator is taken from the root, or else from a child. When both an Animator and a
		// spine component exist, animationRoutine ends up holding only the spine loop.
		Animator animator = clicker.GetComponent<Animator>() ?? clicker.GetComponentInChildren<Animator>();
		if (animator != null)
		{
			animationRoutine = StartCoroutine(UpdateAnimation(animator, mobAnimStates));
		}

		SkeletonAnimation spine = clicker.GetComponent<SkeletonAnimation>();
		if (spine != null)
		{
			animationRoutine = StartCoroutine(UpdateClickerAnimation(spine, mobAnimStates));
		}
	}


	/// <summary>
	/// With no idle states it ends after one frame. Otherwise it plays a random state, waits a
	/// frame so the state info reflects it, then waits its length minus one frame's delta: a 2 s
	/// clip at 0.02 s delta waits 1.98 s.
	/// </summary>
	IEnumerator UpdateAnimation(Animator mobAnimator, List<StringHashed> _animations)
	{
		if (_animations.Count == 0)
		{
			yield return null;
			yield break;
		}
		while (true)
		{
			mobAnimator.Play(_animations.GetRandom().Hash);
			yield return null;
			yield return new WaitForSeconds(mobAnimator.GetCurrentAnimatorStateInfo(0).length - Time.deltaTime);
		}
	}

	/// <summary>
	/// Alternates a random idle state for 1.5 s with "stay_wait" for animDelay seconds, which is 8
	/// by default.
	/// </summary>
	IEnumerator UpdateClickerAnimation(SkeletonAnimation spine, List<StringHashed> idleAnimationStates)
	{
		while (true)
		{
			spine.AnimationName = (string)idleAnimationStates[UnityEngine.Random.Range(0, idleAnimationStates.Count)];
			yield return new WaitForSeconds(1.5f);
			spine.AnimationName = "stay_wait";
			yield return new WaitForSeconds(animDelay);
		}
	}

	#endregion

}
