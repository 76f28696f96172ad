/*
 * Static NPC that can take its quest only while a required entity exists in the player's world. On
 * entering the broken state it reads its settings from the view's children. If the required entity
 * already exists, it moves to that entity's entrance straight away. Otherwise it shows a quest
 * bubble with that entity's icon and subscribes to entity creation and to its own first-select
 * click. The creation handler and Destroy both remove those two subscriptions, so the NPC stops
 * listening once the required entity appears.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Plugins;
using UnityEngine;

public class EntityFairyCutscene : EntityStaticNPC
{
  private FairySettings settings;

  protected override bool CanTakeQuest() => Player.Entities.GetEntity(this.settings.RequieredEntity) != null;

  protected override void OnAfterStateChanged(EntityState _newState)
  {
    switch (_newState)
    {
      case EntityState.BROKEN:
        // Settings come from the view's children, so when no FairySettings component is found the
        // quest flow never starts.
        this.settings = this.GetViewComponentInChildren<FairySettings>();
        if (this.settings == null)
          break;
        EntityBase entity = Player.Entities.GetEntity(this.settings.RequieredEntity);
        if (entity != null)
        {
          this.MoveToEntrace(entity);
          break;
        }
        EntityBase.OnEntityCreate += this.EntityBuilder_OnEntityCreate;
        Bubbles.ShowCustom(this.BubbleNode, "questBubble", Bubbles.BIcon(this.settings.RequieredEntity.icon, null));
        this.mapData.OnSelectFirst += this.map_OnSelectFirst;
        break;
    }
  }

  /// <summary>
  /// While the NPC waits, clicking it sends the camera to a construction site for the required
  /// entity if one exists, and otherwise opens the shop on that entity; it always returns true.
  /// </summary>
  private bool map_OnSelectFirst(bool _isCurrent)
  {
    EntityBuilder entityBuilder = Player.Entities.GetEntities<EntityBuilder>().Find(x => x.Entity == this.settings.RequieredEntity);
    if (entityBuilder != null)
      GameCamera.instance.ShowObject(entityBuilder.ViewObjectTransform, null);
    else
      ShopWindow.Show(this.settings.RequieredEntity);
    return true;
  }

  private void MoveToEntrace(EntityBase _entity)
  {
    // Places the NPC at the target's position plus its pre-entrance offset, e.g. a target at
    // (10,0,5) with an offset of (0,0,-2) gives (10,0,3).
    this.ViewObjectPosition = _entity.ViewObjectPosition + _entity.GetSettings<ComponentMapObjectSettings>().PreEntrancePosition;
    Bubbles.HideAll(this.BubbleNode, false);
    // One spawn item is granted only when the player cannot already remove one, so a player who
    // holds it gets no extra copy.
    if (!Player.Items.CanRemoveItem(new Mimenia.SDK.Items.Item(this.settings.SpawnItem, 1)))
      Player.Items.AddItem(new Mimenia.SDK.Items.Item(this.settings.SpawnItem, 1), this.ViewGameObject, StatisticTag.ForCutscene, Mimenia.SDK.Items.ProcessMethod.Net, Mimenia.SDK.Items.DisplayType.Popup);
    this.TakeQuest();
  }

  private void EntityBuilder_OnEntityCreate(EntityBase _entityBase)
  {
    // Every created entity except the required one is ignored, and the subscriptions stay in place
    // until that one appears.
    if (_entityBase.EntityData != this.settings.RequieredEntity)
      return;
    this.MoveToEntrace(_entityBase);
    this.mapData.OnSelectFirst -= this.map_OnSelectFirst;
    EntityBase.OnEntityCreate -= this.EntityBuilder_OnEntityCreate;
  }

  public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
  {
    this.mapData.OnSelectFirst -= this.map_OnSelectFirst;
    EntityBase.OnEntityCreate -= this.EntityBuilder_OnEntityCreate;
    base.Destroy(_isClearing, _removeViewObject);
  }
}
