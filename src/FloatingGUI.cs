/*
 * All state lives in a static dictionary from owner key to an entry of arrows and hand steps. A
 * hidden Runner object, made on first use, positions every view in LateUpdate. ArrowShow and
 * HandBegin create an entry, HandAppend works only after HandBegin, and Hide destroys the views
 * and drops the entry. Apply only switches views on or off; positions come from UpdateAll.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

// Arrows and a pointing hand that float over targets for whoever shows them (a tutorial, a quest
// stage, a window), kept by that key until it hides them. The hand moves from its first target
// through the appended ones, then starts over.
public static class FloatingGUI
{
	public const float ArrowDistance = 1.5f;
	public const float HandStepTime = 1f;

	private class Arrow
	{
		public Transform Target;
		public Vector3 Side;
		public GameObject View;
	}

	private class HandStep
	{
		public Transform Target;
		public Vector3 Offset;
		public Easing.EaseFunction Ease;
	}

	private class Entry
	{
		public readonly List<Arrow> Arrows = new List<Arrow>();
		public readonly List<HandStep> Hand = new List<HandStep>();
		public GameObject HandView;
		public float HandStart;
		public bool Visible = true;
	}

	private class Runner : MonoBehaviour
	{
		private void LateUpdate()
		{
			UpdateAll();
		}
	}

	/// <summary>
	/// Keys use the key object's own equality, so the same owner object must be passed to show and
	/// to hide.
	/// </summary>
	private static readonly Dictionary<object, Entry> entries = new Dictionary<object, Entry>();
	private static Runner runner;

	private static Transform Root
	{
		get
		{
			// Made lazily, and made again if the runner object has been destroyed.
			if (runner == null)
				runner = new GameObject("FloatingGUI").AddComponent<Runner>();
			return runner.transform;
		}
	}

	private static Entry Get(object _key)
	{
		Entry entry;
		if (!entries.TryGetValue(_key, out entry))
		{
			entry = new Entry();
			entries.Add(_key, entry);
		}
		return entry;
	}

	public static void SetVisible(object _key, bool _visible = true)
	{
		Entry entry;
		if (_key == null || !entries.TryGetValue(_key, out entry))
			return;
		entry.Visible = _visible;
		Apply(entry);
	}

	public static bool DoesExists(EntityBase _entity)
	{
		if (_entity == null || _entity.ViewObjectTransform == null)
			return false;
		Transform view = _entity.ViewObjectTransform;
		// True when any arrow targets the entity's view object or one of its children.
		foreach (Entry entry in entries.Values)
			foreach (Arrow arrow in entry.Arrows)
				if (arrow.Target != null && (arrow.Target == view || IsInside(arrow.Target, view)))
					return true;
		return false;
	}

	public static void ArrowShow(object _key, Transform _target, Vector3 _side, float _rotation = 0f)
	{
		if (_key == null || _target == null)
			return;
		Entry entry = Get(_key);
		GameObject view = new GameObject("Arrow");
		view.transform.SetParent(Root, false);
		// Rotation is around z only; the position is set each frame in UpdateAll.
		view.transform.rotation = Quaternion.Euler(0f, 0f, _rotation);
		entry.Arrows.Add(new Arrow { Target = _target, Side = _side, View = view });
		Apply(entry);
	}

	public static void HandBegin(object _key, Transform _target, Easing.EaseFunction _ease)
	{
		if (_key == null || _target == null)
			return;
		Entry entry = Get(_key);
		// Begin restarts the path: old steps are dropped and the timer resets, while the hand
		// object is reused.
		entry.Hand.Clear();
		if (entry.HandView == null)
		{
			entry.HandView = new GameObject("Hand");
			entry.HandView.transform.SetParent(Root, false);
		}
		entry.Hand.Add(new HandStep { Target = _target, Ease = _ease ?? Easing.easeInOutSine });
		entry.HandStart = Time.time;
		Apply(entry);
	}

	// A step without its own easing moves like the step before it.
	public static void HandAppend(object _key, Transform _target, Easing.EaseFunction _ease = null, Vector3 _offset = default(Vector3))
	{
		Entry entry;
		if (_key == null || _target == null || !entries.TryGetValue(_key, out entry) || entry.Hand.Count == 0)
			return;
		entry.Hand.Add(new HandStep { Target = _target, Offset = _offset, Ease = _ease ?? entry.Hand[entry.Hand.Count - 1].Ease });
	}

	public static void Hide(object _key)
	{
		Entry entry;
		if (_key == null || !entries.TryGetValue(_key, out entry))
			return;
		foreach (Arrow arrow in entry.Arrows)
			if (arrow.View != null)
				Object.Destroy(arrow.View);
		if (entry.HandView != null)
			Object.Destroy(entry.HandView);
		// Calling Hide and then showing again gives a fresh entry with no old arrows or steps.
		entries.Remove(_key);
	}

	private static void Apply(Entry _entry)
	{
		foreach (Arrow arrow in _entry.Arrows)
			if (arrow.View != null)
				arrow.View.SetActive(_entry.Visible && arrow.Target != null);
		if (_entry.HandView != null)
			_entry.HandView.SetActive(_entry.Visible && _entry.Hand.Count > 0);
	}

	private static void UpdateAll()
	{
		foreach (Entry entry in entries.Values)
		{
			foreach (Arrow arrow in entry.Arrows)
			{
				if (arrow.View == null)
					continue;
				if (arrow.Target == null)
				{
					arrow.View.SetActive(false);
					continue;
				}
				// Side gives only the direction; the arrow sits ArrowDistance from the target. For
				// example, side (2,0,0) places it 1.5 units along +x.
				arrow.View.transform.position = arrow.Target.position + arrow.Side.normalized * ArrowDistance;
			}
			if (entry.HandView != null && entry.Hand.Count > 0)
				entry.HandView.transform.position = HandPosition(entry);
		}
	}

	private static Vector3 HandPosition(Entry _entry)
	{
		List<HandStep> steps = _entry.Hand;
		if (steps.Count == 1)
			return StepPoint(steps[0]);
		float time = (Time.time - _entry.HandStart) / HandStepTime;
		// n steps make n−1 moves of HandStepTime each, and the hand jumps back to the first step
		// after the last. Example with 3 steps at 2.5 s: segment is 2 % 2 = 0 and t is 0.5, so the
		// hand is halfway through the first move.
		int segment = Mathf.FloorToInt(time) % (steps.Count - 1);
		float t = time - Mathf.Floor(time);
		HandStep from = steps[segment];
		HandStep to = steps[segment + 1];
		// The destination step's easing shapes each move, and LerpUnclamped keeps overshooting
		// curves such as easeInOutBack.
		return Vector3.LerpUnclamped(StepPoint(from), StepPoint(to), to.Ease(0f, 1f, t));
	}

	private static Vector3 StepPoint(HandStep _step)
	{
		// With its target destroyed, a step uses its offset alone as a world position.
		return _step.Target != null ? _step.Target.position + _step.Offset : _step.Offset;
	}

	private static bool IsInside(Transform _child, Transform _parent)
	{
		for (Transform t = _child.parent; t != null; t = t.parent)
			if (t == _parent)
				return true;
		return false;
	}
}
