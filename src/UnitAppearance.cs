/*
 * Abstract visual part of a unit that drives an Animator, firing states either as triggers or as
 * direct Play calls depending on CallWithTriggers. After a stop, a random idle state is picked and
 * a coroutine feeds a random animator float until movement resumes. Facing is left to subclasses
 * through TurnToward and Reverted, and Spawn adds an intro scale tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class UnitAppearance : MonoBehaviour
{
	public Animator Animator;
	public Transform ScalingNode;
	public bool CallWithTriggers;

	[SerializeField]
	public List<StringHashed> idleAnimationStates = new List<StringHashed>();

	public StringHashed OnPauseAnimation;

	protected Transform trans;

	public bool IsMoving;

	private Coroutine randomUpdater;

	public List<StringHashed> IdleAnimationStates
	{
		get { return this.idleAnimationStates; }
	}

	public bool IsAnimatorReady
	{
		get { return (this.Animator != null) && this.Animator.isInitialized; }
	}

	private float _speed;

	public float speed
	{
		get { return this._speed; }
		set
		{
			this._speed = value;
			// Setting this requires an Animator, because the value is mirrored into the animator
			// float Hash.idSpeed.
			this.Animator.SetFloat(Hash.idSpeed, this._speed);
		}
	}

	public abstract bool Reverted { get; set; }

	protected virtual void Awake()
	{
		this.Animator = this.GetComponent<Animator>();
		if (!this.Animator)
		{
			// Falls back to the first Animator among the children, including inactive ones.
			this.Animator = this.GetComponentInChildren<Animator>(true);
		}

		this.trans = this.transform;

		if (!this.ScalingNode)
		{
			this.ScalingNode = this.trans;
		}

		this.OnValidate();
	}

	public virtual void TurnToPlayer()
	{
		this.TurnToward(this.trans.position + Vector3.one);
	}

	public abstract void TurnToward(Vector3 _position);

	public virtual void TriggerState(int _animNameHash)
	{
		if (!this.IsAnimatorReady)
		{
			return;
		}

		if (this.CallWithTriggers)
		{
			this.Animator.SetTrigger(_animNameHash);
		}
		else
		{
			// Without triggers, a hash that has no state on layer 0 is ignored rather than passed
			// to Play.
			if (this.Animator.HasState(0, _animNameHash))
			{
				this.Animator.Play(_animNameHash);
			}
		}
	}

	public virtual void TriggerState(string _animName)
	{
		this.TriggerState(Animator.StringToHash(_animName));
	}

	public static UnitAppearance Spawn(Transform appearanceNode, Transform appearancePrefab)
	{
		Transform appeareance = Object.Instantiate(appearancePrefab);
		// Setting parent keeps the world position, so the local position is zeroed afterwards to
		// sit on the node.
		appeareance.parent = appearanceNode;
		appeareance.localPosition = Vector3.zero;
		TweenScaleMulti.Begin(appeareance.gameObject, 0.75f, appeareance.transform.localScale,
			new[] { Vector3.one * 0.05f, Vector3.one * 1.1f, Vector3.one });
		// Null if the prefab root has no UnitAppearance.
		return appeareance.GetComponent<UnitAppearance>();
	}

	public static void Despawn(UnitAppearance appearance)
	{
		if (!appearance)
		{
			return;
		}

		Object.Destroy(appearance.gameObject);
	}

	public virtual void OnMove(Vector3 position, float speed = 1f)
	{
		this.IsMoving = true;
		this.TriggerState(Hash.idMove);
	}

	public virtual void OnStop()
	{
		this.IsMoving = false;
		if (this.CallWithTriggers)
		{
			// Clears a pending Move trigger so it cannot fire after the unit has stopped.
			this.Animator.ResetTrigger(Hash.idMove);
		}

		if (this.IsAnimatorReady && this.idleAnimationStates.Count > 0)
		{
			this.StartRandomUpdater();
			this.TriggerState(this.idleAnimationStates.GetRandom().Hash);
		}
	}

	public void StartRandomUpdater()
	{
		if (!this.IsAnimatorReady)
		{
			return;
		}

		if (this.randomUpdater != null)
		{
			this.StopCoroutine(this.randomUpdater);
		}

		this.randomUpdater = this.StartCoroutine(this.randomUpdateRoutine());
	}

	private IEnumerator randomUpdateRoutine()
	{
		do
		{
			this.Animator.SetFloat(Hash.random, Random.value);
			yield return new WaitForSeconds(1f);
		} while (!this.IsMoving);

		// Clearing the handle tells StartRandomUpdater that no routine is running.
		this.randomUpdater = null;
	}

	public virtual void OnPause()
	{
		if (string.IsNullOrEmpty(this.OnPauseAnimation.Value))
		{
			return;
		}

		this.Animator.Play(this.OnPauseAnimation.Hash);
	}

	public float CurrentAnimationTime()
	{
		if (!this.Animator)
		{
			return 0;
		}

		// Length in seconds of the current layer-0 state, not the time already played.
		return this.Animator.GetCurrentAnimatorStateInfo(0).length;
	}

	public Coroutine WaitForAnim(bool _precise = false)
	{
		return this.StartCoroutine(_precise ? this.RWaitForAnimPrecise() : this.RWaitForAnim());
	}

	private IEnumerator RWaitForAnim()
	{
		// Waits one frame first so that a state just requested by Play or a trigger is current
		// when it is read.
		yield return null;
		AnimatorStateInfo info = this.Animator.GetCurrentAnimatorStateInfo(0);
		// Waits for the rest of the state: a length of 2 s at normalizedTime 0.25 waits 1.5 s.
		yield return new WaitForSeconds(info.length * (1f - info.normalizedTime));
	}

	private IEnumerator RWaitForAnimPrecise()
	{
		AnimatorStateInfo info = this.Animator.GetCurrentAnimatorStateInfo(0);
		int animName = info.shortNameHash;
		// Polls every frame until layer 0 changes state, so a state that never changes keeps this
		// waiting.
		while (animName == this.Animator.GetCurrentAnimatorStateInfo(0).shortNameHash)
		{
			yield return null;
		}
	}

	private void OnValidate()
	{
		var resetter = this.GetComponent<AnimatorResetter>();
		if (resetter == null)
		{
			this.gameObject.AddComponent<AnimatorResetter>();
		}
	}
}
