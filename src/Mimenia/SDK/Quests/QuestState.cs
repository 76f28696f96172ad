namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Saved as a number. None is a quest not yet given out; AddQuest makes it Active.
	/// </summary>
	public enum QuestState : byte
	{
		None,
		Active,
		Complete
	}
}
