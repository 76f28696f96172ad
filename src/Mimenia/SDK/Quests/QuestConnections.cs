using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Ties quests to the rest of the game: where a task's progress comes from, and which quests
	/// are running, for anything that listens.
	/// </summary>
	public static class QuestConnections
	{
		public static event Action<QuestInfo> OnActive;
		public static event Action<QuestInfo> OnDone;

		static readonly List<QuestInfo> active = new List<QuestInfo>();

		public static IList<QuestInfo> Active
		{
			get { return active.AsReadOnly(); }
		}

		/// <summary>
		/// Tasks counted from the world as it is now (owned items) are not saved; any other task
		/// keeps and saves its own progress.
		/// </summary>
		public static bool NeedSaveProgress(QuestTaskType _type)
		{
			return _type != QuestTaskType.Items_Get;
		}

		/// <summary>
		/// Live progress of an unsaved task: the current player's count of the item, at most the
		/// count the task asks for.
		/// </summary>
		public static int GetTaskProgress(QuestTask _task)
		{
			if (_task.type != QuestTaskType.Items_Get || Player.Current == null)
				return 0;
			return Mathf.Min(Player.Current.Items.ItemCount(_task.itemID), _task.itemCount);
		}

		public static void SetActive(QuestInfo _quest)
		{
			if (active.Contains(_quest))
				return;
			active.Add(_quest);
			OnActive?.Invoke(_quest);
		}

		public static void SetDone(QuestInfo _quest)
		{
			active.Remove(_quest);
			OnDone?.Invoke(_quest);
		}
	}
}
