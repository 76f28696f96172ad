/*
 * Map entity that starts unrepaired and is repaired by paying a recipe's components, either at
 * once or through a timed job in its job queue. A click runs area-unlock, player-level and quest
 * checks before offering payment. During the job a click opens the progress window, and once a
 * drop is waiting a click claims it. The IsRepaired setter refreshes the view mode and raises the
 * repair events on each change, and the job's finish callback sets it. Untouched entities near
 * their default position save nothing, and otherwise only a repaired flag is added.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Road;
using Pathfinding;
using UnityEngine;

[RequireComponent(typeof (ComponentJobQueue))]
public class EntityRepairable : EntityBase, EntityDatabase.IUnlockable, TentGenerator.ITent
{
  public event System.Action<bool> OnConfirm;

  public static event System.Action<EntityBase> OnEntityRepaired;

  public virtual event System.Action OnFinalClick;

  public event System.Action OnRepaired;

  public event System.Action OnBoxOpen;

  protected bool isRepaired;

  /// <summary>
  /// When the value is unchanged the setter only stores it; a real change, in either direction,
  /// refreshes the mode switcher and calls Repaired.
  /// </summary>
  public bool IsRepaired
  {
    get => this.isRepaired;
      protected set
    {
      bool wasRepaired = this.isRepaired;
      this.isRepaired = value;
      if (wasRepaired == value)
        return;
      this.Refresh();
      this.Repaired();
    }
  }

  protected virtual void Repaired()
  {
    Extensions.Execute(this.OnRepaired);
    Extensions.Execute<EntityBase>(EntityRepairable.OnEntityRepaired, this);
  }

  public ItemCraftData RepairInfo { get; protected set; }

  protected Area Area;
  protected ComponentJobQueueData Job;
  protected ComponentMapObjectData Map;
  private bool UseTent = true;

  /// <summary>
  /// True while the queue has a job running or a finished drop waiting to be claimed.
  /// </summary>
  public bool IsRepairing => this.Job != null && (this.Job.GotJob() || this.Job.GotDrop());

  /// <summary>
  /// Returns false when already repaired, already repairing or without a recipe. An unforced call
  /// takes the components from inventory. If that fails, payment is offered, and its success
  /// callback calls again with _forced set, which skips the removal.
  /// </summary>
  public bool TryRepair(bool _forced = false)
  {
    if (this.isRepaired || this.IsRepairing || this.RepairInfo == null)
      return false;
    if (!_forced && !Player.Items.RemoveItems(this.RepairInfo.Components, this.ViewGameObject, StatisticTag.REPAIR))
    {
      Payment.Pay(this.RepairInfo.Components, StatisticTag.REPAIR, () => this.TryRepair(true), null, this.ViewGameObject);
      return false;
    }
    // A positive time queues a job and rebuilds the view, so ViewObjectInstantiate can switch to
    // the tent. Zero or negative time grants the recipe item and marks the entity repaired at
    // once.
    if (this.RepairInfo.Time > 0)
    {
      this.Job.AddJob(this.RepairInfo);
      if (this.ViewObject != null)
      {
        this.ViewObjectDestroy();
        this.ViewObjectCreate();
        Extensions.Execute<bool>(this.OnConfirm, true);
      }
    }
    else
    {
      Player.Items.AddItem(this.RepairInfo.Item, this.ViewGameObject, StatisticTag.REPAIR, Mimenia.SDK.Items.ProcessMethod.Net, Mimenia.SDK.Items.DisplayType.Normal);
      this.IsRepaired = true;
    }
    return true;
  }

  protected override void Init()
  {
    base.Init();
    this.Job = this.GetData<ComponentJobQueueData>();
    if (this.Job != null)
    {
      // When the job finishes, the tent ribbon is shown and the setter marks the entity repaired.
      this.Job.OnProduceFinish += (_data, _job) =>
      {
        if (this.ViewObject != null)
        {
          TentGenerator tent = this.ViewObject.GetComponent<TentGenerator>();
          if (tent != null)
            tent.RibbonVisible = true;
        }
        this.IsRepaired = true;
        this.Refresh();
      };
      // Recipe lookup goes through Job, so an entity without a job queue keeps RepairInfo null,
      // and its clicks never reach payment.
      this.InitRepairInfo();
    }
    this.Map = this.GetData<ComponentMapObjectData>();
    if (this.Map == null)
      return;
    this.Map.IsDraggable = false;
    // A tent is used only when the map settings give a tent height above 0.01.
    this.UseTent = this.Map.Settings.TentHeight > 0.01f;
    this.Map.IsClickableSet(this, true, 2);
    this.Map.OnSelectFirst += _isCurrent =>
    {
      // Non-current clicks and entities without a recipe are passed over with true.
      if (!_isCurrent || this.RepairInfo == null)
        return true;
      if (this.IsRepairing)
      {
        // A waiting drop is claimed in full and clickability is set off at priority 200. The field
        // is written directly, so no refresh or repair event fires here. Without a tent the
        // finished look is built at once.
        if (this.Job.GotDrop())
        {
          this.Map.IsClickableSet(this, false, 200);
          this.Job.ClaimDropAll(true, null, Mimenia.SDK.Items.DisplayType.Normal);
          this.isRepaired = true;
          Extensions.Execute(this.OnFinalClick);
          if (!this.UseTent)
            this.Build();
        }
        else
          WindowBase.Open<UIProgressInterface>().Open(this);
        return true;
      }
      // An already repaired entity makes the click return false.
      if (this.isRepaired)
        return false;
      // The required level is the higher of the recipe and area levels, e.g. recipe 3 in an area
      // of level 5 needs level 5. A locked area is activated and selected instead, if it is
      // clickable, and no repair is offered.
      int level = this.RepairInfo.Level;
      this.Area = AreaManager.FindArea(this.ViewObjectPosition);
      if (this.Area != null)
      {
        level = Mathf.Max(this.Area.Level, level);
        if (!this.Area.Unlocked)
        {
          if (this.Area.IsClickable)
          {
            AreaManager.instance.Activate(this.Area.Index);
            GUIManager.Instance.OnAreaSelect(this.Area);
            if (Player.level < level)
              SoaringText.instance.Init(level, 1f);
          }
          return true;
        }
      }
      // A player under the required level only sees that level as floating text.
      if (Player.level < level)
      {
        SoaringText.instance.Init(level, 1f);
        return true;
      }
      if (!this.CheckRequiredQuests())
        return false;
      // The confirm callback calls TryRepair with _forced set, so TryRepair itself removes no
      // items on this path.
      WindowBase.Open<UIDefaultNeedItem>().Set(this.RepairInfo.Components, () => this.TryRepair(true), null, "build_title", "build_text", StatisticTag.REPAIR, this.ViewGameObject);
      return true;
    };
  }

  protected virtual void InitRepairInfo()
  {
    // Uses the recipe for the database's expId, otherwise the recipe list's First.
    this.RepairInfo = this.Job.Settings.GetRecipe(ItemDatabase.instance.expId) ?? this.Job.Settings.RecipeList.First<ItemCraftData>(null);
  }

  protected virtual bool CheckRequiredQuests() => true;

  /// <summary>
  /// Mode is 2 while repairing, 1 once repaired and 0 otherwise. Nothing happens without a view or
  /// a mode switcher.
  /// </summary>
  private void Refresh()
  {
    if (this.ViewObject == null)
      return;
    EntityModeSwitcher modeSwitcher = this.ViewObject.GetComponent<EntityModeSwitcher>();
    if (modeSwitcher == null)
      return;
    modeSwitcher.Mode = this.IsRepairing ? 2 : (this.isRepaired ? 1 : 0);
  }

  /// <summary>
  /// During a tented repair the view is built from the builder's database entry instead of this
  /// entity.
  /// </summary>
  protected override GameObject ViewObjectInstantiate(EntityData _entity) => base.ViewObjectInstantiate(this.IsRepairing && this.UseTent ? EntityBuilder.DatabaseEntry : _entity);

  /// <summary>
  /// During a tented repair the tent is sized to the map footprint, and its ribbon shows only when
  /// no job is running.
  /// </summary>
  protected override void OnViewEnable()
  {
    if (!this.IsRepairing || !this.UseTent)
    {
      this.Refresh();
    }
    else
    {
      TentGenerator tent = this.ViewObject.GetComponent<TentGenerator>();
      if (tent == null)
        return;
      tent.Size = this.Map.Settings.WorldSize;
      tent.RibbonVisible = !this.Job.GotJob();
    }
  }

  public override void Deserialize(JsonObject _data)
  {
    base.Deserialize(_data);
    this.isRepaired = JSONHelper.Get<bool>(_data, "r", false);
  }

  public override JsonObject Serialize()
  {
    // An unrepaired, idle entity whose squared distance from its default position is under 0.05
    // (about 0.22 units) returns null, so nothing is saved for it.
    if (!this.isRepaired && !this.IsRepairing)
    {
      Vector3? defaultPosition = EntitiesController.GetDefaultPosition(this.ID);
      if (defaultPosition.HasValue && (defaultPosition.Value - this.ViewObjectPosition).sqrMagnitude < 0.05f)
        return null;
    }
    JsonObject jsonObject = base.Serialize();
    if (this.isRepaired)
      jsonObject["r"] = true;
    return jsonObject;
  }

  /// <summary>
  /// With a tent, the view reference is cleared and a new view is created; otherwise only the mode
  /// is refreshed. Clickability is then reset and OnBoxOpen is raised if it has subscribers.
  /// </summary>
  public void Build()
  {
    if (this.UseTent)
    {
      this.ViewObject = null;
      this.ViewObjectCreate();
    }
    else
      this.Refresh();
    this.Map.IsClickableReset(this);
    if (this.OnBoxOpen == null)
      return;
    this.OnBoxOpen();
  }

  /// <summary>
  /// The higher of the area and recipe levels wins, and with neither the level is 1. Area is set
  /// only by a click, so before any click only the recipe level counts.
  /// </summary>
  public int GetUnlockLevel()
  {
    if (this.Area == null)
      return this.RepairInfo == null ? 1 : this.RepairInfo.Level;
    return this.RepairInfo == null ? this.Area.Level : Mathf.Max(this.Area.Level, this.RepairInfo.Level);
  }
}
