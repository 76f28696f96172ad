/*
 * Lists the kinds of quest reward, stored in a byte; items is the only kind.
 */
namespace Mimenia.SDK.Quests
{
	public enum QuestRewardType : byte
	{
		Items
	}
}
