/*
 * Hint bubble over a building that shows the amount its first recipe yields, scaled by the
 * producer's bonus coefficient, with that bonus as a percentage. Set fills it once from an entity
 * view. While the camera drags a cell, it refreshes the same way and hides itself when the entity
 * has no job queue, producer or recipe. When a map drag finishes on this entity, or on any object
 * while no entity is set, it removes its enclosing bubble group.
 */
using System;
using System.Collections.Generic;

using Mimenia.SDK;
using Mimenia.SDK.Entities;

using UnityEngine;
using UnityEngine.UI;

public class HouseHintBubble : Bubble
{
    [SerializeField]
    Image icon;
    [SerializeField]
    Text textProfit;
    [SerializeField]
    Text textBonus;

    EntityView entityView;

    public void Set(EntityView entityView)
    {
        this.entityView= entityView;
        // With no job queue the bubble stays active with its fields untouched, but with no
        // producer or recipe it deactivates.
        var jobQueue = entityView.Entity.GetData<ComponentJobQueueData>();

        if (jobQueue == null)
        {
            return;
        }

        var producer = jobQueue.Entity as EntityProducer;

        if (producer == null || jobQueue.Settings.RecipeList.Count < 1)
        {
            gameObject.SetActive(false);
            return;
        }

        var recipe = jobQueue.Settings.RecipeList[0];
        var dropCountKoefs = producer.GetBonusKoef();

        SetHouseInfo(new EntityDrop(recipe), dropCountKoefs);
    }

    /// <summary>
    /// Handler for GameCamera drag progress that returns true when the info was refreshed and false
    /// after hiding.
    /// </summary>
    bool instance_onDragCellProgress()
    {
        if (entityView == null)
        {
            Hide();
            return false;
        }

        var jobQueue = entityView.Entity.GetData<ComponentJobQueueData>();

        if (jobQueue == null)
        {
            Hide();
            return false;
        }

        var producer = jobQueue.Entity as EntityProducer;

        if (producer == null || jobQueue.Settings.RecipeList.Count<1)
        {
            Hide();
            return false;
        }

        var recipe = jobQueue.Settings.RecipeList[0];
        var dropCountKoefs = producer.GetBonusKoef();

        SetHouseInfo(new EntityDrop(recipe), dropCountKoefs);

        return true;
    }

    /// <summary>
    /// The fallback passed for items missing from the dictionary is 1.0. Example: a drop of 4 with
    /// coefficient 1.5 shows 6 and "+50%".
    /// </summary>
    public void SetHouseInfo(EntityDrop item, Dictionary<ItemData,float> dropCountKoefs)
    {
        var count = item.Count;

        icon.sprite = item.AsItem.icon;

        if (dropCountKoefs != null)
        {
            var dropKoef = dropCountKoefs.GetOrDefault(item.AsItem, 1.0f);

            count = Mathf.RoundToInt(count * dropKoef);
            textProfit.text = count.ToString();
            textBonus.text = BonusText(dropKoef-1.0f);

            icon.sprite = item.AsItem.icon;
        }
        else
        {
            textProfit.text = count.ToString();
            textBonus.text = BonusText(0.0f);
        }
    }

    /// <summary>
    /// Subscriptions exist only while active, so a hidden hint stops refreshing.
    /// GameCamera.instance must exist whenever this is enabled or disabled.
    /// </summary>
    private void OnEnable()
    {
        Map.OnDragFinalize += OnDragEnd;
        GameCamera.instance.onDragCellProgress += instance_onDragCellProgress;
    }

    private void OnDisable()
    {
        Map.OnDragFinalize -= OnDragEnd;
        GameCamera.instance.onDragCellProgress -= instance_onDragCellProgress;
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnDragEnd(MapObject _mapObject)
    {
        if (_mapObject == null || entityView != null && entityView.gameObject != _mapObject.gameObject)
        {
            return;
        }
        var _bubbleGroup = GetComponentInParent<BubbleGroup>();
        if (_bubbleGroup != null)
        {
            Bubbles.Hide(_bubbleGroup, 0.0f);
        }
    }

    /// <summary>
    /// Example: 0.25 becomes "+25%".
    /// </summary>
    public string BonusText(float bonus)
    {
       return "+" +  Mathf.RoundToInt(bonus * 100)+"%";
    }
}
