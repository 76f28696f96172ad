/*
 * Adds an up/down choice from the camera's up axis, setting IsDown, which subclasses use to pick
 * forward or back clips.
 */
using UnityEngine;

public class UnitAppearance2DCar : UnitAppearance2D
{
	protected Vector3 Up;
	public StringHashed AnimFwdMove = "edet_levo";
	public StringHashed AnimBackMove = "edet_pravo";
	public StringHashed AnimFwdIdle = "stoit_levo";
	public StringHashed AnimBackIdle = "stoit_pravo";

	protected bool IsDown = true;

	protected override void Awake()
	{
		base.Awake();
		this.Up = Camera.main.transform.up;
	}

	public override void TurnToward(Vector3 targetPosition)
	{
		Vector3 dir = targetPosition - this.trans.position;
		float dotRight = Vector3.Dot(this.Right, dir);
		float dotUp = Vector3.Dot(this.Up, dir);
		if (Mathf.Abs(dotRight) >= 0.001f || Mathf.Abs(dotUp) >= 0.001f)
		{
			this.IsDown = dotUp < 0;
			// For a target to the right and below this gives true XOR false, so it flips; for
			// right and above it gives true XOR true, so it does not flip.
			this.Reverted = (dotRight > 0) ^ !this.IsDown;
		}
	}
}
