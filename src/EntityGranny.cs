/*
 * While the tutorial runs, makes the granny use her first generator and accept a quest whenever
 * she has none. The tutorial lasts until she completes a quest, and only while the special quest
 * tagged "Granny" is playing.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Road;
using Pathfinding;
using UnityEngine;


public class EntityGranny : EntityCitizen
{
    private bool isFirstQuest = true;

    public override TaskData MainGenerator
    {
        get { return Generators[IsTutorial() ? 0 : 1]; }
    }

    protected override bool CanTakeQuest()
    {
        if (IsTutorial() && Quest == null)
            return true;

        return base.CanTakeQuest();
    }

    protected override void CompleteQuest()
    {
        isFirstQuest = false;
        base.CompleteQuest();
    }

    public bool IsTutorial()
    {
        return isFirstQuest && Player.Current.Quests.IsPlaying(Player.Current.Quests.QuestsSpecial.Quests.ToList().Find(x => x.Title.Tag == "Granny"));
    }
}
