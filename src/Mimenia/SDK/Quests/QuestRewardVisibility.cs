namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Whether the player sees a reward while the quest is active; saved as a byte.
	/// </summary>
	public enum QuestRewardVisibility : byte
	{
		Normal,
		Hidden
	}
}
