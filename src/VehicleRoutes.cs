using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The routes of the vehicle on this object, as the scene's path objects hold them: for each of its
/// BezierPath children (path, reversePath, pathSpeedup, pathFirst) the world points of its nodes. It
/// wakes before the vehicle, which reads its paths in Awake. The path objects leave the vehicle, so
/// that the route stays where it is while the vehicle moves.
/// </summary>
public class VehicleRoutes : MonoBehaviour
{
	[Serializable]
	public class Path
	{
		// The vehicle's field, and the name of its path object.
		public string Name;
		public List<Vector3> Points = new List<Vector3>();
	}

	[Serializable]
	public class Route
	{
		// The vehicle's class.
		public string Vehicle;
		public List<Path> Paths = new List<Path>();
	}

	public List<Route> Routes = new List<Route>();

	private void Awake()
	{
		Vehicle vehicle = GetComponent<Vehicle>();
		Route route = vehicle != null ? Routes.Find(r => r.Vehicle == vehicle.GetType().Name) : null;
		if (route == null)
		{
			Debug.LogError(name + ": no route for " + (vehicle != null ? vehicle.GetType().Name : "a vehicle"));
			return;
		}
		foreach (Path path in route.Paths)
		{
			Transform child = transform.Find(path.Name);
			BezierPath bezier = child != null ? child.GetComponent<BezierPath>() : null;
			if (bezier == null)
			{
				Debug.LogError(name + ": no path " + path.Name);
				continue;
			}
			bezier.transform.SetParent(null, false);
			Transform[] nodes = new Transform[path.Points.Count];
			for (int i = 0; i < nodes.Length; i++)
			{
				nodes[i] = new GameObject("node" + i).transform;
				nodes[i].SetParent(bezier.transform, false);
				nodes[i].position = path.Points[i];
			}
			bezier.nodes = nodes;
		}
	}
}
