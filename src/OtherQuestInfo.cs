/*
 * Tracks a delivery order's tasks through the active, ready and done states, raising OnTaskChanged
 * only when a task's state actually changes, and saves the tasks as a JSON array of task objects.
 */
using System;
using Mimenia.SDK;

// A delivery order: its tasks, each loaded on its own.
public class OtherQuestInfo
{
	public OtherQuestTask[] tasks;

	public event Action<OtherQuestTask> OnTaskChanged;

	public OtherQuestInfo(OtherQuestTask[] _tasks)
	{
		tasks = _tasks ?? new OtherQuestTask[0];
	}

	// The goods are at hand (held or bought) and wait to be loaded.
	public void SetTaskLoad(OtherQuestTask _task)
	{
		if (_task == null || _task.State != OtherQuestState.active)
			return;
		_task.State = OtherQuestState.ready;
		Changed(_task);
	}

	public void SetTaskDone(OtherQuestTask _task)
	{
		if (_task == null || _task.State == OtherQuestState.done)
			return;
		_task.State = OtherQuestState.done;
		Changed(_task);
	}

	public bool IsDone
	{
		// Null tasks count as done, so an order with no tasks is done at once.
		get { return Array.TrueForAll(tasks, t => t == null || t.State == OtherQuestState.done); }
	}

	private void Changed(OtherQuestTask _task)
	{
		if (OnTaskChanged != null)
			OnTaskChanged(_task);
	}

	public JsonArray Serialize()
	{
		JsonArray array = new JsonArray(tasks.Length);
		foreach (OtherQuestTask task in tasks)
			if (task != null)
				array.Add(task.Serialize());
		return array;
	}

	public static OtherQuestInfo Deserialize(JsonArray _data)
	{
		// The order is made before its tasks so that each loaded task can refer back to it.
		// Entries that are not objects, or that lack their required item, are dropped.
		OtherQuestInfo info = new OtherQuestInfo(null);
		if (_data == null)
			return info;
		System.Collections.Generic.List<OtherQuestTask> list = new System.Collections.Generic.List<OtherQuestTask>();
		foreach (object t in _data)
		{
			OtherQuestTask task = t is JsonObject ? OtherQuestTask.Deserialize(info, (JsonObject)t) : null;
			if (task != null)
				list.Add(task);
		}
		info.tasks = list.ToArray();
		return info;
	}
}
