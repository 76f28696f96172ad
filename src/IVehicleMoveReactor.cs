using UnityEngine;

// A child of a vehicle that follows its movement along a path.
public interface IVehicleMoveReactor
{
	void PathBegin(Vehicle.PathData _data);

	void OnMove(Transform _parent, Vector3 _previous, Vector3 _point, Quaternion _rotation);

	void PathDone(Transform _transform, Vector3 _position, Vector3 _next, Quaternion _rotation);
}
