using UnityEngine;

// Replays an Animator's default state when its object is enabled again, since a disabled
// Animator loses its state.
public class AnimatorResetter : MonoBehaviour
{
	private Animator animator;

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	private void OnEnable()
	{
		if (animator != null)
			animator.Rebind();
	}
}
