/*
 * Whenever OnIdle is raised, switches the farm's animator to "off" if the last character quest is
 * complete and to "empty" otherwise. The handler is attached in Init and detached before Destroy.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using JetBrains.Annotations;
using UnityEngine;
using Payment = Mimenia.SDK.Payment;

public class EntityUnicornFarm : EntityProducer
{
    protected override void Init()
    {
        base.Init();
        // OnIdle is a static event shared by all producers, so this handler also runs when other
        // producers raise it.
        OnIdle += EntityUnicornFarm_OnIdle;
    }

    private void EntityUnicornFarm_OnIdle(EntityProducer _producer)
    {
        ComponentAnimatorData anim = GetData<ComponentAnimatorData>();
        if (anim != null)
        {
            if (Player.Quests.IsComplete(Player.Quests.QuestsCharacter.quests.Last()))
            {
                anim.SwitchToState("off");
            }
            else
            {
                anim.SwitchToState("empty");
            }
        }
    }

    public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
    {
        OnIdle -= EntityUnicornFarm_OnIdle;
        base.Destroy(_isClearing, _removeViewObject);
    }
}
