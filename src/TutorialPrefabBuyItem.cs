/*
 * Walks the player through buying an entity. The steps are: open the shop, pick its category and
 * subcategory, drag the item onto the map, then confirm or build. A State field and UpdateStage
 * redraw the hints (message, arrow or hand, camera allowance) after every shop, category,
 * item-list, inventory or placement event. OnBegin works out the target count and subscribes to
 * those events, and OnEnd undoes all of it. Finisher goes back to Shopping while more copies are
 * needed. Otherwise it moves to End and continues the tutorial.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPrefabBuyItem : TutorialPrefab
{
    public const string Name = "Entities/BuyEntity";
    public const string Description = "Последовательность действий для покупки предмета в магазине";

    /// <summary>
    /// A positive value is an absolute count. Otherwise the target is current − DesiredCount: with
    /// 3 owned and -1 the target is 4. With 0 the target equals the current count, so the step
    /// completes immediately.
    /// </summary>
    [Tooltip("Требуемое количество сущностей на карте. Если ввести отрицательное число, то будет (Текущее количество - Число). Т.е. -1 - это купить ещё одно здание.")]
    public int DesiredCount = -1;

    [Header("Base")]
    public EntityData Entity;
    public bool AutoTarget = true;
    /// <summary>
    /// When set, an entity that cannot be bought completes the step at begin and after each
    /// purchase, instead of waiting for it to become buyable.
    /// </summary>
    public bool QuitIsUnbuyable;
    public bool UsePreferedPosition;

    [VectorPositioner]
    public Vector3 PreferedPosition;
    /// <summary>
    /// Created only when UsePreferedPosition is set. It holds the translucent preview and is
    /// destroyed in OnEnd.
    /// </summary>
    private Transform preferedPositionTrans;
    /// <summary>
    /// Tracks whether the shop row for Entity is currently shown in the pooled scroll list.
    /// OnTargetShown and OnTargetHidden toggle it.
    /// </summary>
    private bool ElementVisible = true;

    [Header("Text")]
    public StringLocale TextClickShop;
    public StringLocale TextSelectCategory;
    public StringLocale TextSelectSubcategory;
    public StringLocale TextBuyObject;
    public StringLocale TextConfirmBought;

    [Header("Misc")]
    public bool UnblockOpenPart;
    /// <summary>
    /// OpenShop opens the shop at begin; CategorySelect switches to the entity's category whenever
    /// the shop opens.
    /// </summary>
    public OpenType AutoOpen;
    public enum OpenType
    {
        Off, CategorySelect, OpenShop
    }

    private State state;
    /// <summary>
    /// WaitForAvailable and Shopping draw the same hints; Placing follows a drop on the map; End
    /// follows the final purchase.
    /// </summary>
    private enum State
    {
        WaitForAvailable, Shopping, Placing, End
    }

    /// <summary>
    /// Locates the category, subcategory and item buttons that the hints point at.
    /// </summary>
    private ShopWindow.ShopItemPath path;
    /// <summary>
    /// Set by OnPlaced and used by the Placing hints for the camera allowance.
    /// </summary>
    private EntityBuilder builder;

    protected override string Autoname()
    {
        if (Entity == null)
            return base.Autoname();

        return base.Autoname() + ": " + Entity.name;
    }

    protected override void OnBegin()
    {
        // Clears the targets so that, with AutoTarget, only the bought entity is left as a target.
        Owner.Targets.Clear();
        Owner.UITargets.Clear();

        // This value is fixed at begin, and CanBuy compares the live entity count against it.
        desiredCountTemp = DesiredCount > 0 ? DesiredCount : Mimenia.SDK.Player.Current.Entities.GetEntities(Entity).Count - DesiredCount;
        // Already at the target count, so the step completes without subscribing to anything.
        if (!CanBuy())
        {
            Complete();
            return;
        }

        if (UsePreferedPosition && preferedPositionTrans == null)
        {
            preferedPositionTrans = new GameObject("temp").transform;
            preferedPositionTrans.position = PreferedPosition;
        }

        builder = null;
        Map.BeforeDragCancel += NotAllowed;
        EntityBuilder.OnGlobalPlaced += OnPlaced;
        // Entities with a build time finish through confirmation, where OnBought may first move
        // them; instant ones finish through OnGlobalBuilt.
        if (Entity.GetBuildTime(Mimenia.SDK.Player.Current) > 0)
        {
            EntityBuilder.OnGlobalConfirm += OnBought;
        }
        else
        {
            EntityBuilder.OnGlobalBuilt += OnBuilt;
        }
        ShopWindow.instance.OnThisOpened += OnShopOpen;
        ShopWindow.instance.OnThisClosed += UpdateStage;
        ShopWindow.OnCategoryChanged += UpdateStage;
        ShopWindow.OnSubcategoryChanged += UpdateStage;
        Mimenia.SDK.Player.Current.Items.ItemsUpdatedEvent += CheckAvailable;

        // Starts in WaitForAvailable when the entity is not affordable yet; CheckAvailable
        // promotes it once the items change.
        state = Entity.CanBuy(Mimenia.SDK.Player.Current) == EntityData.CanBuyResult.OK ? State.Shopping : State.WaitForAvailable;
        path = ShopWindow.instance.GetItemPath(Entity);

        AddStage<TutorialActionPause>(-1);

        if (AutoOpen == OpenType.OpenShop)
        {
            ShopWindow.Show(Entity);
        }
        // Draws the first set of hints for the initial state.
        UpdateStage();
    }

    private void OnShopOpen()
    {
        if (AutoOpen == OpenType.CategorySelect)
        {
            ShopWindow.instance.changeCategory(Entity);
        }
    }

    protected override void OnEnd()
    {
        if (preferedPositionTrans != null)
        {
            Destroy(preferedPositionTrans.gameObject);
        }

        Mimenia.SDK.GUI.GUIManager.Instance.CloseAllWindows(false);

        UITutorialInterface.Hide();
        FloatingGUI.Hide(Root);
        GameCamera.Disallow(this);

        EntityBuilder.OnGlobalPlaced -= OnPlaced;
        // Both handlers are removed even though only one was added; removing a handler that is not
        // subscribed leaves the event unchanged.
        EntityBuilder.OnGlobalConfirm -= OnBought;
        EntityBuilder.OnGlobalBuilt -= OnBuilt;
        Map.BeforeDragCancel -= NotAllowed;
        ShopWindow.instance.OnThisOpened -= OnShopOpen;
        ShopWindow.instance.OnThisClosed -= UpdateStage;
        ShopWindow.OnCategoryChanged -= UpdateStage;
        ShopWindow.OnSubcategoryChanged -= UpdateStage;
        Mimenia.SDK.Player.Current.Items.ItemsUpdatedEvent -= CheckAvailable;

        // The item-list handlers are still attached if the step ended on the final shopping hint.
        ShopWindow.instance.items.OnItemHide -= OnTargetHidden;
        ShopWindow.instance.items.OnItemShow -= OnTargetShown;

        GameCamera.instance.Zoom(GameCamera.ZoomLevel.Default);
    }

    private bool CanBuy()
    {
        // With a target of 4, owning 4 returns false and the step stops offering purchases.
        if (Mimenia.SDK.Player.Current.Entities.GetEntities(Entity).Count >= desiredCountTemp)
            return false;

        if (QuitIsUnbuyable && Entity.CanBuy(Mimenia.SDK.Player.Current) != EntityData.CanBuyResult.OK)
            return false;

        return true;
    }

    private void CheckAvailable(int _pId, int _pCount, Mimenia.SDK.Plugins.StatisticTag pStatisticTag)
    {
        // Inventory changes matter only while waiting; later changes do not alter the state.
        if (state != State.WaitForAvailable)
            return;

        if (Entity.CanBuy(Mimenia.SDK.Player.Current) == EntityData.CanBuyResult.OK)
        {
            state = State.Shopping;
            UpdateStage();
        }
    }

    protected override StateRes OnStageChangedLast()
    {
        UITutorialInterface.Hide(false);
        return StateRes.Continue;
    }

    private void ShowMessage(StringLocale _str, UITutorialInterface.TutorialPosition _position = UITutorialInterface.TutorialPosition.TopLeft)
    {
        // Leaving a text unassigned skips that message while the arrows and hands still show.
        if (_StringLocale.IsAssigned(_str))
        {
            UITutorialInterface.Show(_str, null, _position);
        }
    }

    /// <summary>
    /// Absolute number of entities the player must own, set in OnBegin.
    /// </summary>
    private int desiredCountTemp;
    private void UpdateStage()
    {
        // Each redraw first removes the previous hints, camera allowance and list handlers, so
        // repeated calls never stack them.
        UITutorialInterface.Hide();
        FloatingGUI.Hide(Root);
        GameCamera.Disallow(this);

        ShopWindow.instance.items.OnItemHide -= OnTargetHidden;
        ShopWindow.instance.items.OnItemShow -= OnTargetShown;

        switch (state)
        {
            case State.WaitForAvailable:
            case State.Shopping:
                // A shop that is closed or still loading counts as not open. The player is pointed
                // at the shop button, and UnblockOpenPart also permits zoom and move.
                if (!ShopWindow.instance.IsOpened || ShopWindow.instance.isLoading)
                {
                    ShowPosition(false);
                    ShowMessage(TextClickShop);
                    FloatingGUI.ArrowShow(Root, ShopButton.Instance.transform, Vector3.right, -90);

                    GameCamera.Allow(this, UnblockOpenPart ? GameCamera.Restrictions.Zoom | GameCamera.Restrictions.Move : GameCamera.Restrictions.None,
                        null, ShopButton.Instance.gameObject);
                }
                else if (!ShopWindow.instance.IsCategorySelected(path))
                {
                    // The shop is open but showing another category, so the arrow points at the
                    // entity's category.
                    ShowPosition(false);
                    ShowMessage(TextSelectCategory, UITutorialInterface.TutorialPosition.TopRight);
                    var go = ShopWindow.instance.GetCategoryObject(path).gameObject;
                    FloatingGUI.ArrowShow(Root, go.transform, Vector3.right, -90);
                    GameCamera.Allow(this, GameCamera.Restrictions.None, null, go);
                }
                else if (!ShopWindow.instance.IsSubcatSelected(path))
                {
                    ShowPosition(false);
                    Button btn = ShopWindow.instance.GetSubcategoryObject(path);
                    ShowMessage(TextSelectSubcategory, UITutorialInterface.TutorialPosition.TopRight);
                    FloatingGUI.ArrowShow(Root, btn.transform, Vector3.right, -90);
                    GameCamera.Allow(this, GameCamera.Restrictions.None, null, btn.gameObject);
                }
                else
                {
                    // Subscribed only on this branch, because scrolling the pooled list can hide
                    // or re-show the item row.
                    ShopWindow.instance.items.OnItemHide += OnTargetHidden;
                    ShopWindow.instance.items.OnItemShow += OnTargetShown;

                    if (ElementVisible)
                    {
                        Transform target = ShopWindow.instance.GetItemObject(path).transform;
                        FloatingGUI.HandBegin(Root, target, Easing.easeInOutBack);
                        // When no entity of Entity's parent type exists, the hand ends at the
                        // preferred position or at a fixed offset. Otherwise it goes to the first
                        // existing entity, and the camera moves there.
                        var entities = Mimenia.SDK.Player.Current.Entities.GetEntities(Entity.GetParent(Mimenia.SDK.Player.Current));
                        if (entities.Count == 0)
                        {
                            if (preferedPositionTrans == null)
                            {
                                // Offset (3, -1, 0) is passed relative to the item row, since
                                // there is no preferred spot to point at.
                                FloatingGUI.HandAppend(Root, target, null, new Vector3(3, -1, 0));
                            }
                            else
                            {
                                ShowPosition(true);
                                GameCamera.instance.Show(PreferedPosition);
                                GameCamera.instance.Zoom(GameCamera.ZoomLevel.Default);
                                FloatingGUI.HandAppend(Root, preferedPositionTrans);
                            }
                        }
                        else
                        {
                            GameCamera.instance.Show(entities[0].ViewObjectWorldPosition);
                            FloatingGUI.HandAppend(Root, entities[0].ViewObjectTransform);
                        }
                        
                        // Both the item row and its parent stay usable so the item can be dragged
                        // out.
                        GameCamera.Allow(this, GameCamera.Restrictions.None, null, target.gameObject, target.parent.gameObject);
                        ShowMessage(TextBuyObject, UITutorialInterface.TutorialPosition.TopRight);
                    }
                    else
                    {
                        // The row is scrolled out of view, so only the scroll content is usable;
                        // OnTargetShown redraws once it returns.
                        GameCamera.Allow(this, GameCamera.Restrictions.None, null, ShopWindow.instance.items.Scroller.content.gameObject);
                    }
                }
                break;
            case State.Placing:
                ShowMessage(TextConfirmBought, UITutorialInterface.TutorialPosition.TopLeft);
                ShowPosition(true);
                // The hand is drawn only while an object is being dragged on the map.
                if (Map.instance.CurrenltyDragged != null)
                {
                    FloatingGUI.HandBegin(Root, Map.instance.CurrenltyDragged.transform, Easing.easeInOutBack);
                    var entities = Mimenia.SDK.Player.Current.Entities.GetEntities(Entity.GetParent(Mimenia.SDK.Player.Current));
                    if (entities.Count == 0)
                    {
                        if (preferedPositionTrans != null)
                        {
                            FloatingGUI.HandAppend(Root, preferedPositionTrans);
                        }
                    }
                    else
                    {
                        FloatingGUI.HandAppend(Root, entities[0].ViewObjectTransform);
                    }
                }

                // This relies on builder being set by OnPlaced before the state became Placing.
                GameCamera.Allow(this, GameCamera.Restrictions.Zoom | GameCamera.Restrictions.Move, new EntityBuilder[] {builder},
                    builder.ViewObject.BubbleNode.gameObject);

                break;
        }
    }

    void OnTargetShown(IPooledScrollPanelItem _pooledScrollPanelItem)
    {
        // The cast assumes every pooled row carries ShopItem.InfoBase data; other rows are ignored
        // by the Entity comparison.
        var item = (ShopItem.InfoBase) _pooledScrollPanelItem.Data;
        if (item.Data == Entity)
        {
            ElementVisible = true;
            UpdateStage();
        }
    }

    void OnTargetHidden(IPooledScrollPanelItem _pooledScrollPanelItem)
    {
        var item = (ShopItem.InfoBase) _pooledScrollPanelItem.Data;
        if (item.Data == Entity)
        {
            ElementVisible = false;
            UpdateStage();
        }
    }

    /// <summary>
    /// The first placement of this entity counts; the handler unsubscribes itself until
    /// Finisher sends the player back to the shop.
    /// </summary>
    private void OnPlaced(EntityBuilder _entityBuilder)
    {
        if (_entityBuilder.Entity != Entity)
            return;

        // Kept for the Placing camera allowance.
        builder = _entityBuilder;
        EntityBuilder.OnGlobalPlaced -= OnPlaced;
        GameCamera.Disallow(this);

        state = State.Placing;
        UpdateStage();
    }

    void OnBought(EntityBuilder _entityBuilder, bool _success)
    {
        // The confirmed building is moved onto PreferedPosition before the common finishing path.
        if (UsePreferedPosition)
        {
            _entityBuilder.ViewObjectPosition = PreferedPosition;
        }
        OnBuilt(_entityBuilder, _success);
    }

    void OnBuilt(Mimenia.SDK.Entities.EntityBase _entityBase, bool _success)
    {
        // Builders are matched by the entity they build; finished entities are matched by their
        // EntityData.
        if (_entityBase is EntityBuilder)
        {
            if (((EntityBuilder) _entityBase).Entity != Entity)
                return;
        }
        else if (_entityBase.EntityData != Entity)
        {
            return;
        }

        Finisher(_entityBase, _success);
    }

    private void Finisher(Mimenia.SDK.Entities.EntityBase _target, bool _success)
    {
        // Removes the preview ghost whatever the outcome.
        ShowPosition(false);
        // The next placement enters Placing again; removing before adding keeps one subscription.
        EntityBuilder.OnGlobalPlaced -= OnPlaced;
        EntityBuilder.OnGlobalPlaced += OnPlaced;

        // On cancellation it returns to shopping and its hints.
        if (!_success)
        {
            Debug.Log("It was cancelled! Damn it!");
            state = State.Shopping;
            UpdateStage();
            return;
        }

        // The placed entity becomes the only target for the stages that follow.
        if (AutoTarget)
        {
            Owner.Targets.Clear();
            Owner.Targets.Add(_target);
        }

        // More copies are still needed, so the flow returns to the shop hints.
        if (CanBuy())
        {
            state = State.Shopping;
            UpdateStage();
        }
        else
        {
            // A drop within 2 units of PreferedPosition is snapped to the nav grid there, but only
            // if that cell area is free. A drop 1.5 units away snaps, while one 3 units away
            // stays.
            if ((PreferedPosition - _target.ViewObjectWorldPosition).magnitude <= 2)
            {
                var targetPos = Map.SnapToNavGrid(PreferedPosition, _target.GetData<ComponentMapObjectData>().MapSize);
                if (Map.CheckFreeSpace(_target.GetData<ComponentMapObjectData>().mapObject, targetPos))
                {
                    _target.ViewObjectWorldPosition = targetPos;
                }
            }

            // End is set before TryContinue, so no later redraw draws shopping hints.
            state = State.End;
            TryContinue();
        }
    }

    private void ShowPosition(bool _isVisible)
    {
        // Without the helper transform no preview exists, so both showing and hiding do nothing.
        if (preferedPositionTrans == null)
            return;

        if (_isVisible)
        {
            // Only one preview is kept, so repeated redraws do not duplicate it.
            if (preferedPositionTrans.childCount > 0)
                return;

            // The preview is a live prefab copy with its views initialised without an entity. Its
            // animation and particle emission are off and its sprites are set to alpha 0.2.
            var obj = Instantiate(Entity.prefab);
            foreach (var component in obj.GetComponentsInChildren<IEntityView>())
            {
                component.Init(null, Entity);
            }
            var trans = obj.transform;
            trans.SetParent(preferedPositionTrans, false);
            trans.localPosition = Vector3.zero;

            var anim = obj.GetComponentInChildren<Animator>();
            if (anim != null)
            {
                anim.enabled = false;
            }

            foreach (var particle in obj.GetComponentsInChildren<ParticleSystem>(true))
            {
                particle.enableEmission = false;
            }

            foreach (var render in obj.GetComponentsInChildren<SpriteRenderer>(true))
            {
                var col = render.color;
                col.a = 0.2f;
                render.color = col;
            }
        }
        else
        {
            // Hiding destroys only the first child, which is the single preview.
            if (preferedPositionTrans.childCount > 0)
            {
                Destroy(preferedPositionTrans.GetChild(0).gameObject);
            }
        }
    }

    /// <summary>
    /// BeforeDragCancel handler. Whenever the current camera restrictions include Move, it sets
    /// _isAllowed to false; otherwise it leaves the value unchanged.
    /// </summary>
    private void NotAllowed(ref bool _isAllowed, bool _isFailed)
    {
        if ((GameCamera.GetRestrictions() & GameCamera.Restrictions.Move) > 0)
        {
            _isAllowed = false;
        }
    }
}
