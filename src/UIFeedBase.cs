/*
 * Builds a window for a clicked entity that shows a harvest button or draggable recipe buttons in
 * a pooled grid, and applies a recipe or harvest drag to each object the pointer passes over. Init
 * gets the target group from SetTargets and caches each target's ComponentJobQueueData,
 * subscribing to its produce events. It then calls UpdateUI, which asks the subclass through
 * SetUIInfo and closes when there is nothing to show, and may draw an animated smoothed route
 * through nearby targets. While the window is open, OnOpen hooks the drag events.
 * DragHandlerRoutine polls the pointer each frame and passes hits to DragHandle, entities queued
 * through StartQueueAdd are paid for together in ReciepeDragEnd, and OnClose undoes every
 * subscription and empties the queue.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine.UI;

using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using JetBrains.Annotations;

public abstract class UIFeedBase : WindowBase {
    /// <summary>
    /// Prefab for the bubble shown over each entity put in startQueue; when it is null, entities
    /// are still queued but no bubble is shown or hidden.
    /// </summary>
    [SerializeField]
    [TooltipAttribute("Бабл, отображающий над сущностями, добавлеными в очередь на докупку")]
    private IconBubble loadBubble;
    /// <summary>
    /// Pooled grid of DragItemPrefab buttons: UpdateUI clears it, InitReciept and InitBasket fill
    /// it by index from 0, and GetItemObject scans it in the same order.
    /// </summary>
    [SerializeField]
    protected GroupLayoutPool RecieptItems;
    [SerializeField]
    private GameObject smallBgGameObject;
    [System.Serializable]
    private class CustomEntityIcon {
        public EntityData Entity;
        public Sprite Icon;
        public CustomEntityIcon(EntityData _entity, Sprite _icon) {
            Entity = _entity;
            Icon = _icon;
        }
    }

    [SerializeField]
    private List<CustomEntityIcon> customIcons = new List<CustomEntityIcon>();
    /// <summary>
    /// Filled by the subclass in SetUIInfo; each member left non-null makes UpdateUI build the
    /// matching UI, and if HarvestSprite and Receipes both stay null the window closes unless
    /// UpdateUI got _noclose.
    /// </summary>
    protected class FeedUIResult {
        [CanBeNull]
        public Sprite HarvestSprite;
        [CanBeNull]
        public List<ItemCraftData> Receipes;
        [CanBeNull]
        public ComponentJobQueueData ProgressbarTarget; 
    }
    
    public bool MoveCamera;
    public LineRenderer LineDrawer;
    /// <summary>
    /// Set in OnOpen and cleared in OnClose; GetItemObject uses it to reach the open window's
    /// buttons.
    /// </summary>
    public static UIFeedBase CurrentFeedWindow;
    protected EntityBase[] targets;
    /// <summary>
    /// Parallel to targets, index for index, built in Init; an entry is null when its entity has no
    /// ComponentJobQueueData.
    /// </summary>
    protected ComponentJobQueueData[] targetJobs { get; private set; }
    protected ComponentJobQueueData targetJob {
        get {
            if (targetJobs == null || targetJobs.Length == 0) return null;
            return targetJobs[0];
        }
    }
    /// <summary>
    /// The first element of targets is the primary target; assigning replaces the whole array with
    /// a single-element one.
    /// </summary>
    protected EntityBase target {
        get {
            if (targets == null || targets.Length == 0) return null;
            return targets[0];
        }
        set {
            targets = new[] { value };
        }
    }
    /// <summary>
    /// Camera zoom to restore when the drag ends; -1 means there is nothing to restore.
    /// </summary>
    protected float lastZoom = -1f;

    /// <summary>
    /// Set once the subclass collects anything, which makes ReciepeDragEnd close the window; reset
    /// only in OnClose.
    /// </summary>
    private bool isCollected;
    /// <summary>
    /// Counts successful DragHandle calls in the current drag; after the auto-zoom it is set to
    /// int.MinValue so the threshold is not reached again within that drag.
    /// </summary>
    private int swiped;
    /// <summary>
    /// Entities already handled, which the subclass skips; cleared on drag start and whenever a
    /// watched job queue begins or finishes producing.
    /// </summary>
    private List<EntityBase> CollectedItem = new List<EntityBase>();
    /// <summary>
    /// Null whenever empty: created by StartQueueAdd and set back to null by StartQueueClear.
    /// </summary>
    [CanBeNull]
    protected List<EntityBase> startQueue;

    /// <summary>
    /// Returns true when the subclass acted on the object under the pointer; _receipeId is -1 when
    /// no recipe is dragged.
    /// </summary>
    protected abstract bool DragHandle([NotNull] GameObject _mouseObject, int _receipeId = -1);
    protected abstract void SetUIInfo(ref FeedUIResult _info);

    /// <summary>
    /// Returns null when no override matches the entity's EntityData.
    /// </summary>
    protected Sprite GetSawingIcon(EntityBase _entity) {
        var custom = customIcons.Find(t => t.Entity == _entity.EntityData);
        return (custom != null) ? custom.Icon : null;
    }
    public GroupLayoutPool getRecieptItems { get { return RecieptItems; } }
    /// <summary>
    /// Метод возвращает ссылку на графический объект типа предмета item из списка RecieptItems 
    /// </summary>
    public static GameObject GetItemObject([CanBeNull]ItemData _item) {
        if (CurrentFeedWindow == null) return null;
        var targetGroupLayout = CurrentFeedWindow.RecieptItems;

        // A null item gives -1, the same id InitBasket passes to the harvest button's Init.
        int itemId = _item != null ? _item.id : -1;

        // Walks pool indexes from 0 and stops at the first index for which getElement returns
        // null.
        int i = 0;
        while (true) {
            var found = targetGroupLayout.getElement(i++, false);
            if (found == null) break;
            var item = found.GetComponent<DragItemPrefab>();
            if (item.ItemId == itemId) return found.gameObject;
        }
        return null;
        
    }

    /// <summary>
    /// InitReciept passes true when there are more than two recipes.
    /// </summary>
    protected void SetAxis(bool vertical) {
        RecieptItems.GetComponent<GridLayoutGroup>().startAxis = vertical ? GridLayoutGroup.Axis.Vertical : GridLayoutGroup.Axis.Horizontal;
    }

    /// <summary>
    /// Buttons still being dragged stay active so the drag goes on; only their background is turned
    /// off.
    /// </summary>
    protected virtual void HidePanelAndItems() {
        HidePanel();
        var dragItemPrefabs = GetComponentsInChildren<DragItemPrefab>();
        foreach (var itemPrefab in dragItemPrefabs) {
            if (!itemPrefab.IsDrag) {
                itemPrefab.gameObject.SetActive(false);
            }
            else {
                itemPrefab.ActiveBG(false);
            }
        }
    }

    protected void ShowPanel() {
        HidePanel();
        smallBgGameObject.SetActive(true);
    }

    protected void HidePanel() {
        smallBgGameObject.SetActive(false);
    }
    
    protected bool IsInCollectedItem(EntityBase entity) {
        return CollectedItem.Contains(entity);
    }

    protected void AddInCollectedItem(EntityBase addedEntity) {
        CollectedItem.AddOnce(addedEntity);
        isCollected = true;
    }

    /// <summary>
    /// Unity cannot start a coroutine on an inactive GameObject, so no polling runs while this
    /// window's object is inactive.
    /// </summary>
    protected virtual void ReciepeDragStart(int _reciepeId) {
        swiped = 0;
        CollectedItem.Clear();
        if (gameObject.activeSelf) StartCoroutine(DragHandlerRoutine(_reciepeId));
    }

    /// <summary>
    /// Runs one pass per frame while the left mouse button is held, handing every object under the
    /// pointer to DragHandle. For players below level 3, the second successful handle
    /// (SwipeCountBeforeZoom) zooms the camera to SmallPlus, but only if the current zoom is below
    /// the Swipe level value. The old zoom is saved in lastZoom for ReciepeDragEnd.
    /// </summary>
    IEnumerator DragHandlerRoutine(int _reciepeId) {
        while (Input.GetMouseButton(0)) {
            var hits = GameCamera.instance.GetScreenPointObjects();
            for (int i = 0; i < hits.Length; i++)
            {
                if (DragHandle(hits[i], _reciepeId)) {
                    ++swiped;
                    if (Player.Current.level < 3 && swiped >= SwipeCountBeforeZoom) {
                        // Example: counts 1 and 2 trigger the zoom at 2; from int.MinValue the
                        // counter cannot climb back to 2 within one drag.
                        swiped = int.MinValue;
                        if (GameCamera.instance.zoom < GameCamera.instance.GetZoomValue(GameCamera.ZoomLevel.Swipe)) {
                            lastZoom = GameCamera.instance.zoom;
                            GameCamera.instance.Zoom(GameCamera.ZoomLevel.SmallPlus);
                        }
                    }
                }
                
            }
            
            yield return null;
        }
    }	

    /// <summary>
    /// Order matters: the zoom is restored first, the queue is paid for before StartQueueClear
    /// nulls it, and only then does the window close or refresh.
    /// </summary>
    protected virtual void ReciepeDragEnd(int receipeId) {
        if (lastZoom >= 0) {				
            GameCamera.instance.Zoom(lastZoom);
            lastZoom = -1f;
        }

        if (startQueue != null) {
            StartQueueJobStart(receipeId);
            StartQueueClear();
        }
        // && binds tighter than ||, so this closes when anything was collected, or when the target
        // is an EntityProducer that is working.
        if (isCollected || target is EntityProducer && (target as EntityProducer).IsWorking()) {
            Close();
            return;
        }
        UpdateUI();
    }

    /// <summary>
    /// AddOnce keeps each entity in the queue once; the bubble is keyed "start" on the entity's
    /// BubbleNode, the same key StartQueueClear hides.
    /// </summary>
    protected void StartQueueAdd(EntityBase _prod, Sprite _icon) {
        if (this.startQueue == null) {
            this.startQueue = new List<EntityBase>();
        }
        this.startQueue.AddOnce(_prod);
        if (loadBubble == null) return;
        var bubble = Bubbles.BPrefab(loadBubble.gameObject) as IconBubble;
        bubble.Set(_icon, null);
        Bubbles.ShowCustom(_prod.BubbleNode, "start", 2, bubble);
    }

    protected void StartQueueClear() {
        if (this.startQueue == null) {
            return;
        }
        // Bubbles are hidden only when loadBubble is set, since StartQueueAdd shows none
        // otherwise.
        if (loadBubble != null) {
            foreach (var prod in startQueue) {
                Bubbles.Hide(prod.BubbleNode, "start");
            }
        }
        this.startQueue = null;
    }

    /// <summary>
    /// All queued buildings' components of the dragged recipe are merged into one purchase. Jobs are added
    /// only in the payment success callback. tmpQueue keeps the list alive after StartQueueClear
    /// nulls the field right after this call.
    /// </summary>
    protected void StartQueueJobStart(int _recipeId) {
        if (this.startQueue == null) {
            return;
        }
        var tmpQueue = this.startQueue;
        var needComponent = new List<Item>(4);
        foreach (var entity in tmpQueue) {
            var jobQue = entity.GetData<ComponentJobQueueData>();
            PlayerItems.AddItemsToListWithoutDuplicates(jobQue.Settings.GetRecipe(_recipeId).Components, needComponent);
        }
        // startQueue is non-null only after StartQueueAdd added an entity, so tmpQueue[0] exists
        // and its view object is passed to Pay.
        Payment.Pay(needComponent, StatisticTag.BufferBuy, delegate {
            foreach (var entity in tmpQueue) {
                var jobQue = entity.GetData<ComponentJobQueueData>();
                entity.GetData<ComponentJobQueueData>().AddJob(jobQue.Settings.GetRecipe(_recipeId));
            }
        }, null, tmpQueue[0].ViewGameObject);
    }
    #region virtuals

    /// <summary>
    /// Fixed local offsets for one to three buttons; any count other than 2 or 3 gets the single
    /// offset, as InitBasket uses with count 1.
    /// </summary>
    public static Vector3[] GetPosition(int count) {
        switch (count) {
            case 2:
                return new Vector3[] {
                    new Vector3(40, 45, 0),
                    new Vector3(0, -60, 0)
                };
            case 3:
                return new Vector3[] {
                    new Vector3(45, 5, 0),
                    new Vector3(-15, 100, 0),
                    new Vector3(-50, -50, 0)
                };
            default:
                return new Vector3[] {
                    new Vector3(45, 5, 0)
                };
        }
    }

    /// <summary>
    /// Subclasses may widen targets to a group with the clicked entity first, or set it to null to
    /// make Init close.
    /// </summary>
    protected virtual void SetTargets(EntityBase _entity) {
        target = _entity;
    }
    public void Init(EntityBase _entity) {
        
        // Drops the handlers of the previous target set before targets is replaced.
        Unsubscribe();
        if (_entity == null) {
            Close();
            return;
        }
        SetTargets(_entity);
        if (targets == null) {
            Close();
            return;
        }
        // Filled from the last index down; null job queues are skipped when subscribing.
        targetJobs = new ComponentJobQueueData[targets.Length];
        for (int i = targets.Length - 1; i >= 0; i--) {
            targetJobs[i] = targets[i].GetData<ComponentJobQueueData>();
        }
        foreach (var jobQue in targetJobs) {
            if (jobQue == null) continue;
            jobQue.OnProduceBegin += OnProduceBegin;
            jobQue.OnProduceFinish += OnProduceEnd;
        }
        UpdateUI();
        AfterInit();
        // UpdateUI may have closed the window: no route line, no handlers for a closed one.
        if (!IsOpened) return;
        // When the primary target has a drop, the route links targets that have drops; otherwise
        // it links targets with no job.
        var isDropped = targetJob != null && targetJob.GotDrop();
        GameCamera.OnScrollBegin += OnScrollBegin;
        // A route needs a LineDrawer and at least two targets.
        if (LineDrawer == null || targets.Length < 2) return;

        // собираем цели, которые могут взять ресурсы / выложить предмет одним действием
        var drawTargets = new List<EntityBase>(targets.Length);
        foreach (var _target in targetJobs) {
            if (isDropped && _target.GotDrop()) drawTargets.Add(_target.Entity);
            else if (!isDropped && !_target.GotJob()) drawTargets.Add(_target.Entity);
        }
        // No target qualifies for the route, so the window closes.
        if (drawTargets.Count == 0) {
            Close();
            return;
        }
        if (drawTargets.Count < 2) return;

        // выстраиваем пути
        var processed = new List<EntityBase>(drawTargets.Count);
        processed.Add(target);
        // Remove does nothing if the primary target did not qualify; it still starts the route.
        drawTargets.Remove(target);
        EntityBase prevTarget = null;
        while (true) {
            var last = processed.Last();
            var lastPos = last.ViewObjectWorldPosition;
            var minDist = float.MaxValue;
            var dir = (prevTarget != null) ? (prevTarget.ViewObjectWorldPosition - lastPos).normalized : Vector3.zero;
            EntityBase closest = null;
            foreach (var _target in drawTargets) {
                var offset = _target.ViewObjectWorldPosition - lastPos;
                var distance = offset.magnitude;
                var score = distance + ((prevTarget != null) ? Vector3.Dot(dir, offset / distance) * 25f : 0);
                if (score < minDist) {
                    closest = _target;
                    minDist = score;
                }
            }
            // Ends once drawTargets is empty.
            if (closest == null) break;
            prevTarget = last;
            drawTargets.Remove(closest);
            processed.Add(closest);
        }

        // Compared with squared distance, so at zoom 1 points 20 units or more from the first are
        // skipped, and at zoom 4 the limit is 40 units; route order is kept and at most
        // MaxLinePlotItems (5) points are used.
        float areaSqr = 400f * GameCamera.instance.zoom;
        var firstPos = processed.First().ViewObjectWorldPosition;
        int queueCounter = 0;
        var positions = new List<Vector3>(processed.Count);
        foreach (var entity in processed) {
            var jobPos = entity.ViewObjectWorldPosition;
            if ((jobPos - firstPos).sqrMagnitude >= areaSqr) continue;
            positions.Add(jobPos);
            if (++queueCounter >= MaxLinePlotItems) break;
        }
        positions = SmoothBezier(positions);

        // выставляем пути в рендере и запускаем анимацию
        var camOffset = Camera.main.transform.forward * 2f;
        LineDrawer.SetVertexCount(positions.Count);
        for (int i = 0; i < positions.Count; i++) LineDrawer.SetPosition(i, positions[i] - camOffset);
        LineDrawer.enabled = true;
        gameObject.SetActive(true);
        // Started by name so OnClose can stop it with StopCoroutine("DrawerShow").
        StartCoroutine("DrawerShow");
    }

    private const int SwipeCountBeforeZoom = 2;
    private const int MaxLinePlotItems = 5;
    /// <summary>
    /// Paths of two points or fewer come back as the same list. Otherwise each segment i to i+1
    /// becomes a cubic Bezier whose control points lie along tangents scaled by
    /// _bezierTangentLength, sampled at 2^_subdivisions values of t starting at 0, and the last
    /// path point is appended. Example: 3 points with 3 subdivisions give 2 × 8 + 1 = 17 points;
    /// negative subdivisions act as 0 and give back the input points.
    /// </summary>
    public static List<Vector3> SmoothBezier(List<Vector3> _path, float _bezierTangentLength = 0.5f, int _subdivisions = 3) {
        if (_path.Count <= 2) {
            return _path;
        }

        if (_subdivisions < 0) {
            _subdivisions = 0;
        }

        int segmentPoints = 1 << _subdivisions;

        List<Vector3> smoothed = Pathfinding.Util.ListPool<Vector3>.Claim();
        for (int i = 0; i < _path.Count - 1; i++) {
            Vector3 startTangent;
            // The first segment's start tangent and the last segment's end tangent are one-sided;
            // inner tangents span the neighbours on both sides.
            if (i == 0) {
                startTangent = _path[i + 1] - _path[i];
            }
            else {
                startTangent = _path[i + 1] - _path[i - 1];
            }

            Vector3 endTangent;
            if (i >= _path.Count - 2) {
                endTangent = _path[i] - _path[i + 1];
            }
            else {
                endTangent = _path[i] - _path[i + 2];
            }

            startTangent *= _bezierTangentLength;
            endTangent *= _bezierTangentLength;
            Vector3 start = _path[i];
            Vector3 startControl = start + startTangent;
            Vector3 end = _path[i + 1];
            Vector3 endControl = end + endTangent;
            for (int j = 0; j < segmentPoints; j++) {
                smoothed.Add(Pathfinding.AstarMath.CubicBezier(start, startControl, endControl, end, j/(float) segmentPoints));
            }
        }

        smoothed.Add(_path[_path.Count - 1]);
        return smoothed;
    }

    /// <summary>
    /// After a 0.2 s pause, loops until stopped: the texture x-scale falls from 1/0.001 to 1 over
    /// about 2 s (0.5 per second), then shrinks from 1 to 0 in about 0.67 s (1.5 per second), and
    /// starts over.
    /// </summary>
    IEnumerator DrawerShow() {
        var mat = LineDrawer.material;
        mat.mainTextureScale = Vector2.zero;
        mat.mainTextureOffset = Vector2.zero;
        yield return new WaitForSeconds(0.2f);
        while (true) {
			// старт анимации
            var time = 0.001f; // "плавный" старт, нам нужно быть ближе к нулю, зашаренный материал статичен, и его параметры сохраняются во всех инстансах
            while (time < 1f) {
                time = Mathf.Min(1f, time + Time.deltaTime * 0.5f);
                mat.mainTextureScale = new Vector2(1f / time, 1f);
                yield return null;
            }
            time = 1f;
            // "сворачиваем" линию, получается бесконечная анимация маршрута        
            while (time > 0) {
                time = Mathf.Max(0, time - Time.deltaTime * 1.5f);
                mat.mainTextureScale = new Vector2(time, 1f);
                yield return null;
            }                
        }
    }

    /// <summary>
    /// Any camera scroll closes the window.
    /// </summary>
    void OnScrollBegin() {
        Close();
    }

    protected virtual void AfterInit() {
    }
    /// <summary>
    /// Both produce events clear CollectedItem so the same entities can be handled again.
    /// </summary>
    void OnProduceBegin(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob) {
        CollectedItem.Clear();
    }

    void OnProduceEnd(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob) {
        CollectedItem.Clear();
    }

    /// <summary>
    /// Clearing the pool first keeps buttons from an earlier call from lingering. A result with
    /// only ProgressbarTarget opens UIProgressInterface for that entity and then closes this window
    /// unless _noclose.
    /// </summary>
    protected virtual void UpdateUI(bool _noclose = false) {			
        RecieptItems.Clear();
        FeedUIResult info = new FeedUIResult();
        SetUIInfo(ref info);
        if (info.HarvestSprite != null) {
            InitBasket(info.HarvestSprite);
        }
        if (info.Receipes != null) {
            InitReciept(info.Receipes);
        }
        if (info.ProgressbarTarget != null) {
            Open<UIProgressInterface>(info.ProgressbarTarget.Entity);
        }
        if (_noclose || info.HarvestSprite != null || info.Receipes != null) {
            return;
        }
        Close();
    }

    /// <summary>
    /// Recipes unlocked at the player's level come first, then locked ones, each group in its
    /// original order; index starts at -1 so the first button takes pool element 0.
    /// </summary>
    protected virtual void InitReciept(List<ItemCraftData> receipts) {
        int index = -1;
        SetAxis(receipts.Count > 2);
        // тут будут предметы, доступные по уровню
        var availableReceipts = new List<ItemCraftData>();
        availableReceipts.AddRange(receipts.FindAll(x => x.Level <= Player.Current.level));
        availableReceipts.AddRange(receipts.FindAll(x => x.Level > Player.Current.level));
        foreach (var receipt in availableReceipts) {
            var button = RecieptItems.getElement(++index, true).GetComponent<DragItemPrefab>();
            int itemDataId = receipt.Item.id;
            // A single recipe shows the basket_start icon instead of the item's own icon.
            var icon = receipts.Count == 1 ? Icons.basket_start.GetSprite() : receipt.Item.Data.icon;
            button.Init(icon, target.EntityData.Category, receipt, receipt.Level <= Player.Current.level, itemDataId, receipts.Count > 1);
        }

        // Вызов события об ивенте перетаскивания для обработчика
        switch (target.EntityData.Category) {
			case EntityCategory.Farm:
			case EntityCategory.Factory:
			case EntityCategory.SpechialFactory:
				UIEventManager.OnProducerDragStart.Execute(target);
				break;
        }            
    }

    /// <summary>
    /// One button at pool element 0, placed at GetPosition(1)[0], with no recipe and id -1.
    /// </summary>
    protected virtual void InitBasket(Sprite _spr) {
        var button = RecieptItems.getElement(0, true).GetComponent<DragItemPrefab>();
        button.transform.localPosition = GetPosition(1)[0];
        var category = target.EntityData.Category;
        button.Init(_spr, category, null, true, -1);
    }

    /// <summary>
    /// Called from Init before targets change and from OnClose; removes the handlers from each
    /// non-null job queue.
    /// </summary>
    void Unsubscribe() {
        if (targets == null) return;
        foreach (var jobQue in targetJobs) {
            if (jobQue == null) continue;
            jobQue.OnProduceBegin -= OnProduceBegin;
            jobQue.OnProduceFinish -= OnProduceEnd;
        }
    }

    public override bool Open(EntityBase _entity) {
        // Init runs only when the base Open succeeded.
        if (Open()) {
            Init(_entity);
            return true;
        }
        return false;
    }

    public override void OnOpen() {
        CurrentFeedWindow = this;
        // Removing before adding keeps a single subscription if OnOpen runs more than once.
        UIEventManager.onReciepeDragStart -= ReciepeDragStart;
        UIEventManager.onReciepeDragEnd -= ReciepeDragEnd;
        UIEventManager.onReciepeDragStart += ReciepeDragStart;
        UIEventManager.onReciepeDragEnd += ReciepeDragEnd;
    }

    public override void OnClose() {
        if (LineDrawer != null) {
            LineDrawer.enabled = false;
            StopCoroutine("DrawerShow");
        }            
        GameCamera.OnScrollBegin -= OnScrollBegin;
        UIEventManager.onReciepeDragStart -= ReciepeDragStart;
        UIEventManager.onReciepeDragEnd -= ReciepeDragEnd;
        // Buttons mid-drag get OnEndDrag(null) to end their drag; idle ones are hidden.
        var dragItemPrefabs = GetComponentsInChildren<DragItemPrefab>();
        foreach (var itemPrefab in dragItemPrefabs) {
            if (!itemPrefab.IsDrag) {
                itemPrefab.gameObject.SetActive(false);
            }
            else {
                itemPrefab.OnEndDrag(null);
            }
        }
        isCollected = false;
        CurrentFeedWindow = null;
        // Clears the queue without paying, so entities still queued when the window closes before
        // a drag end get no job.
        StartQueueClear();
        Unsubscribe();
    }

    #endregion virtuals
}
