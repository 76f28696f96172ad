/*
 * Spine-skeleton version of the 2D flipping unit that sets skeleton animation names for walking,
 * random idle and pause instead of using an Animator.
 */
using UnityEngine;

public class UnitAppearance2DSpine : UnitAppearance2D
{
	[HideInInspector] public SkeletonAnimation Skeleton;

	/// <summary>
	/// Does not call base.Awake, so there is no Animator lookup or AnimatorResetter check. The
	/// skeleton is taken from this object, or else from its children, including inactive ones.
	/// </summary>
	protected override void Awake()
	{
		this.Skeleton = this.GetComponent<SkeletonAnimation>();
		if (!this.Skeleton)
		{
			this.Skeleton = this.GetComponentInChildren<SkeletonAnimation>(true);
		}

		this.trans = this.transform;

		if (!this.ScalingNode)
		{
			this.ScalingNode = this.trans;
		}

		this.Right = Camera.main.transform.right;
	}

	public override void TriggerState(int activeStateID)
	{
		Debug.LogWarning("Can't play animation by hash while using Spine. Object: " + this.name);
	}

	public override void TriggerState(string _animName)
	{
		if (this.Skeleton)
		{
			this.Skeleton.AnimationName = _animName;
		}
	}

	public override void OnMove(Vector3 position, float speed = 1f)
	{
		this.TurnToward(position);
		// Always plays the clip named walk, whatever the direction or speed.
		this.Skeleton.AnimationName = "walk";
	}

	public override void OnStop()
	{
		if (this.IdleAnimationStates.Count > 0)
		{
			// Picks the idle clip by its name (Value) rather than its hash, and starts no random
			// updater.
			this.Skeleton.AnimationName = this.IdleAnimationStates.GetRandom().Value;
		}
	}

	public override void OnPause()
	{
		if (string.IsNullOrEmpty(this.OnPauseAnimation.Value))
		{
			return;
		}

		this.Skeleton.AnimationName = this.OnPauseAnimation.Value;
	}
}
