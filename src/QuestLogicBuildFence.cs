/*
 * Reuses the build quest but measures progress as the number of the player's buildings that carry
 * a fence of the Data kind. Events, target and display come from the base class.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;

public class QuestLogicBuildFence : QuestLogicBuild
{
	public new const string Name = "Quests/BuildFence";

	public new const string Description = "Построить указанное количество заборов.";

	public override int GetProgress()
	{
		int count = 0;
		foreach (var entity in Player.Current.Entities.GetEntities(EntityCategory.BUILDING))
		{
			// Each building adds at most one, because FenceExists answers per building.
			if (HouseFenceBuilder.Instance.FenceExists(entity.ID, Data.id))
			{
				count++;
			}
		}
		return count;
	}
}
