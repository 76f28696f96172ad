/*
 * Adds a door animation to a quest load row. The first time the row becomes loaded the door plays
 * "Close". Later loaded states jump with "SetClose" until ResetPrefab re-arms the first-time
 * animation.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TrainItemPrefab : LoadItemPrefab
{
    [SerializeField]
    protected Animator doorAnimation;

    [SerializeField]
    protected Image loadItemImage;

    private bool isLoaded = false;

    public override void Init(OtherQuestTask quest, Action refresh)
    {
        base.Init(quest, refresh);
        // Copies the icon that base Init just set and keeps the copy hidden.
        loadItemImage.sprite = this.image.sprite;
        loadItemImage.enabled = false;

    }

    public void ResetPrefab()
    {
        isLoaded = false;
    }

    /// <summary>
    /// The door animation runs only when value is true. The base setter always runs afterwards to
    /// update the buttons and check mark.
    /// </summary>
    public override bool LoadedItem {
        set {
            if (value)
            {
                if (!isLoaded)
                {
                    doorAnimation.CrossFade("Close", 0f);
                    isLoaded = true;
                }
                else
                {
                    doorAnimation.CrossFade("SetClose", 0f);
                }
            }
            base.LoadedItem = value;
        }
    }
}
