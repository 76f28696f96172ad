/*
 * Unity property attribute that stores the quest type it applies to.
 */
using UnityEngine;

public class QuestGiverAttribute : PropertyAttribute {
	public Mimenia.SDK.Quests.QuestType type;

	public QuestGiverAttribute(Mimenia.SDK.Quests.QuestType type) {
		this.type = type;
	}
}
