/*
 * Flips a 2D unit left or right by negating its x scale, depending on which side of the main
 * camera's right axis the target lies.
 */
using UnityEngine;

public class UnitAppearance2D : UnitAppearance
{
	protected Vector3 Right;

	protected override void Awake()
	{
		base.Awake();
		this.Right = Camera.main.transform.right;
	}

	public override bool Reverted
	{
		get { return this.trans.localScale.x < 0; }
		set
		{
			Vector3 scale = this.trans.localScale;
			scale.x = Mathf.Abs(scale.x) * (value ? -1 : 1);
			this.trans.localScale = scale;
		}
	}

	public override void TurnToward(Vector3 _position)
	{
		// Targets almost straight above, below or at the same spot (|dot| under 0.001) leave the
		// facing unchanged.
		float dot = Vector3.Dot(this.Right, (_position - this.trans.position).normalized);
		if (Mathf.Abs(dot) >= 0.001f)
		{
			this.Reverted = dot > 0;
		}
	}

	public override void OnMove(Vector3 position, float speed = 1f)
	{
		this.IsMoving = true;
		this.TurnToward(position);
		this.TriggerState(Hash.idMove);
	}
}
