using UnityEngine;

// Marks a castle view with the area it guards.
public class Castle : MonoBehaviour
{
	public int AreaIndex;
}
