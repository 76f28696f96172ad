/*
 * A quest where the player must gain a computed amount of one item, sized from what their producer
 * buildings craft. ObjectiveMoney.Generate adds up each producer's recipe output for the item,
 * scales the sum and rounds it up to whole hundreds. It also derives a click count, which sets the
 * cost and bonus rewards. QuestLogicCollectMoney listens to item updates from start until end and
 * adds each gain of that item to Progress, completing once Required is reached. Show points at the
 * producers that are ready, then at any producer of the item, and otherwise opens the building
 * shop.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

/// <summary>
/// Objective нужно собрать определенное количество денег.
/// </summary>
[Serializable]
public class ObjectiveMoney : Objective
{
    [NonSerialized] public int Progress;
    [Tooltip("Коэфициент для расчета необходимого количества денег. 1.0 означает ровно столько, сколько игрок получает дохода со всех своих зданий")]
    public float Koef = 1f;

    public int Required { get; private set; }

    public int ClickCount { get; private set; }

    public void Generate(ItemData _currencyType)
    {
        List<EntityProducer> producers = Player.Current.Entities.GetEntities<EntityProducer>();
        int requiredAmount = 0;
        int count = 0;
        foreach (EntityProducer producer in producers)
        {
            ItemCraftData recipe = producer.jobs.Settings.GetRecipe(_currencyType);
            if (recipe == null) continue;
            requiredAmount += (int) recipe.Item.Count;
            count++;
        }
        Progress = 0;
        // Example: recipes yielding 120 and 80 with Koef 1.5 give 200 * 1.5 * 0.01 = 3.0, ceil 3,
        // so Required is 300. Any remainder rounds up to the next hundred.
        Required = Mathf.CeilToInt(requiredAmount * Koef * 0.01f) * 100;
        // Only producers that have a recipe for the item are counted: 2 of them with Koef 1.5
        // gives ceil(3.0) = 3.
        ClickCount = Mathf.CeilToInt(count*Koef);
    }

    public override JsonObject Serialize()
    {
        JsonObject json = base.Serialize();
        json["p"] = Progress;
        json["m"] = Required;
        json["c"] = ClickCount;
        return json;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        Required = JSONHelper.Get<int>(_data, "m");
        Progress = JSONHelper.Get<int>(_data, "p");
        // When "c" is absent (default -1) or not positive, ClickCount is worked out again from the
        // count of all producers, without the recipe filter that Generate applies.
        ClickCount = JSONHelper.Get(_data, "c", -1);
        if (ClickCount <= 0)
        {
            ClickCount = Mathf.CeilToInt(Player.Current.Entities.GetEntities<EntityProducer>().Count * Koef);
        }
    }
}

/// <summary>
/// Quest нужно собрать определенное количество денег
/// </summary>
public class QuestLogicCollectMoney : QuestLogic<ObjectiveMoney>
{
    public const string Name = "Quests/CollectByRecipe";
    public const string Description = "Игрок должен иметь на счету определенное количество предметов чтобы завершить данный квест.";

    public ItemData ItemType;
    [SerializeField]
    protected ItemFloat[] RewardPerClick = new ItemFloat[0];

    protected override void OnGenerate()
    {
        Obj.Generate(ItemType);
    }

    public override bool ShouldAbandon()
    {
        // A ClickCount of zero, for example when no producer has a recipe for the item, abandons
        // the quest.
        return Obj.ClickCount <= 0;
    }
    
    protected override void OnStart()
    {
        // If saved progress already meets the target, the quest completes without subscribing, and
        // OnEnd's unsubscribe then has nothing to remove.
        if (CheckComplete()) return;
        Player.Current.Items.ItemsUpdatedEvent += CheckChanged;
    }

    protected override void OnEnd()
    {
        Player.Current.Items.ItemsUpdatedEvent -= CheckChanged;
    }

    private void CheckChanged(int _pId, int _pCount, StatisticTag pStatisticTag)
    {
        // Only gains of this item count; negative counts such as spending are ignored, so progress
        // never goes down.
        if (_pId != ItemType.id || _pCount < 0) return;
        Obj.Progress += _pCount;
        onProgressUpdate.Execute();
        CheckComplete();
    }

    private bool CheckComplete()
    {
        if (Obj.Progress >= Obj.Required)
        {
            Complete();
            return true;
        }
        return false;
    }

    public override int GetCost()
    {
        // Outside play mode, or before an objective exists, the cost is -100.
        return Obj == null || !Application.isPlaying ? -100 : Obj.ClickCount;
    }

    public override Item[] GetBonusReward()
    {
        if (Obj == null) return null;
        Item[] items = new Item[RewardPerClick.Length];
        // Each reward entry is multiplied by ClickCount and rounded, and it keeps its index from
        // RewardPerClick.
        for (int i = RewardPerClick.Length - 1; i >= 0; --i)
        {
            items[i] = (RewardPerClick[i]*Obj.ClickCount).Round();
        }
        return items;
    }

    public override QuestActions.Objective GetObjectivesInfo()
    {
        // Without an objective, the text and the progress bar fall back to 500 required and 0
        // progress.
        return new QuestActions.Objective(
            this, 
            Language.Get("QuestMoneyCollect", ItemType.name.CapitalLocalize(), (Obj != null ? Obj.Required : 500).ToString()),
            Language.Get(ItemType.name + "_info"), ItemType.icon,
            (Obj != null ? Obj.Progress : 0), (Obj != null ? Obj.Required : 500)
            );
    }

    public override void Show()
    {
        // Returns early when the quest has no owning actions.
        if (OwnerActions == null) return;
        // получить все здания
        List<EntityBase> entities = Player.Current.Entities.GetEntities(typeof(EntityProducer));
        
        // выбрать те, которые уже чего-нибудь произвели
        List<EntityBase> itemsReady = new List<EntityBase>(entities.Count);
        // The loop runs backwards so that RemoveAt keeps the remaining indices valid. Afterwards
        // entities holds only the producers that can make the item.
        for (int i = entities.Count - 1; i >= 0; --i)
        {
            EntityProducer entityProducer = (EntityProducer)entities[i];
            if (entityProducer == null || !entityProducer.jobs.Settings.GotRecipe(ItemType))
            {
                entities.RemoveAt(i);
            }
            else if (entityProducer.jobs.GotDrop())
            {
                itemsReady.Add(entityProducer);
            }
        }

        // если таких нет - показать первое попавшееся
        if (itemsReady.Count == 0)
        {
            if (entities.Count > 0)
            {
                // Shows every producer that can make the item, with a floating message that none
                // of them has anything ready yet.
                ShowObject(entities, false);
                SoaringText.instance.Init(Language.Get("QuestMoneyNoTargets"));
            }
            else
            {
                // Выдаём подсказку магазину, если в текущей локации нет ни одного здания
                ShopWindow.Show(EntityCategory.Building);
            }
        }
        else
        {
            ShowObject(itemsReady, false);
        }
    }
}
