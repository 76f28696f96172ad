/*
 * A garbage-clearing quest. The objective sets the target as a share of the clickable garbage on
 * the map, and the logic counts removals of matching garbage until that target is met. On quest
 * begin the logic subscribes to garbage removal and to global progress updates, and it drops both
 * on end. An optional floating arrow points at the clickable targets that remain. Progress and the
 * target are saved in the objective's JSON, and the cost and bonus reward grow with the target
 * size.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Entities.Data;
using Mimenia.SDK.Items;
using UnityEngine;

/// <summary>
/// Логика квеста уборка мусора
/// </summary>
[Serializable]
public class QuestLogicClearGarbage_Objective : Objective
{
    [Range(0f, 1f), Tooltip("Коэффициент, показывающий процент мусора, который необходимо удалить")]
    public float Koef;
    [Tooltip("Использовать ли стрелку, указывающую на следующий объект")]
    public bool UseArrow;
    [NonSerialized] public int GarbageCount;
    [NonSerialized] public int Progress;
    [Tooltip("Типы мусора (если 0 - засчитывается уборка любого)")]
    public EntityData[] Entities;
    [Tooltip("Мимимальное количество мусора, которое требуется расчистить для квеста. Если мусора с учётом коэфициента меньше данного числа - квест пропускается")]
    public int MinAmount = 3;
    [Tooltip("Максимальное количество мусора, которое требуется расчистить для квеста. Если мусора больше данного числа - значение ограничивается до указанного.")]
    public int MaxAmount = 100;

    public override void OnGenerate()
    {
        int count = 0;
        foreach (EntityBase entityBase in Player.Current.Entities.GetEntities())
        {
            if (entityBase is EntityGarbage && entityBase.GetData<ComponentMapObjectData>().IsClickable)
            {
                ++count;
            }
        }
        // Example: 40 clickable garbage with Koef 0.25 gives RoundToInt(10) = 10, capped at
        // MaxAmount. MinAmount is not applied here; ShouldAbandon uses it.
        GarbageCount = Mathf.Min(MaxAmount, Mathf.RoundToInt(Koef * count));
    }

    public override JsonObject Serialize()
    {
        JsonObject json = base.Serialize();
        json["p"] = Progress;
        json["t"] = GarbageCount;
        return json;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        Progress = JSONHelper.Get<int>(_data, "p");
        // A missing "t" falls back to 1, so a restored objective keeps a nonzero target.
        GarbageCount = JSONHelper.Get(_data, "t", 1);
    }
}

/// <summary>
/// Уборка мусора квест логика
/// </summary>
public class QuestLogicClearGarbage : QuestLogic<QuestLogicClearGarbage_Objective>
{
    public const string Name = "Quests/ClearGarbage";
    public const string Description = "Очистить определенный процент мусора на карте";
    public ItemFloat[] RewardPerClick;

    protected override void OnQuestBegin()
    {
        base.OnQuestBegin();
        EntityGarbage.OnRemoved += OnRemoved;
        OnGlobalProgressUpdate += UpdateArrow;
    }

    void UpdateArrow(QuestLogic questLogic)
    {
        // The global progress event also fires for other quest logics, and only updates from a
        // garbage quest move the arrow. The arrow goes to the first target that still has lives
        // left.
        if (questLogic is QuestLogicClearGarbage)
        {
            int count = GetTargets().FindAll(x =>(x as EntityGarbage).Lives>0).Count;
            if (count > 0) ShowArrow(GetTargets().FindAll(x =>(x as EntityGarbage).Lives>0)
                .First().ViewObjectTransform);
        }
    }

    public override bool ShouldAbandon()
    {
        // Example: a target of 2 with MinAmount 3 abandons the quest rather than asking for less
        // cleanup than the minimum.
        return Obj.GarbageCount < Obj.MinAmount;
    }

    protected override void OnStart()
    {
        if (Obj.Progress >= Obj.GarbageCount)
        {
            Complete();
        }
        
        // The arrow is shown on start only when this quest is the first of its owner's objectives.
        if (GetTargets().Count > 0 && OwnerActions.AllObjectives.Length > 0 && OwnerActions.AllObjectives[0] == this)
        {
            ShowArrow(GetTargets().First().ViewObjectTransform);
        }
    }
    
    private void ShowArrow(Transform targetTransform)
    {
        if (Obj.UseArrow)
        {
            // If any current target already has a floating marker, no new arrow is added; the loop
            // stops at the first one it finds.
            bool bAlreadyShown = false;
            foreach (var entityBase in GetTargets())
            {
                bAlreadyShown = FloatingGUI.DoesExists(entityBase);
                if (bAlreadyShown) break;
            }

            if (!bAlreadyShown)
            {
                FloatingGUI.ArrowShow(this, targetTransform, Vector3.up);
                FloatingGUI.SetVisible(this);
            }
        }
        else
        {
            // With UseArrow off, the marker owned by this quest is hidden.
            FloatingGUI.SetVisible(this, false);
        }
    }

    protected override void OnEnd()
    {
        OnGlobalProgressUpdate -= UpdateArrow;
        EntityGarbage.OnRemoved -= OnRemoved;
    }

    private void OnRemoved(EntityGarbage _entityGarbage)
    {
        // An empty Entities array counts the removal of any garbage type; otherwise only listed
        // types count, as in the GetTargets filter.
        if (Obj.Entities.Length == 0 || Obj.Entities.Contains(_entityGarbage.EntityData))
        {
            ++Obj.Progress;
            onProgressUpdate.Execute();
            if (Obj.Progress >= Obj.GarbageCount) Complete();
        }
    }

    public override int GetCost()
    {
        // The cost is two per piece of garbage, so a target of 10 costs 20, and GetBonusReward
        // converts RewardPerClick using this same number.
        return Obj.GarbageCount * 2;
    }

    public override Item[] GetBonusReward()
    {
        return ItemHelper.Convert(RewardPerClick, GetCost());
    }

    public override QuestActions.Objective GetObjectivesInfo()
    {
        // The icon is the first listed garbage type's icon, or the wip sprite when any type
        // counts.
        return new QuestActions.Objective(
            this,
            Language.Get("QuestClearGarbage") + " x " + Obj.GarbageCount,
            Language.Get("QuestClearGarbage_hint"),
            Obj.Entities.Length != 0 ? Obj.Entities.First().icon : Icons.wip.GetSprite(),
            Obj.Progress, Obj.GarbageCount);
    }

    public override void Show()
    {
        ShowObject(GetTargets(), false);
    }

    private List<EntityBase> GetTargets()
    {
        // Targets are clickable garbage of the listed types, or of any type when the list is
        // empty. This is the same set OnGenerate counts, apart from the type filter.
        return Player.Current.Entities.GetEntities(e => e is EntityGarbage &&
                                                         e.GetData<ComponentMapObjectData>().IsClickable &&
                                                         (Obj.Entities.Length == 0 ||
                                                          Obj.Entities.Contains(e.EntityData)));
    }
}
