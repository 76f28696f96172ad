/*
 * Completes when a named public event on a configured type fires, looking the event up by
 * reflection. Begin finds EventName as a static or an instance event, depending on Type, and wraps
 * Invoked in a matching delegate. It then picks the objects to attach to: null for a static event;
 * targets whose type is exactly TargetType for entity classes; the matching component of each
 * target for component types; the current player's component for PlayerStored types; otherwise the
 * UI targets. End detaches from the same objects. Invoked completes at once, except in AllTargets
 * mode, where it waits for one call per target.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialConditionEvent : TutorialCondition
{
    public enum EventType : int
    {
        Static,
        AnyTarget,
        AllTargets
    }

    public const string Name = "Conditions/Event";
    public const string Description = "Срабатывает при выполнении события. Результат роли не играет - лишь сам факт выполнения.";

    public TypeSerialized TargetType;
    public string EventName;
    public EventType Type;

    /// <summary>
    /// Returned by GetCost.
    /// </summary>
    public byte Cost = 2;

    /// <summary>
    /// Kept from Begin so that End detaches the same event and delegate instance that were
    /// attached.
    /// </summary>
    EventInfo ev;

    Delegate del;

    List<object> InvokeTargets = new List<object>();

    byte invokeCount;

    public override int GetCost()
    {
        return Cost;
    }

    protected override void Begin()
    {
        // Reset so that a condition that begins again counts calls and picks targets from scratch.
        invokeCount = 0;
        InvokeTargets.Clear();

        ev = TargetType.Type.GetEvent(EventName, BindingFlags.Public | (Type == EventType.Static ? BindingFlags.Static : BindingFlags.Instance));

        if(ev == null)
        {
            Debug.LogError("Event not found!");
            Complete();
            return;
        }

        // Created once, so the same delegate object is passed to both AddEventHandler and
        // RemoveEventHandler.
        del = ev.Make(Invoked);

        if(Type == EventType.Static)
        {
            InvokeTargets.Add(null);
        }
        else if(typeof(EntityBase).IsAssignableFrom(TargetType))
        {
            //Entity is a class
            foreach(var entity in Owner.Targets)
            {
                // Exact type equality, so targets of a subclass of TargetType are not included.
                if(entity.GetType() == TargetType.Type)
                {
                    InvokeTargets.Add(entity);
                }
            }

        }
        else if(typeof(iComponentData).IsAssignableFrom(TargetType))
        {
            foreach(var entity in Owner.Targets)
            {
                var component = entity.GetData(TargetType);

                // A target without this component is skipped.
                if(component != null)
                {
                    InvokeTargets.Add(component);
                }
            }
        }
        else if(typeof(PlayerStored).IsAssignableFrom(TargetType))
        {
            // Only the current player's component is used, so at most one target is attached in
            // this branch.
            InvokeTargets.Add(Player.Current.GetComponent(TargetType));
        }
        else
        {
            foreach(var go in Owner.UITargets)
            {
                InvokeTargets.Add(go);
            }
        }

        // An instance event needs at least one object to attach to, so the condition completes
        // instead of waiting forever.
        if(InvokeTargets.Count == 0)
        {
            Debug.Log("No targets found/selected. Was unable to subscribe to non-static event!");
            Complete();
            return;
        }

        foreach(var target in InvokeTargets)
        {
            ev.AddEventHandler(target, del);
        }
    }

    protected override void End()
    {
        for(var i = InvokeTargets.Count-1; i >= 0; --i)
        {
            ev.RemoveEventHandler(InvokeTargets[i], del);
        }
    }

    protected void Invoked()
    {
        Debug.Log("Invoked!");
        if(Type != EventType.AllTargets)
        {
            Complete();
        }
        else
        {
            // Counts calls, not distinct targets. With three targets, three calls complete the
            // step, even if one target raised the event all three times.
            if(++invokeCount >= InvokeTargets.Count)
            {
                Complete();
            }
        }
    }
}
