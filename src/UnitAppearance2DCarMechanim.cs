/*
 * Animator-driven car that plays direction-specific move and idle states by hash and slows the
 * animator for short moves.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UnitAppearance2DCarMechanim : UnitAppearance2DCar
{
	public override void TriggerState(int _animNameHash)
	{
		// Restores the normal rate that OnMove may have lowered.
		this.Animator.speed = 1;
		base.TriggerState(_animNameHash);
	}

	public override void TriggerState(string _stateName)
	{
		this.Animator.speed = 1;
		base.TriggerState(_stateName);
	}

	public override void OnMove(Vector3 position, float speed = 1f)
	{
		if (!this.IsAnimatorReady)
		{
			return;
		}

		Vector3 dir = position - this.trans.position;
		// A distance of 0.02 at speed 3 gives 60*0.02/3 = 0.4. Speeds of zero or below divide by 3
		// instead, and the result is capped at 1.
		this.Animator.speed = Mathf.Min(1, 60 * dir.magnitude / (speed > 0 ? speed : 3));
		this.TurnToward(position);
		this.Animator.Play(this.IsDown ? this.AnimFwdMove.Hash : this.AnimBackMove.Hash);
	}

	public override void OnStop()
	{
		if (!this.IsAnimatorReady)
		{
			return;
		}

		this.Animator.speed = 1;
		this.Animator.Play(this.IsDown ? this.AnimFwdIdle.Hash : this.AnimBackIdle.Hash);
	}
}
