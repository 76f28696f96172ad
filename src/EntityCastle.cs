/*
 * Hooks the castle's first selection so that hints appear once the castle's area is unlocked. A
 * localized message appears with the camera moved to the frog entity; then, while character quest
 * index 7 is incomplete, another message appears with the camera focused on the first entity whose
 * name contains "prince ".
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Road;
using Pathfinding;
using UnityEngine;
using Extensions = Mimenia.SDK.Extensions;


public class EntityCastle : EntityStatic
{
    void Awake()
    {
        Player.OnAfterLoaded += Player_OnAfterLoaded;
    }

    private void Player_OnAfterLoaded(Player player, bool isFirst)
    {
        GetData<ComponentMapObjectData>().OnSelectFirst += EntityCastle_OnSelectFirst;
    }

    private bool EntityCastle_OnSelectFirst(bool _isCurrent)
    {
        var castle = ViewGameObject.GetComponentInChildren<Castle>();
        if (castle != null && AreaManager.GetArea(castle.AreaIndex).Unlocked)
        {
            var frog = Player.Entities.GetEntity<EntityFrog>();
            if (frog != null)
            {
                SoaringText.instance.Init("unclock_cat".CapitalLocalize());
                GameCamera.instance.Show(frog.ViewObjectPosition, null);
            }

            EntityBase prince = Player.Entities.GetEntities<EntityBase>().Find(x => x.name.ToLower().Contains("prince "));
            if (prince != null && !Mimenia.SDK.Player.Current.Quests.IsComplete(Mimenia.SDK.Player.Current.Quests.QuestsCharacter.quests[7]))
            {
                SoaringText.instance.Init("help_prince".CapitalLocalize());
                GameCamera.instance.Show(prince.ViewObjectPosition, null);
            }

            // Returns false after the hints are shown. It returns true when there is no Castle
            // child or its area is still locked.
            return false;
        }

        return true;
    }
}
