/*
 * Quest list reached through the static Instance set in Awake; indexing by id gives the first
 * non-null match, or null.
 */
using System.Collections.Generic;
using UnityEngine;

// All quests by id.
public class QuestDatabase : MonoBehaviour
{
	public static QuestDatabase Instance;

	public List<QuestData> Quests = new List<QuestData>();

	public QuestData this[int _id]
	{
		get { return Quests.Find(q => q != null && q.id == _id); }
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
