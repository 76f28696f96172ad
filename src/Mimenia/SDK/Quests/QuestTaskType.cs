namespace Mimenia.SDK.Quests
{
	public enum QuestTaskType : byte
	{
		Items_Get  // have the items; progress is the owned count, read live
	}
}
