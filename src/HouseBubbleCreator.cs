/*
 * Controls the bubbles over producer entities owned by the current player. Init subscribes
 * handlers to static producer and drag events at startup, and each handler ignores other players'
 * entities. When a producer is ready, one drop bubble is shown per distinct item id. Start and
 * collect hide bubbles unless a drop is pending. Idle businesses and farms swap their indicator to
 * the BZzz bubble after one second. Dragging a producer shows recipe hints on idle producers of
 * the same kind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Entities;
using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities.Behaviours;
using System.Linq;

public static class HouseBubbleCreator
{
	/// <summary>
	/// Runs Init at load without any instance, so the subscriptions exist before producer events
	/// fire.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	static void Init()
	{
		EntityProducer.OnReady += ShowBubble;
		EntityProducer.OnIdle += OnIdle;
		EntityProducer.OnCollect += OnCollect;
		EntityProducer.OnStart += OnStart;
        UIEventManager.OnProducerDragStart += OnProducerDragStart;
	}

    private static void OnProducerDragStart(EntityBase entity)
    {
        if (!entity.Player.IsCurrent() || entity is EntityBuilder)
            return;
        // Farms match other farms with the same IsAnimal flag; every other producer matches
        // entities of its own category.
        List<EntityBase> entities = entity.EntityData.Category != EntityCategory.Farm ? entity.Player.Entities.GetEntities(entity.EntityData.Category) : entity.Player.Entities.GetEntities(e => { EntityFarm farm = e as EntityFarm; return farm != null && farm.IsAnimal == ((EntityFarm)entity).IsAnimal; });

        foreach (var item in entities)
        {
            EntityProducer entityProducer = item as EntityProducer;
            if (entityProducer != null && entityProducer.IsIdle())
            {
                var list = entityProducer.jobs.Settings.RecipeList;

                // Only producers with exactly one recipe get a hint, showing the first component's
                // count and icon and the output icon.
                if (list.Count == 1)
                {
                    Mimenia.SDK.Items.Item firstComponent = list[0].Components[0];
                    Bubbles.HideAll(item.BubbleNode, false);
                    // Stops the most recent delayed swap so it cannot replace the hint a second
                    // later.
                    if (changeBubble != null)
                        entityProducer.Controller.StopCoroutine(changeBubble);
                    Bubbles.ShowCustom(item.BubbleNode, "ind", Bubbles.BZzz());
                    Bubbles.ShowCustom(item.BubbleNode, "reciept", Bubbles.BReceipt((int)firstComponent.Count, firstComponent.Data.icon, list[0].Item.Data.icon));
                }
            }
        }
    }

    static void OnStart(EntityProducer _entityProducer)
	{
		if (!_entityProducer.Player.IsCurrent())
			return;
		if (!_entityProducer.jobs.GotDrop())
			Bubbles.HideAll(_entityProducer.BubbleNode, false);
	}

	static void OnCollect(EntityProducer _entityProducer)
	{
		if (!_entityProducer.Player.IsCurrent())
			return;
		if (!_entityProducer.jobs.GotDrop())
			Bubbles.HideAll(_entityProducer.BubbleNode, true);
	}

	static void OnIdle(EntityProducer _entityProducer)
	{
		if (!_entityProducer.Player.IsCurrent())
			return;
		// Nothing changes while a job exists or a drop is waiting.
		if (_entityProducer.jobs.GotJob() || _entityProducer.jobs.GotDrop())
			return;
		if ((_entityProducer is EntityBusiness) || (_entityProducer is EntityFarm))
		    changeBubble = _entityProducer.Controller.StartCoroutine(WaitAndChangeBubble(_entityProducer));
		else
			Bubbles.Hide(_entityProducer.BubbleNode, "ind");
	}

	/// <summary>
	/// Shared by all producers, so each new idle swap overwrites the handle of the previous one.
	/// </summary>
	static Coroutine changeBubble;
	static IEnumerator WaitAndChangeBubble(EntityProducer _entityProducer)
	{
        yield return new WaitForSeconds(1f);
		Bubbles.Hide(_entityProducer.BubbleNode, "ind");
		Bubbles.ShowCustom(_entityProducer.BubbleNode, "ind", Bubbles.BZzz());
	}

	static void ShowBubble(EntityProducer _house)
	{
		if (!_house.Player.IsCurrent())
			return;
		var bubbleNode = _house.BubbleNode;
		if (bubbleNode == null)
			return;
		Bubbles.Hide(bubbleNode, "ind");
		var drop = _house.GetDrop();
		if (drop.Length == 0)
			return;
        // shownIds holds the item ids already shown, giving one bubble per item type. Drops A, A, B
        // give two bubbles.
        List<IconBubble> bubbles = new List<IconBubble>();
        List<int> shownIds = new List<int>();
        for (int i = 0; i < drop.Length; i++)
        {
			if (!shownIds.Contains(drop [i].AsItem.id))
			{
				shownIds.Add(drop [i].AsItem.id);
				bubbles.Add(Bubbles.BDrop(drop [i].AsItem.icon));
			}
        }
		
        Bubbles.ShowCustom(_house.BubbleNode, "drop", 2f, bubbles.ToArray());
	}
}
