/*
 * Spine-skeleton car that sets animation names instead of animator states, choosing forward or
 * back move and idle clips from the direction set by TurnToward.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Billboard))]
public class UnitAppearance2DCarSpine : UnitAppearance2DCar
{
	public SkeletonAnimation Skeleton;

	private void Reset()
	{
		this.Skeleton = this.GetComponentInChildren<SkeletonAnimation>(true);
	}

	/// <summary>
	/// Replaces the base Awake chain, so no Animator is looked up and no AnimatorResetter check
	/// runs. Only the skeleton, transform, scaling node and both camera axes are set here.
	/// </summary>
	protected override void Awake()
	{
		if (this.Skeleton == null)
		{
			this.Skeleton = this.GetComponentInChildren<SkeletonAnimation>(true);
		}

		this.trans = this.transform;

		if (!this.ScalingNode)
		{
			this.ScalingNode = this.trans;
		}

		this.Right = Camera.main.transform.right;
		this.Up = Camera.main.transform.up;
	}

	public override void TriggerState(int activeStateID)
	{
		// Calls by hash only log a warning; skeleton clips are set by name through the string
		// overload.
		Debug.LogWarning("Can't play animation by hash while using Spine. Object: " + this.name);
	}

	public override void TriggerState(string _animName)
	{
		if (this.Skeleton != null)
		{
			this.Skeleton.AnimationName = _animName;
		}
	}

	public override void OnMove(Vector3 position, float speed = 1f)
	{
		this.TurnToward(position);
		this.Skeleton.AnimationName = this.IsDown ? this.AnimFwdMove.Value : this.AnimBackMove.Value;
	}

	public override void OnStop()
	{
		this.Skeleton.AnimationName = this.IsDown ? this.AnimFwdIdle.Value : this.AnimBackIdle.Value;
	}
}
