/*
 * Moves an object along node-based paths with coroutines and tracks whether it is at its home
 * point, when it should come back, and who to notify on arrival. Awake builds PathData for the
 * forward, backward and speed-up routes. Send, Summon, SpeedUp and PlayFirstAppearance pick one
 * and hand it to Set, which restarts StartPathRoutine. That routine calls PathBegin, turns toward
 * the route, steps along it each frame, then calls PathDone. After a Send, PathDone chains
 * straight into the forward route; when a trip ends with no pending return leg, it fires OnReturn.
 * Tilt and wiggle only animate pivot transforms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Datas;
using Mimenia.SDK.Tools;
using UnityEngine;
using Clocks = Mimenia.SDK.Tools.Clocks;

public class Vehicle : MonoBehaviour
{
	public delegate void EventHandler();

	/// <summary>
	/// Sampled route: points, a rotation per point, the length between the non-edge points, and the
	/// travel direction read by StartPathRoutine.
	/// </summary>
	public class PathData
	{
		public Vector3[] Path;

		public Quaternion[] Rotation;

		public float Length;

		public bool IsReversed;

		public PathData(Vector3[] _path, bool _bezierPass = true)
		{
			// With _bezierPass the points are prepared first, and CalculateLength then leaves out
			// the first and last point.
			Path = ((!_bezierPass) ? _path : iTween.PreparePath(_path));
			// Raw vector routes carry no orientation, so every point starts at identity; Rotate
			// can add yaw later.
			Rotation = new Quaternion[Path.Length];
			for (int i = Path.Length - 1; i >= 0; i--)
			{
				Rotation[i] = Quaternion.identity;
			}
			CalculateLength(_bezierPass);
		}

		public PathData(Transform[] _path)
		{
			Path = iTween.PreparePath(_path);
			Rotation = new Quaternion[Path.Length];
			int nodeCount = _path.Length;
			for (int i = 0; i < Path.Length; i++)
			{
				// Spreads the prepared points evenly over the original nodes: point i maps to a
				// node segment and a fraction t inside it, and the rotation is blended
				// between those two nodes.
				float progress = (float)i / (Path.Length - 1);
				// Clamped so the last prepared point (progress = 1) still maps to the last node
				// instead of one past it.
				int segment = Mathf.Min(Mathf.FloorToInt(progress * nodeCount), nodeCount - 1);
				// For 4 nodes and 6 prepared points, i = 3 gives progress 0.6 and 0.6 * 4 = 2.4,
				// so segment 2 and t = 0.4.
				float t = progress * nodeCount - segment;
				Rotation[i] = Vehicle.Interp(_path[segment], _path.GetClamped(segment + 1), t);
			}
			CalculateLength(_skipEdges: true);
		}

		/// <summary>
		/// Adds _angle degrees of yaw to each stored rotation by going through Euler angles.
		/// </summary>
		public void Rotate(float _angle)
		{
			for (int i = Rotation.Length - 1; i >= 0; i--)
			{
				Vector3 eulerAngles = Rotation[i].eulerAngles;
				eulerAngles.y += _angle;
				Rotation[i] = Quaternion.Euler(eulerAngles);
			}
		}

		/// <summary>
		/// With skipping on and 5 points, i runs over 2 and 3, so only segments 1–2 and 2–3 are
		/// summed.
		/// </summary>
		private void CalculateLength(bool _skipEdges)
		{
			Length = 0f;
			int skip = (_skipEdges ? 1 : 0);
			for (int i = 1 + skip; i < Path.Length - skip; i++)
			{
				Length += Vector3.Distance(Path[i], Path[i - 1]);
			}
		}
	}

	/// <summary>
	/// One registered instance per concrete runtime type. OnDestroy removes the entry only while it
	/// still points at this instance.
	/// </summary>
	public static Dictionary<Type, Vehicle> Vehicles = new Dictionary<Type, Vehicle>();

	[SerializeField]
	protected BezierPath path;

	[SerializeField]
	protected BezierPath reversePath;

	[SerializeField]
	protected BezierPath pathSpeedup;

	[SerializeField]
	protected BezierPath pathFirst;

	/// <summary>
	/// Filled by OnValidate. PathBegin disables these colliders, and they are enabled again only
	/// when a trip ends with OnReturn.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected List<Collider> colliders;

	protected PathData pathFwd;

	protected PathData pathBack;

	/// <summary>
	/// Falls back to pathFwd when no pathSpeedup is assigned, so SpeedUp then only changes the
	/// speed.
	/// </summary>
	protected PathData pathSpd;

	[SerializeField]
	protected float speed = 5f;

	[SerializeField]
	protected float speedSpeedup = 5f;

	/// <summary>
	/// Set by Send for the outgoing leg. PathDone reads it to decide between chaining into pathFwd
	/// and finishing.
	/// </summary>
	protected bool IsGoingBack;

	protected bool IsPathReversed;

	/// <summary>
	/// One-shot handler added to onReturn. OnReturn removes it after invoking, and Summon removes
	/// it before replacing it.
	/// </summary>
	protected EventHandler onReturnOnce;

	public string locale_key = "vehicle";

	/// <summary>
	/// -1 means no trip is timed. Send and Summon set it only while it is negative, so a trip
	/// already under way keeps its time.
	/// </summary>
	public long ReturnTime = -1L;

	protected IVehicleMoveReactor[] Reactors = new IVehicleMoveReactor[0];

	/// <summary>
	/// The coroutine driving the current trip. Set stops it before starting another, so two trips
	/// don't move the transform at once.
	/// </summary>
	private Coroutine _pathRoutine;

	/// <summary>
	/// When true, StartPathPrepareRoutine snaps to the route heading instead of turning over
	/// several frames.
	/// </summary>
	protected bool instantRotation;

	[SerializeField]
	protected Transform[] tiltPivots;

	/// <summary>
	/// Accumulated tilt angle. TiltRoutine springs it toward zero each frame, and ToggleTilt does
	/// not reset it.
	/// </summary>
	private float mAngle;

	[Header("Tilt")]
	[SerializeField]
	protected float tiltPower = 15f;

	/// <summary>
	/// True while TiltRoutine is not running. ToggleTilt compares it with the requested state.
	/// </summary>
	protected bool tiltRoutineDone = true;

	[SerializeField]
	[Header("Wiggle")]
	protected AnimationCurve wigglePositionCurve;

	[SerializeField]
	protected AnimationCurve wiggleRotationCurve;

	[SerializeField]
	protected float wigglePower = 0.15f;

	[SerializeField]
	protected Transform wigglePivot;

	protected FloatLinearTweener wiggleTweener;

	protected Vector3 originalWigglePosition;

	protected Easing.EaseFunction pathEasing = Easing.easeInOutSine;

	public virtual bool unlocked => true;

	public bool available { get; protected set; }

	public bool IsMoving { get; protected set; }

	public bool IsSpeedUp { get; protected set; }

	public event EventHandler onReturn;

	/// <summary>
	/// Example: length 100 at speed 5 is 20 s, plus 15 is 35, and with mult 2 the result is 70.
	/// </summary>
	protected int TimeInWay(float _length, int mult = 2)
	{
		float seconds = _length / speed;
		return mult * (Mathf.RoundToInt(seconds) + 15);
	}

	protected int TimeInWay(Transform[] path, int mult = 2)
	{
		float length = 0f;
		// Sums segments only up to the second-to-last node, so the final segment is not counted.
		for (int i = 1; i < path.Length - 1; i++)
		{
			length += Vector3.Distance(path[i].position, path[i - 1].position);
		}
		return TimeInWay(length, mult);
	}

	/// <summary>
	/// Estimates the rest of the forward route from the current position. Ties in the nearest-node
	/// search keep the earlier node. No multiplier is applied here, and 5 is added.
	/// </summary>
	public int TimeInWay()
	{
		Transform nearest = this.path.nodes.First();
		foreach (Transform node in this.path.nodes)
		{
			if (Vector3.Distance(base.transform.position, node.position) < Vector3.Distance(base.transform.position, nearest.position))
			{
				nearest = node;
			}
		}
		// Index 0 is bumped to 1 because the loop reads node i - 1.
		int startIndex = ((this.path.nodes.IndexOf(nearest) == 0) ? 1 : this.path.nodes.IndexOf(nearest));
		float length = Vector3.Distance(base.transform.position, nearest.position);
		// Sums the forward path's node distances, on a reversed path too: that is the forward one
		// reversed (there is no dedicated reverse path then), so it has the same nodes.
		for (int i = startIndex; i < path.nodes.Length - 1; i++)
		{
			length += Vector3.Distance(path.nodes[i].position, path.nodes[i - 1].position);
		}
		float seconds = length / speed;
		return Mathf.RoundToInt(seconds) + 5;
	}

	/// <summary>
	/// Subclasses return false to skip facing the route in StartPathPrepareRoutine and in Summon.
	/// </summary>
	protected virtual bool UseOrientPath()
	{
		return true;
	}

	/// <summary>
	/// Runs in the editor and collects colliders of inactive children too. At runtime the
	/// serialized list is used as stored.
	/// </summary>
	private void OnValidate()
	{
		colliders = GetComponentsInChildren<Collider>(includeInactive: true).ToList();
	}

	public virtual void OnReturn()
	{
		ReturnTime = -1L;
		if (this.onReturn != null)
		{
			this.onReturn();
			this.onReturn -= onReturnOnce;
		}
	}

	protected virtual void Awake()
	{
		Reactors = GetComponentsInChildren<IVehicleMoveReactor>(includeInactive: true);
		Vehicles.AddOnce(GetType(), this);
		if (path != null)
		{
			// The vehicle starts at the first point of the forward route.
			base.transform.position = path[0];
			pathFwd = new PathData(path.nodes);
			// Without a dedicated reversePath, the backward route is the forward route's nodes in
			// reverse order.
			pathBack = new PathData((!(reversePath != null)) ? path.reverseNodes : reversePath.nodes);
			pathSpd = ((pathSpeedup != null) ? new PathData(pathSpeedup.nodes) : pathFwd);
		}
		else
		{
			Debug.LogError("Path is null");
		}
		// Requires wigglePivot to be assigned.
		originalWigglePosition = wigglePivot.transform.localPosition;
	}

	protected virtual void OnDestroy()
	{
		Type type = GetType();
		if (Vehicles[type] == this)
		{
			Vehicles.Remove(type);
		}
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// The prepare step runs synchronously inside Set up to its first yield, so the snap to the
	/// route heading happens in this call.
	/// </summary>
	public virtual void PlayFirstAppearance()
	{
		base.transform.position = pathFirst[0];
		instantRotation = true;
		Set(new PathData(pathFirst.nodes), _reverse: false);
		StartCoroutine(PlayFirstAppearanceStart());
	}

	protected virtual IEnumerator PlayFirstAppearanceStart()
	{
		// Waits one frame so instantRotation is still true when the prepare step reads it.
		yield return null;
		instantRotation = false;
		GameCamera.instance.Zoom(GameCamera.ZoomLevel.Default);
		GameCamera.instance.Follow(base.transform);
	}

	/// <summary>
	/// Unity stops coroutines on disable, so the flag is reset to let ToggleTilt start TiltRoutine
	/// again later.
	/// </summary>
	protected virtual void OnDisable()
	{
		tiltRoutineDone = true;
	}

	/// <summary>
	/// _target is ignored, and the call is forwarded unchanged.
	/// </summary>
	public virtual void Send(Vector3 _target, EventHandler _onReturn = null)
	{
		Send(_onReturn);
	}

	public void Send(EventHandler _onReturn = null)
	{
		if (available && unlocked)
		{
			if (ReturnTime < 0)
			{
				// mult 2 covers the outgoing leg and the return over pathFwd that PathDone chains
				// after it.
				ReturnTime = Clocks.time + TimeInWay(path.reverseNodes);
			}
			IsGoingBack = true;
			onReturnOnce = _onReturn;
			if (onReturnOnce != null)
			{
				this.onReturn += onReturnOnce;
			}
			IsPathReversed = reversePath == null;
			Set(pathBack);
		}
	}

	/// <summary>
	/// Works only while the vehicle is away (not available), and it replaces whatever trip is
	/// running.
	/// </summary>
	public void Summon(EventHandler _onReturn = null, int skipPoints = 0)
	{
		if (!available && unlocked)
		{
			PathData pathData = ((!IsSpeedUp) ? pathFwd : pathSpd);
			if (ReturnTime < 0)
			{
				ReturnTime = Clocks.time + TimeInWay(pathData.Length, 1);
			}
			IsPathReversed = false;
			IsGoingBack = false;
			// A one-shot handler of an earlier trip is replaced, so it is unsubscribed first.
			this.onReturn -= onReturnOnce;
			onReturnOnce = _onReturn;
			if (onReturnOnce != null)
			{
				this.onReturn += onReturnOnce;
			}
			if (skipPoints <= 0)
			{
				Set(pathData);
				return;
			}
			BezierPath bezierPath = ((!IsSpeedUp || !(pathSpeedup != null)) ? path : pathSpeedup);
			List<Transform> nodes = new List<Transform>();
			nodes.AddRange(bezierPath.nodes);
			// Drops skipPoints nodes from the start but keeps at least two, so a segment remains.
			// With 6 nodes, skip 3 keeps nodes 3–5, and skip 10 keeps the last 2.
			int keepCount = Mathf.Max(bezierPath.nodes.Length - skipPoints, 2);
			while (nodes.Count > keepCount)
			{
				nodes.RemoveAt(0);
			}
			// Jumps to the first kept node only when that node is closer to the route's end than
			// the current position, so the vehicle never moves backward.
			if (Vector3.Distance(base.transform.position, bezierPath.nodes[bezierPath.nodes.Length - 1].position) > Vector3.Distance(nodes[0].position, bezierPath.nodes[bezierPath.nodes.Length - 1].position))
			{
				base.transform.position = nodes[0].position;
			}
			if (UseOrientPath())
			{
				base.transform.rotation = Quaternion.LookRotation(nodes[1].position - nodes[0].position);
			}
			Set(new PathData(nodes.ToArray()));
		}
	}

	/// <summary>
	/// _customSpeed is not read. The flag makes Summon pick pathSpd and StartPathRoutine use
	/// speedSpeedup until PathDone clears it.
	/// </summary>
	public virtual void SpeedUp(EventHandler onReturn = null, float _customSpeed = -1f)
	{
		IsSpeedUp = true;
		Summon(onReturn);
	}

	protected virtual void Set(PathData _path, bool _reverse = false)
	{
		this.StopCoroutine(ref _pathRoutine);
		if (unlocked)
		{
			_path.IsReversed = _reverse;
			_pathRoutine = StartCoroutine(StartPathRoutine(_path));
		}
	}

	protected virtual IEnumerator StartPathPrepareRoutine(PathData _data)
	{
		Vector3[] _path = _data.Path;
		// Faces from the first to the second point, or from the last to the second-to-last when
		// reversed, flattened to the horizontal plane.
		Quaternion targetRotation = Quaternion.LookRotation((_path[(!_data.IsReversed) ? 1 : (_path.Length - 2)] - _path[(!_data.IsReversed) ? 0 : (_path.Length - 1)]).SetY(0f));
		Quaternion startRotation = base.transform.rotation;
		float w = 0f;
		// Tilt is paused during the turn and restored afterward only if it was running before.
		bool tiltEnabled = !tiltRoutineDone;
		ToggleTilt(active: false);
		if (UseOrientPath())
		{
			if (!instantRotation)
			{
				float angleDifference = Mathf.Abs(Mathf.DeltaAngle(startRotation.eulerAngles.y, targetRotation.eulerAngles.y));
				// Larger turns run slower. 180° gives 90 / 181 ≈ 0.5 per second, about 2 s. Small
				// turns are capped at 4, about 0.25 s.
				float timestep = Mathf.Min(4f, 90f / (angleDifference + 1f));
				while (w < 1f)
				{
					yield return null;
					w = Mathf.Min(1f, w + Time.deltaTime * timestep);
					base.transform.rotation = Quaternion.Euler(0f, Mathf.LerpAngle(startRotation.eulerAngles.y, targetRotation.eulerAngles.y, Easing.easeInOutSine(0f, 1f, Mathf.Clamp01(w))), 0f);
				}
			}
			else
			{
				base.transform.rotation = Quaternion.Euler(0f, targetRotation.eulerAngles.y, 0f);
			}
		}
		yield return null;
		if (tiltEnabled)
		{
			ToggleTilt(active: true);
		}
	}

	protected IEnumerator StartPathRoutine(PathData _data)
	{
		PathBegin(_data);
		for (int i = Reactors.Length - 1; i >= 0; i--)
		{
			Reactors[i].PathBegin(_data);
		}
		yield return StartCoroutine(StartPathPrepareRoutine(_data));
		Transform trans = base.transform;
		// Trip duration in seconds is route length over speed, so pos moves from 0 to 1 in that
		// time.
		float time = _data.Length / (IsSpeedUp ? speedSpeedup : speed);
		float pos = 0f;
		float timestep = 1f / time;
		Vector3[] _path = _data.Path;
		Quaternion[] _rotation = _data.Rotation;
		int numSections = _path.Length;
		float min;
		float max;
		if (!_data.IsReversed)
		{
			min = 0f;
			max = 1f;
		}
		else
		{
			// A reversed route swaps the ends so the eased parameter runs from 1 to 0.
			min = 1f;
			max = 0f;
		}
		Transform parent = trans.parent;
		// Points in the parent's space, used only for the end position passed to PathDone. This
		// requires the transform to have a parent.
		Vector3[] prePath = new Vector3[_path.Length];
		for (int i = prePath.Length - 1; i >= 0; i--)
		{
			prePath[i] = parent.InverseTransformPoint(_path[i]);
		}
		while (pos < 1f)
		{
			Vector3 prev = trans.position;
			float posEased = pathEasing(min, max, pos);
			Vector3 pnt = iTween.Interp(_path, posEased);
			// Example: 10 points and posEased 0.55 give 5.5, so target 5 and u 0.5 for the
			// rotation blend.
			int target = Mathf.Min(Mathf.FloorToInt(posEased * numSections), numSections - 1);
			float u = posEased * numSections - target;
			// Moves 90% of the way to the sampled point each frame, which smooths jumps.
			trans.position = Vector3.Lerp(trans.position, pnt, 0.9f);
			Quaternion rot = Interp(_rotation[target], _rotation.GetClamped(target + 1), u);
			OnMove(trans, prev, pnt, rot);
			for (int i = Reactors.Length - 1; i >= 0; i--)
			{
				Reactors[i].OnMove(trans.parent, prev, pnt, rot);
			}
			pos += Time.deltaTime * timestep;
			yield return null;
		}
		// Cleared before PathDone, which may call Set, so Set finds no routine to stop.
		_pathRoutine = null;
		PathDone(trans, trans.position, iTween.Interp(prePath, 1f), _rotation.GetClamped(numSections));
		for (int i = Reactors.Length - 1; i >= 0; i--)
		{
			Reactors[i].PathDone(trans, trans.position, iTween.Interp(prePath, 1f), _rotation.GetClamped(numSections));
		}
		PathDone(_data);
	}

	protected static Quaternion Interp(Transform _a, Transform _b, float _amount)
	{
		return Interp(_a.rotation, _b.rotation, _amount);
	}

	/// <summary>
	/// Clamping the amount makes SlerpUnclamped stay between the two rotations.
	/// </summary>
	protected static Quaternion Interp(Quaternion _a, Quaternion _b, float _amount)
	{
		return Quaternion.SlerpUnclamped(_a, _b, Mathf.Clamp01(_amount));
	}

	protected virtual void OnMove(Transform _trans, Vector3 _positionPrevious, Vector3 _positionCurrent, Quaternion _nodeRotation)
	{
	}

	protected virtual void PathBegin(PathData _data)
	{
		available = false;
		IsMoving = false;
		foreach (Collider collider in colliders)
		{
			collider.enabled = false;
		}
	}

	protected virtual void PathDone(Transform _trans, Vector3 _positionPrevious, Vector3 _positionCurrent, Quaternion _nodeRotation)
	{
	}

	protected virtual void PathDone(PathData _data)
	{
		IsSpeedUp = false;
		IsMoving = false;
		// A finished outgoing leg (IsGoingBack) leaves the vehicle unavailable and immediately
		// starts the forward route home.
		available = !IsGoingBack;
		if (!available)
		{
			IsGoingBack = false;
			IsPathReversed = false;
			Set(pathFwd);
			return;
		}
		OnReturn();
		foreach (Collider collider in colliders)
		{
			collider.enabled = true;
		}
	}

	/// <summary>
	/// Approximates a time-based spring with 1 ms lerp steps, capped at 1 s. At deltaTime 0.016 and
	/// strength 5, 16 steps of 0.005 leave about 92% of the gap.
	/// </summary>
	private static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		if (deltaTime > 1f)
		{
			deltaTime = 1f;
		}
		int steps = Mathf.RoundToInt(deltaTime * 1000f);
		deltaTime = 0.001f * strength;
		for (int i = 0; i < steps; i++)
		{
			from = Mathf.Lerp(from, to, deltaTime);
		}
		return from;
	}

	public void ToggleTilt(bool active)
	{
		// Acts only when the requested state differs from the current one. The string form lets
		// StopCoroutine find the routine by name.
		if (active != !tiltRoutineDone)
		{
			if (active)
			{
				StartCoroutine("TiltRoutine");
				return;
			}
			StopCoroutine("TiltRoutine");
			tiltRoutineDone = true;
			foreach (Transform pivot in tiltPivots)
			{
				pivot.localRotation = Quaternion.identity;
			}
		}
	}

	private IEnumerator TiltRoutine()
	{
		tiltRoutineDone = false;
		float yRotation = base.transform.localRotation.eulerAngles.y;
		while (true)
		{
			// Yaw change since the last frame, as previous minus current. A 2° right turn adds -30
			// at tiltPower 15, so the pivots pitch by +30 before the spring decays it.
			float yawDelta = Mathf.DeltaAngle(base.transform.localRotation.eulerAngles.y, yRotation);
			yRotation = base.transform.localRotation.eulerAngles.y;
			mAngle += yawDelta * tiltPower;
			mAngle = SpringLerp(mAngle, 0f, 5f, Time.deltaTime);
			foreach (Transform pivot in tiltPivots)
			{
				pivot.localRotation = Quaternion.Euler(0f - mAngle, 0f, 0f);
			}
			yield return null;
		}
	}

	protected void ToggleWiggle(bool active)
	{
		// The tweener is added to the GameObject on first use. Its callback maps the value through
		// both curves, scaled by wigglePower.
		if (!wiggleTweener)
		{
			wiggleTweener = base.gameObject.AddComponent<FloatLinearTweener>();
			wiggleTweener.Set(0f, 0f, 1f, 0.5f, 0.5f, delegate(float value)
			{
				wigglePivot.localPosition = originalWigglePosition + new Vector3(0f, wigglePositionCurve.Evaluate(value) * wigglePower, 0f);
				wigglePivot.localRotation = Quaternion.Euler(0f, 0f, wiggleRotationCurve.Evaluate(value) * wigglePower);
			});
		}
		if (active)
		{
			wiggleTweener.to = 1f;
			// While active, the finish callback restarts the tweener in the opposite direction
			// according to the flag it receives, so it keeps looping.
			wiggleTweener.onFinished = delegate(bool value)
			{
				if (value)
				{
					wiggleTweener.PlayReverse();
				}
				else
				{
					wiggleTweener.PlayForward();
				}
			};
			wiggleTweener.PlayForward();
		}
		else
		{
			// Turning off sets the target to 0.5 and removes the loop callback, so it plays
			// forward once and stops.
			wiggleTweener.to = 0.5f;
			wiggleTweener.onFinished = null;
			wiggleTweener.PlayForward();
		}
	}
}
