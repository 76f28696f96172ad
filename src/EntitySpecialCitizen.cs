/*
 * Picks the first generator while any of its premade quests is available or already active, and
 * the second generator otherwise.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Quests;
using Extensions = Mimenia.SDK.Extensions;
using ComponentMapObjectData = Mimenia.SDK.Entities.ComponentMapObjectData;

public class EntitySpecialCitizen : EntityCitizen
{
    public override TaskData MainGenerator
    {
        get { return Generators[Generators[0].PremadeQuests.Contains(x => Player.CitizenQuests.checkAvaliable(x) || Player.CitizenQuests.ActiveQuests.Contains(x)) ? 0 : 1]; }
    }
}
