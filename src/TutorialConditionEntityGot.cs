/*
 * Completes once the player owns enough entities of the Entity kind, or when a matching entity
 * finishes building or repairing. Begin counts the current player's entities of that kind. It
 * skips builders unless IncludeNotComplete is set, and unrepaired repairables unless
 * IncludeNotRepaired is set. Reaching Count completes at once. Otherwise it waits on the global
 * built and repaired events, which End unsubscribes.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialConditionEntityGot : TutorialCondition
{
    public const string Name = "Conditions/EntityGot";

    public EntityData Entity;

    [Tooltip("Включать ли ещё не достроенные здания в расчёт?")]
    public bool IncludeNotComplete;

    [Tooltip("Включать ли ещё не восстановленные здания в расчёт?")]
    public bool IncludeNotRepaired;

	[Tooltip("Необходимое минимальное количество сущностей данного вида для продолжения. Строящиеся не включены в расчёт")]
	public int Count = 1;
	
    protected override void Begin()
    {
        var entities = Player.Current.Entities.GetEntities(Entity);

        var got = 0;
        // Worked example: Count 2, entities are a finished house and an EntityBuilder,
        // IncludeNotComplete is false. The builder is skipped, so got is 1 and the step starts
        // waiting.
        for(var i = entities.Count-1; i >= 0; --i)
        {
            if(IncludeNotComplete || !(entities[i] is EntityBuilder))
            {
                if(IncludeNotRepaired || !(entities[i] is EntityRepairable) || (entities[i] as EntityRepairable).IsRepaired)
                {
                    got++;
                }
            }
        }

        if(got >= Count)
        {
            Complete();
            return;
        }

        EntityBuilder.OnGlobalBuilt += OnBuilt;
        EntityRepairable.OnEntityRepaired += OnEntityRepaired;
    }

    /// <summary>
    /// A single matching repair completes the step; the count is not checked again against Count.
    /// </summary>
    void OnEntityRepaired(EntityBase _entityBase)
    {
        if(_entityBase.EntityData == Entity)
        {
            Complete();
        }
    }

    protected override void End()
    {
        EntityBuilder.OnGlobalBuilt -= OnBuilt;
        EntityRepairable.OnEntityRepaired -= OnEntityRepaired;
    }

    void OnBuilt(EntityBase _entityBase, bool _isBuilt)
    {
        // Build events with _isBuilt false are ignored. Any one matching completed build completes
        // the step, whatever Count is.
        if(_isBuilt && _entityBase.EntityData == Entity)
        {
            Complete();
        }
    }
}
