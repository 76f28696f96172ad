namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Who gives a quest; saved as a byte. The lower-case names are tracked quest kinds with no
	/// manager of their own.
	/// </summary>
	public enum QuestType : byte
	{
		Citizen,
		Board,
		Boat,
		Camelcade,
		Delivery,
		CLICKER_TAP,
		complete_arbitrary_order_quest
	}
}
