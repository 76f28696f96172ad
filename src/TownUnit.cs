using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Road;
using UnityEngine;
using Random = UnityEngine.Random;

// A unit walking the town at Speed units a second. Move finds its way to each point over the
// tiles of its network (a car keeps to the roads, anyone else to the paths and the roads) and
// raises OnStop at the last one; MoveAround keeps wandering in straight lines, over the network
// with MoveAroundWithNavigator, until another order or Stop.
public class TownUnit : Unit
{
	public float Speed = 2f;
	public bool MoveAroundWithNavigator;

	private readonly Queue<Vector3> waypoints = new Queue<Vector3>();
	private bool moving;
	private bool wandering;
	private Vector3 wanderCenter;
	private Vector2 wanderSize;
	private UnitPath wanderPath;
	private UnitPath.Point wanderPoint;
	private Transform trans;

	public Transform Trans
	{
		get { return trans != null ? trans : (trans = transform); }
	}

	public override bool IsMoving
	{
		get { return moving; }
	}

	public void InitManual()
	{
		trans = transform;
		if (appearance == null)
			appearance = GetComponentInChildren<UnitAppearance>(true);
		waypoints.Clear();
		moving = false;
		wandering = false;
		enabled = true;
	}

	public bool Move(Vector3 _target)
	{
		return Move(new[] { _target });
	}

	public bool Move(Vector3 _via, Vector3 _target)
	{
		return Move(new[] { _via, _target });
	}

	// False when there is nowhere to go, or no way there over the unit's network.
	public bool Move(Vector3[] _points)
	{
		wandering = false;
		wanderPath = null;
		return Go(_points, true);
	}

	public void MoveAround(Vector3 _center, Vector2 _size)
	{
		wandering = true;
		wanderPath = null;
		wanderCenter = _center;
		wanderSize = _size;
		Go(new[] { NextWanderPoint() }, MoveAroundWithNavigator);
	}

	// Walks the path from point to linked point, starting at a random point of the path.
	public void MoveAround(UnitPath _path)
	{
		MoveAround(_path, _path != null ? _path.GetRandom().Point : null);
	}

	public void MoveAround(UnitPath _path, UnitPath.Point _start)
	{
		if (_path == null || _path.Nodes.Count == 0)
		{
			Stop();
			return;
		}
		wandering = true;
		wanderPath = _path;
		wanderPoint = _start ?? _path.GetFirst();
		Go(new[] { wanderPoint != null ? wanderPoint.GetRandomPoint() : Trans.position }, MoveAroundWithNavigator);
	}

	public void Stop()
	{
		bool was = moving;
		waypoints.Clear();
		moving = false;
		wandering = false;
		wanderPath = null;
		if (was && appearance != null)
			appearance.OnStop();
	}

	protected virtual float GetHalfSize()
	{
		return 0.5f;
	}

	private RoadNetwork[] Networks
	{
		get { return this is TownUnitCar ? new RoadNetwork[] { TheRoad.Instance } : new RoadNetwork[] { Path.Instance, TheRoad.Instance }; }
	}

	// Routed, each point is reached over the tiles from the one nearest where the unit is to the
	// one nearest the point (straight when that is one tile).
	private bool Go(Vector3[] _points, bool _routed)
	{
		waypoints.Clear();
		Vector3 from = Trans.position;
		Vector3 last = from;
		foreach (Vector3 point in _points)
		{
			List<Vector3> way = _routed ? RoadNetwork.FindWay(from, point, Networks) : null;
			if (_routed && way == null)
			{
				waypoints.Clear();
				moving = false;
				return false;
			}
			if (way == null || way.Count < 2)
				way = new List<Vector3>();
			way.Add(point);
			foreach (Vector3 waypoint in way)
			{
				if ((waypoint - last).sqrMagnitude > 0.0001f)
					waypoints.Enqueue(waypoint);
				last = waypoint;
			}
			from = point;
		}
		// Sent to where it stands, a unit has arrived: it stops on the next frame, as at the end of a walk.
		if (waypoints.Count == 0 && _points.Length > 0 && !wandering)
			waypoints.Enqueue(last);
		if (waypoints.Count == 0)
		{
			moving = false;
			return false;
		}
		moving = true;
		if (appearance != null)
		{
			appearance.TurnToward(waypoints.Peek());
			appearance.OnMove(waypoints.Peek(), Speed);
		}
		return true;
	}

	private Vector3 NextWanderPoint()
	{
		if (wanderPath != null)
		{
			wanderPoint = wanderPath.GetNext(wanderPoint);
			return wanderPoint != null ? wanderPoint.GetRandomPoint() : Trans.position;
		}
		return wanderCenter + new Vector3(Random.Range(-wanderSize.x, wanderSize.x) * 0.5f, 0f, Random.Range(-wanderSize.y, wanderSize.y) * 0.5f);
	}

	private void Update()
	{
		if (!moving)
			return;

		Vector3 target = waypoints.Peek();
		Vector3 position = Vector3.MoveTowards(Trans.position, target, Mathf.Max(0f, Speed) * Time.deltaTime);
		Trans.position = position;
		if ((position - target).sqrMagnitude > 0.0001f)
			return;

		waypoints.Dequeue();
		if (waypoints.Count > 0)
		{
			if (appearance != null)
				appearance.TurnToward(waypoints.Peek());
			return;
		}

		if (wandering)
		{
			Go(new[] { NextWanderPoint() }, MoveAroundWithNavigator);
			if (moving)
				return;
		}

		moving = false;
		wandering = false;
		if (appearance != null)
			appearance.OnStop();
		RaiseStop();
	}
}
