/*
 * A train serving an export entity. It keeps one carriage per request of its owner, shows them
 * only while the owner is repaired and not repairing, and drags them along behind the locomotive.
 * Owner events drive the carriages. Generating requests resizes the set, a completed request plays
 * the load animation on its carriage, and taking rewards plays the give animation on every visible
 * carriage. Carriage objects are created as needed and the array only grows. Surplus carriages are
 * deactivated, and visibility changes can be staggered with a puff effect.
 */
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using UnityEngine;
using UnityEngine.EventSystems;

public class Train : Vehicle, IEventSystemHandler, IEntityView, IClickable
{
	public EntityExportParts Owner { get; private set; }

	private float spacingLength;
	[SerializeField] private Vector3 carriageSpacing = new Vector3(1, 0, 0);

	public Transform CarriageParent;
	public Carriage defaultCarriage;
	public Carriage[] Carriages = new Carriage[0];

	private Coroutine setCountRoutine;

	public override bool unlocked
	{
		get { return Owner != null && Owner.IsRepaired && !Owner.IsRepairing; }
	}

	public void Init(EntityBase _base, EntityData _data)
	{
		Owner = _base as EntityExportParts;
		// Any other entity type leaves Owner null, so the train stays locked and no events are
		// hooked.
		if (Owner == null) return;
		Owner.OnGenerate += InitCarriages;
		Owner.OnRequestComplete += LoadCarriage;
		Owner.OnRewardTaken += TaskRewards;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Owner == null) return;
		Owner.OnGenerate -= InitCarriages;
		Owner.OnRequestComplete -= LoadCarriage;
		Owner.OnRewardTaken -= TaskRewards;
	}

	protected override void Awake()
	{
		base.Awake();
		pathEasing = EaseFunc;
		spacingLength = carriageSpacing.magnitude;
		// The train starts with no visible carriages.
		SetCarriageCount(0, false);
	}

	protected override bool UseOrientPath()
	{
		return false;
	}

	private float EaseFunc(float _start, float _end, float _value)
	{
		float value;
		if (IsGoingBack) value = Easing.easeInSine(_start, _end, _value);
		else value = Easing.easeOutSine(_start, _end, _value);
		// The result is 75% eased and 25% linear. For example, an eased 0.7 at linear 0.5 gives
		// 0.75 × 0.7 + 0.25 × 0.5 = 0.65.
		value = Mathf.Lerp(value, _value, 0.25f);
		return value;
	}

	protected override void Start()
	{
	}

	protected override void PathBegin(PathData _data)
	{
		base.PathBegin(_data);
		InitCarriages();
	}

	protected override void OnMove(Transform _trans, Vector3 _positionPrevious, Vector3 _positionCurrent, Quaternion _nodeRotation)
	{
		Vector3 cameraRightVector = GameCamera.instance.transform.right;
		Vector3 diff = _positionCurrent - _positionPrevious;
		// Speed is expressed relative to the configured speed and floored at 0.5. For example, 0.2
		// units in a 0.02 s frame at speed 10 gives 1.0, while any slower motion still reports
		// 0.5.
		float velocity = Mathf.Max(diff.magnitude / Time.deltaTime / speed, .5f);
		base.OnMove(_trans, _positionPrevious, _positionCurrent, _nodeRotation);

		for (int i = 0; i < Carriages.Length; i++)
		{
			Carriage carr = Carriages[i];
			carr.MyAnimatror.SetFloat(Hash.idSpeed, velocity);

			Transform caTransform = carr.transform;
			// Hidden carriages still receive the animator speed but are not positioned.
			if (!caTransform.gameObject.activeSelf)
				continue;

			if (i > 0)
			{
				Vector3 toAhead = Carriages[i - 1].transform.position - caTransform.position;
				float distance = toAhead.magnitude;
				// A carriage moves only when it is farther than the spacing from the one ahead,
				// and then by exactly the excess. At 3 units with spacing 1, it moves 2 units
				// toward the carriage ahead.
				if (distance > spacingLength)
				{
					caTransform.Translate(toAhead / distance*(distance - spacingLength), Space.World);

					Transform scale = carr.MyAnimatror.transform;
					// The sign of the travel direction against the camera's right vector mirrors
					// the sprite so it faces the way it moves on screen.
					scale.localScale = scale.localScale.SetX(Mathf.Abs(scale.localScale.x) * -Mathf.Sign(Vector3.Dot(cameraRightVector, toAhead)));

				}
			}
			else
			{
				// The lead carriage snaps to the locomotive and takes its facing from the
				// locomotive's own step.
				caTransform.position = transform.position;
				Transform scale = carr.MyAnimatror.transform;
				scale.localScale = scale.localScale.SetX(Mathf.Abs(scale.localScale.x) * -Mathf.Sign(Vector3.Dot(cameraRightVector, diff)));
			}
		}
	}

	protected override void PathDone(PathData _data)
	{
		IsSpeedUp = false;
		IsMoving = false;
		// The train is available only after finishing an outbound leg. Finishing a return leg
		// hides all carriages instead.
		available = !IsGoingBack;
		if (available)
		{
			OnReturn();
			InitCarriages();
			foreach (Collider col in colliders)
			{
				col.enabled = true;
			}
		}
		else
		{
			SetCarriageCount(0);
		}
	}

	void LoadCarriage(QuestInfo _request)
	{
		// Carriages are matched by the request instance they currently show.
		Carriage carriage = System.Array.Find(Carriages, _i => _i.MyTask == _request);
		if (carriage != null) carriage.Load();
	}

	void TaskRewards()
	{
		foreach (Carriage carriage in Carriages)
		{
			if (carriage.gameObject.activeSelf)
			{
				carriage.TakeReward();
			}
		}
	}

	public void InitCarriages()
	{
		InitCarriages(true);
	}

	public void InitCarriages(bool _animated)
	{
		// A locked train hides its carriages immediately, without animation.
		if (!unlocked)
		{
			SetCarriageCount(0, false);
			return;
		}
		SetCarriageCount(Owner.Requests.Length, _animated);
	}

	private void SetCarriageCount(int _count, bool _animated = true)
	{
		if (Carriages.Length < _count)
		{
			// Only growth happens here. A smaller count leaves existing objects in place, and they
			// are deactivated below.
			System.Array.Resize(ref Carriages, _count);
			Vector3? prevPosition = null;
			for (int i = 0; i < _count; i++)
			{
				Carriage instance = Carriages[i];
				Transform instT;
				if (instance == null)
				{
					instance = Instantiate(defaultCarriage);
					instance.gameObject.SetActive(false);

					instT = instance.transform;
					instT.SetParent(CarriageParent, true);
					if (prevPosition != null)
					{
						// Each new carriage sits one carriageSpacing beyond the previous carriage,
						// and the first one sits at the parent's origin.
						instT.position = prevPosition.Value + carriageSpacing;
					}
					else
					{
						instT.localPosition = Vector3.zero;
					}
					instT.localScale = defaultCarriage.transform.localScale;

					// New carriage colliders join the vehicle's collider list, so PathDone
					// re-enables them together with the train's own.
					colliders.AddRange(instance.GetComponentsInChildren<Collider>());
					Carriages[i] = instance;
				}
				else
				{
					instT = instance.transform;
				}
				prevPosition = instT.position;
				instance.Index = i;
				instance.Owner = this;
			}
		}
		// Any staggered change still running is stopped, so the latest count wins.
		if (setCountRoutine != null)
		{
			StopCoroutine(setCountRoutine);
		}
		if (!_animated)
		{
			for (int i = Carriages.Length - 1; i >= 0; i--)
			{
				EnableCarriage(i, i < _count);
			}
		}
		else
		{
			setCountRoutine = StartCoroutine(SetCarriageCountSmooth(_count));
		}
	}

	void ResetCarriagePositions()
	{
		Vector3? prevPos = null;
		for (int i = 0; i < Carriages.Length; i++)
		{
			Transform t = Carriages[i].transform;
			if (prevPos != null)
			{
				t.position = prevPos.Value + carriageSpacing;
			}
			else
			{
				t.localPosition = Vector3.zero;
			}
			prevPos = t.position;

		}
	}

	IEnumerator SetCarriageCountSmooth(int _count)
	{
		for (int i = 0; i < Carriages.Length; i++)
		{
			bool isActive = i < _count;
			if (EnableCarriage(i, isActive, true))
			{
				// The 0.33 s pause happens only after a carriage actually changed visibility, so
				// unchanged carriages add no delay.
				yield return new WaitForSeconds(0.33f);
			}
		}
		setCountRoutine = null;
		yield return null;
	}

	private bool EnableCarriage(int _index, bool _isEnabled, bool _playPuff = false)
	{
		Carriage carr = Carriages[_index];
		// The change is measured before SetActive, so the return value reports whether visibility
		// flipped.
		bool change = carr.gameObject.activeSelf != _isEnabled;
		carr.gameObject.SetActive(_isEnabled);
		if (_isEnabled)
		{
			if (change)
			{
				// A carriage that has just appeared is placed one spacing beyond the carriage
				// ahead of it.
				if (_index > 0)
				{
					carr.transform.position = Carriages[_index - 1].transform.position + carriageSpacing;
				}
				else
				{
					carr.transform.localPosition = Vector3.zero;
				}
			}
			// An unavailable train is travelling, so its carriages play the move animation.
			if (!available) carr.Moving();
			else carr.Idle();
		}

		if (change && _playPuff)
		{
			ClickerObjectBase.PlayPuff(carr.transform.position);
		}
		return change;
	}

	public void OnTap()
	{
		if (!Player.Active.IsCurrent() || Owner == null || !available || !unlocked) return;
		var mapData = Owner.GetData<ComponentMapObjectData>();
		// The owner's selection runs with FocusOnTap switched off, and the previous setting is
		// restored afterwards.
		bool focusOnTap = mapData.FocusOnTap;
		mapData.FocusOnTap = false;

		mapData.OnObjectSelect();

		mapData.FocusOnTap = focusOnTap;
	}
}
