/*
 * Completes when any selected customer is waiting for a quest that is ready. Begin gathers the
 * EntityCustomer targets; if there are none, it logs an error and completes. Otherwise it checks
 * each customer at once. Later it rechecks all customers whenever the player's items change or a
 * customer arrives. End removes both kinds of handler and drops the list.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialConditionQuestDone : TutorialCondition
{
	public const string Name = "Conditions/QuestDoneCustomer";

	List<EntityCustomer> customers;
	
    protected override void Begin()
    {
		// The list is created before the early-exit checks, so End always has a list to iterate,
		// even after an early completion.
		customers = new List<EntityCustomer>();
        if(Owner.Targets.Count == 0)
        {
            Debug.LogError("No targets selected. Can't select a quest");
            Complete();
            return;
        }

		for(var i = Owner.Targets.Count-1; i >= 0; --i)
		{
			var customer = Owner.Targets[i] as EntityCustomer;
			if (customer != null)
			{
				customers.Add(customer);
			}
		}

        if(customers.Count == 0)
        {
			Debug.LogError("No customers selected! Aborting!");
			Complete();
			return;
        }
		
		// Subscribed before the loop, so the item handler is already attached even if a customer
		// is found ready partway through the loop.
		Player.Current.Items.ItemsUpdatedEvent += ItemsCheck;
		
        foreach(var customer in customers)
        {
            if(customer.IsWaitingForQuest && customer.Quest.ready)
            {
                Complete();
				return;
            }
            customer.OnArrived += CustomerCheck;
        }
    }

    void ItemsCheck(int _pId,int _pCount, StatisticTag pStatisticTag)
    {
		Check();
	}

	void CustomerCheck(EntityCustomer _entityCustomer)
	{
		Check();
	}
	
	/// <summary>
	/// Scans every customer; the first one that is waiting with a ready quest completes the step.
	/// </summary>
	void Check()
	{
		foreach(var customer in customers)
		{
			if(customer.IsWaitingForQuest && customer.Quest.ready)
			{
				Complete();
				return;
			}
		}
	}
	
    protected override void End()
    {
        Player.Current.Items.ItemsUpdatedEvent -= ItemsCheck;
        foreach (var customer in customers)
        {
            customer.OnArrived -= CustomerCheck;
        }
	    customers = null;
    }
}
