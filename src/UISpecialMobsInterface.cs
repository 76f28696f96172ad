/*
 * Zooms the camera out to global view on open and restores the previous zoom on close and before
 * ShowItem moves the camera. It hides the mob display instead of building it.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UISpecialMobsInterface : UIMobsInterface
{
    private float prevLevel;

    public override void OnClose()
    {
        GameCamera.instance.Zoom(prevLevel);
        base.OnClose();
    }

    public override bool Open(EntityBase _entity)
    {
        prevLevel = GameCamera.instance.zoom;
        GameCamera.instance.Zoom(GameCamera.ZoomLevel.global);
        return base.Open(_entity);
    }

    protected override void ShowItem()
    {
        GameCamera.instance.ForceSetZoom(prevLevel);
        base.ShowItem();
    }

    public override void ShowMob(GameObject entityCustomer)
    {
        // Hides the display container that the base Open re-enables.
        mobParent.transform.parent.gameObject.SetActive(false);
    }
}
