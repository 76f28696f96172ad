/*
 * Lists quest complexities: generated, premade and challenge quests.
 */
namespace Mimenia.SDK.Quests
{
	public enum QuestComplexity
	{
		Generated,
		Premade,
		Challenge
	}
}
