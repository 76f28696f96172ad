/*
 * Copies the main camera's rotation onto this object every LateUpdate, after movement, so it faces
 * the camera plane.
 */
using UnityEngine;

// Keeps a sprite facing the camera.
public class Billboard : MonoBehaviour
{
	public static void ApplyBillboardRotation(Transform _transform, Camera _camera)
	{
		if (_transform == null || _camera == null)
			return;
		_transform.rotation = _camera.transform.rotation;
	}

	private void LateUpdate()
	{
		ApplyBillboardRotation(transform, Camera.main);
	}
}
