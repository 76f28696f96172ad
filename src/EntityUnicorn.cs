/*
 * Fixed, dynamic map entity whose click points the player to a prince or a princess. A shared lock
 * flag is set whenever the view is disabled and cleared by UnlockPosition.
 */
using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;

public class EntityUnicorn : EntityBase
{
  protected override void Init()
  {
    ComponentMapObjectData data = this.GetData<ComponentMapObjectData>();
    data.OnSelectFirst += this.OnSelectFirst;
    data.IsDraggable = false;
    data.IsDynamic = true;
  }

  protected override void OnViewDisable()
  {
    base.OnViewDisable();
    EntityUnicorn.lockPosition = true;
  }

  private bool OnSelectFirst(bool _isCurrent)
  {
    QuestData[] quests = Player.Quests.QuestsCharacter.Quests;
    // The trailing space in "prince " keeps names such as "princess" from matching.
    EntityBase prince = Player.Entities.GetEntities<EntityBase>().Find(x => x.name.ToLower().Contains("prince "));
    // While a prince exists and the quest at index 10 of the character quests is incomplete, the
    // camera goes to the prince; otherwise it goes to a princess if one exists.
    if (prince != null && !Player.Quests.IsComplete(quests[10]))
    {
      SoaringText.instance.Init("help_prince".CapitalLocalize());
      GameCamera.instance.Show(prince.ViewObjectPosition, null);
    }
    else
    {
      EntityBase princess = Player.Entities.GetEntities<EntityBase>().Find(x => x.name.ToLower().Contains("princess"));
      if (princess != null)
      {
        SoaringText.instance.Init("help_princess".CapitalLocalize());
        GameCamera.instance.Show(princess.ViewObjectPosition, null);
      }
    }
    return true;
  }

  public static void UnlockPosition() => EntityUnicorn.lockPosition = false;

  private static bool lockPosition = true;
}
