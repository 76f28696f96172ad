using UnityEngine;

// Animator parameter hashes shared by the unit and train animators.
public static class Hash
{
	public static readonly int idSpeed = Animator.StringToHash("Speed");
	public static readonly int idMove = Animator.StringToHash("Move");
	public static readonly int random = Animator.StringToHash("Random");
}
