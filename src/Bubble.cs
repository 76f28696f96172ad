using UnityEngine;

// A bubble over a map object; a group lays its bubbles on an arc and tilts each by its place.
public class Bubble : MonoBehaviour
{
	public virtual void SetRotation(float _angleDegrees)
	{
		transform.localRotation = Quaternion.Euler(0f, 0f, -_angleDegrees);
	}
}
