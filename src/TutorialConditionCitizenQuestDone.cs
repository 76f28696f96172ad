/*
 * Completes when any selected citizen target raises OnSold. Begin keeps only the EntityCitizen
 * entries of Owner.Targets and subscribes to each of them. If there are no targets, or none of
 * them is a citizen, it logs an error and completes at once. End unsubscribes and drops the list.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialConditionCitizenQuestDone : TutorialCondition
{
    public const string Name = "Conditions/QuestDoneCitizen";
    List<EntityCitizen> citizens;

    /// <summary>
    /// The citizen and quest arguments are not inspected, so a sale by any one subscribed citizen
    /// is enough.
    /// </summary>
    void citizen_OnSold(EntityCitizen citizen, QuestInfo quest)
    {
        Complete();
    }

    protected override void Begin()
    {
        if(Owner.Targets.Count == 0)
        {
            Debug.LogError("No targets selected. Can't select a quest");
            Complete();
            return;
        }

        citizens = new List<EntityCitizen>();
        // Walking backwards stores the citizens in reverse target order, which has no effect here
        // because each one only gets the same handler.
        for(var i = Owner.Targets.Count-1; i >= 0; --i)
        {
            var citizen = Owner.Targets[i] as EntityCitizen;
            if (citizen != null)
            {
                citizens.Add(citizen);
            }
        }

        if(citizens.Count == 0)
        {
            Debug.LogError("No customers selected! Aborting!");
            Complete();
            return;
        }

        foreach (var citizen in citizens)
        {
            citizen.OnSold += citizen_OnSold;
        }
    }

    protected override void End()
    {
        foreach (var citizen in citizens)
        {
            citizen.OnSold -= citizen_OnSold;
        }
        citizens = null;
    }

}
