/*
 * Runs town citizens that walk between buildings and, up to a shared cap, hold citizen quests that
 * the player can complete or reject for rewards. Static state is shared by all citizens: a pool of
 * free destination buildings kept in step with entity creation and destruction, the list of
 * citizens that hold quests, and one coroutine that hands out a new quest when its deadline
 * passes. Each citizen picks a target and walks there through its TownUnit. When it stops, it goes
 * inside for a while if it has no quest, or pauses and walks on if it has one. Completing or
 * rejecting a quest frees a slot and restarts the shared timer, and load hooks reset the static
 * state before each player load.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using Mimenia.SDKExtension.Game.Widget;
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Game.Tutorial;

[RequireComponent(typeof(ComponentMapObject), typeof(ComponentFilter))]
public class EntityCitizen : EntityBase, TutorialActionMoveReactor
{
    protected EntityBase target;

    protected EntityBase targetPrevious;

    /// <summary>
    /// Static pool of buildings that no citizen has claimed; StartMoving takes from it, and
    /// buildings return to it when a citizen moves on, hides or is destroyed.
    /// </summary>
    protected static List<EntityBase> freeTargets = new List<EntityBase>();

    /// <summary>
    /// Upper bound on CurrentCustomers, checked by CanTakeQuest and the timer loop; GiveQuest with
    /// an explicit quest adds a citizen without checking it.
    /// </summary>
    private const byte MaxCustomers = 7;

    [CanBeNull]
    public QuestInfo Quest;

    public static Action<EntityCitizen, QuestInfo> OnQuestRemind;

    public static event Action<EntityCitizen, QuestInfo> OnGlobalSold;
    
    public static event Action<EntityCitizen, QuestInfo> OnGlobalRejected;

    public event Action<EntityCitizen, QuestInfo> OnSold;

    public event Action<EntityCitizen, QuestInfo> OnRejected;

    private TaskData[] generators;

    /// <summary>
    /// Deadline in Clocks.time for the next quest hand-out; 0 means none is scheduled, and
    /// StartTimer sets a new deadline only in that case.
    /// </summary>
    private static long nextTimer;

    protected TownUnit townUnit;

    /// <summary>
    /// Citizens that hold a quest; the cap of seven is checked against its count.
    /// </summary>
    private static List<EntityCitizen> CurrentCustomers = new List<EntityCitizen>();

    /// <summary>
    /// The single shared hand-out coroutine, run on the active player; it is null while no hand-out
    /// is pending.
    /// </summary>
    private static Coroutine timer;

    protected ComponentMapObjectData mapData;

    /// <summary>
    /// The running Hello or Joy coroutine that pauses walking; it is stopped before another one
    /// starts, so only one pause is active at a time.
    /// </summary>
    private Coroutine pauseRoutine;

    /// <summary>
    /// Tracks whether OnStop is subscribed to townUnit.OnStop, so the handler is never added twice
    /// or removed when it is absent.
    /// </summary>
    private bool onStopApplied;

    protected static readonly EntityCategory[] possibleCategories;

    private Coroutine moveOutTimer;

    /// <summary>
    /// Seconds left before a citizen that went into a building comes back out; GiveQuest can set it
    /// to zero to end the wait early.
    /// </summary>
    private float moveOutTime;

    private StringHashed[] joyAnims = new StringHashed[]
    {
        "Joy1",
        "Joy2"
    };

    public EntityBase Target
    {
        get
        {
            return this.target;
        }
        set
        {
            // Setting the same building again returns early, so targetPrevious keeps the building
            // that was visited before it.
            if (value == this.target)
            {
                return;
            }
            this.targetPrevious = this.target;
            this.target = value;
        }
    }

    private static int QuestWaitTime
    {
        get
        {
            // Wait between quest hand-outs: the quest config expression is evaluated with L set to
            // the player's level, and the result is truncated to an int.
            return (int)Player.Current.CitizenQuests.QuestWaitTime.Evaluate(new Expression.Arg[]
            {
                new Expression.Arg("L", (float)Player.Current.level)
            });
        }
    }

    public bool IsWaitingForQuest
    {
        get
        {
            // Holding a quest is not enough; the citizen must also still take up one of the
            // customer slots.
            return this.Quest != null && EntityCitizen.CurrentCustomers.Contains(this);
        }
    }

    public TaskData[] Generators
    {
        get
        {
            return this.generators;
        }
    }

    public virtual TaskData MainGenerator
    {
        get
        {
            // The first filter entry; generators is filled by Init and is null when the citizen
            // has no FilterDatabase filter.
            return this.generators[0];
        }
    }

    static EntityCitizen()
    {
        EntityCitizen.possibleCategories = new EntityCategory[]
        {
            EntityCategory.Factory,
            EntityCategory.House,
            EntityCategory.SpechialFactory
        };
        // Static fields outlive a load, so the deadline, the running timer and the target pool are
        // reset before a player loads.
        Player.OnBeforeLoad += delegate(Player _player, bool _isFirstLoad)
        {
            EntityCitizen.nextTimer = 0L;
            if (EntityCitizen.timer != null)
            {
                Player.Current.StopCoroutine(EntityCitizen.timer);
                EntityCitizen.timer = null;
            }
            EntityCitizen.freeTargets.Clear();
        };
        // After loading, each citizen of the current player tries for a quest in shuffled order,
        // so which citizens fill the seven slots is random.
        Player.OnAfterLoaded += delegate(Player _player, bool _isFirstLoad)
        {
            if (!_player.IsCurrent())
            {
                return;
            }
            List<EntityCitizen> entities = _player.Entities.GetEntities<EntityCitizen>();
            foreach (EntityCitizen citizen in entities.Shuffle<EntityCitizen>())
            {
                citizen.TakeQuest();
            }
        };
        // Keeps freeTargets in step with buildings as they are created and destroyed.
        EntityBase.OnEntityCreate += EntityCitizen.OnCreated;
        EntityBase.OnEntityDestroy += EntityCitizen.OnDestroyed;
    }

    public bool TryCompleteQuest()
    {
        // The quest system must accept the completion first; if it refuses, nothing changes and
        // false is returned.
        if (this.Quest == null || !Controller.Player.CitizenQuests.complete(this.Quest))
        {
            return false;
        }
        // CompleteQuest clears this.Quest, so the handlers get the sold quest from a copy.
        QuestInfo quest = this.Quest;
        // Rewards are paid before CompleteQuest clears this.Quest, because TakeReward reads its
        // reward list.
        this.TakeReward();
        this.CompleteQuest();
        EntityCitizen.OnGlobalSold.Execute(this, quest);
        Action<EntityCitizen, QuestInfo> onSold = this.OnSold;
        if (onSold != null)
        {
            onSold(this, quest);
        }
        return true;
    }

    private void TakeReward()
    {
        List<Item> list = new List<Item>();
        // Each reward becomes one Item, and all items are added in a single call with the
        // citizen's view object and the RECIPE statistic tag.
        foreach (QuestReward reward in this.Quest.rewards)
        {
            Item item = new Item(reward.itemID, reward.itemCount);
            list.Add(item);
        }
        Player.Current.Items.AddItems(list, base.ViewGameObject, StatisticTag.RECIPE);
    }

    public bool TryRejectQuest()
    {
        if (this.Quest == null)
        {
            return false;
        }
        QuestInfo quest = this.Quest;
        // Rejection has no accept check; once a quest exists, the same cleanup and joy animation
        // follow as for a sale.
        Controller.Player.CitizenQuests.forceReject(this.Quest);
        this.CompleteQuest();
        EntityCitizen.OnGlobalRejected.Execute(this, quest);
        Action<EntityCitizen, QuestInfo> onRejected = this.OnRejected;
        if (onRejected == null)
        {
            return true;
        }
        onRejected(this, quest);
        return true;
    }

    protected virtual bool CanTakeQuest()
    {
        // A citizen in IDLE, already questing, already counted, or owned by another player cannot
        // take one.
        return base.CurrentEntityState != EntityState.IDLE && (this.Quest == null && EntityCitizen.CurrentCustomers.Count < MaxCustomers && !EntityCitizen.CurrentCustomers.Contains(this) && base.Player.IsCurrent());
    }

    protected void TakeQuest()
    {
        // Returns quietly when CanTakeQuest refuses; the timer loop, state changes and the
        // post-load hook call this again later.
        if (!this.CanTakeQuest())
        {
            return;
        }
        if (this.Quest != null)
        {
            base.Player.CitizenQuests.forceReject(this.Quest);
            this.Quest = null;
        }
        // MakeQuest may return null, in which case the citizen takes no slot and no reminder is
        // raised.
        this.Quest = this.MakeQuest();
        if (this.Quest == null)
        {
            return;
        }
        EntityCitizen.CurrentCustomers.Add(this);
        EntityCitizen.OnQuestRemind.Execute(this, this.Quest);
    }

    protected virtual QuestInfo MakeQuest()
    {
        return Player.Current.CitizenQuests.GenerateQuest(this.MainGenerator, -1);
    }

    /// <summary>
    /// Replaces any current quest: the old one is force-rejected and its slot released. An explicit
    /// _quest is then always taken, while without one a new quest is generated only if CanTakeQuest
    /// allows it.
    /// </summary>
    public void GiveQuest(QuestInfo _quest = null, bool forceExitMob = false)
    {
        if (this.Quest != null)
        {
            base.Player.CitizenQuests.forceReject(this.Quest);
            this.Quest = null;
        }
        EntityCitizen.CurrentCustomers.Remove(this);
        if (_quest != null || this.CanTakeQuest())
        {
            this.Quest = (_quest ?? Player.Current.CitizenQuests.GenerateQuest(this.MainGenerator, -1));
            EntityCitizen.CurrentCustomers.Add(this);
        }
        // Zeroing the countdown ends exitBuildingTimer's loop, so a citizen inside a building
        // comes out after the current one-second wait.
        if (forceExitMob)
        {
            this.moveOutTime = 0f;
        }
        // Raised even when Quest ends up null.
        EntityCitizen.OnQuestRemind.Execute(this, this.Quest);
    }

    protected virtual void CompleteQuest()
    {
        this.Quest = null;
        // Releasing the slot before StartTimer lets the timer hand a new quest to this or another
        // citizen once the wait passes.
        EntityCitizen.CurrentCustomers.Remove(this);
        if (base.ViewObject != null)
        {
            // Stops every coroutine on the view, including a running Hello or Joy, before PlayJoy
            // starts its own.
            base.ViewObject.StopAllCoroutines();
        }
        // Does nothing to the deadline if one is already pending.
        EntityCitizen.StartTimer();
        this.PlayJoy();
    }

    public virtual void PlayHello(string _animName = "Hello")
    {
        // Unity cannot start coroutines on an inactive GameObject, so the greeting is skipped
        // while the view is hidden.
        if (base.ViewObject != null && base.ViewObject.gameObject.activeInHierarchy)
        {
            if (this.pauseRoutine != null)
            {
                base.ViewObject.StopCoroutine(this.pauseRoutine);
            }
            this.pauseRoutine = base.ViewObject.StartCoroutine(this.Hello(_animName));
        }
    }

    /// <summary>
    /// Stands still and plays the named animation until it ends, then MoveStart resumes walking; if
    /// Target was cleared, that picks a new destination.
    /// </summary>
    protected virtual IEnumerator Hello(string _animName)
    {
        this.MoveStop();
        this.townUnit.appearance.TriggerState(_animName);
        yield return this.townUnit.appearance.WaitForAnim(false);
        this.pauseRoutine = null;
        this.MoveStart();
        yield break;
    }

    public virtual void PlayJoy()
    {
        if (base.ViewObject != null)
        {
            if (this.pauseRoutine != null)
            {
                base.ViewObject.StopCoroutine(this.pauseRoutine);
            }
            this.pauseRoutine = base.ViewObject.StartCoroutine(this.Joy());
        }
    }

    protected virtual IEnumerator Joy()
    {
        this.MoveStop();
        // One of the two joy animations is picked at random, and the citizen then stands for five
        // seconds before walking again.
        this.townUnit.appearance.TriggerState(this.joyAnims.GetRandom<StringHashed>().Hash);
        yield return new WaitForSeconds(5f);
        this.MoveStart();
        yield break;
    }

    public void MoveStart()
    {
        // A unit that is already moving keeps its route; otherwise walking resumes toward the
        // current Target, or toward a new building if Target is null.
        if (this.townUnit == null || this.townUnit.IsMoving)  
        {
            return;
        }
        this.StartMoving(this.Target);
    }

    public void MoveStop()
    {
        if (this.pauseRoutine != null && base.ViewObject != null)
        {
            base.ViewObject.StopCoroutine(this.pauseRoutine);
            this.pauseRoutine = null;
        }
        if (this.townUnit == null || !this.townUnit.IsMoving)
        {
            return;
        }
        // The handler is detached before the unit is stopped, so OnStop does not run for a stop
        // made here.
        this.DisapplyOnStop();
        this.townUnit.Stop();
    }

    public virtual void TutorialMoveBegin()
    {
        this.MoveStop();
    }

    public virtual void TutorialMoveEnd()
    {
        // A citizen that was switched to IDLE stays where it is when the tutorial move ends.
        if (base.CurrentEntityState != EntityState.IDLE)
        {
            this.MoveStart();
        }
    }

    protected void DisapplyOnStop()
    {
        if (!this.onStopApplied)
        {
            return;
        }
        this.townUnit.OnStop -= this.OnStop;
        this.onStopApplied = false;
    }

    protected void ApplyOnStop()
    {
        if (this.onStopApplied)
        {
            return;
        }
        this.townUnit.OnStop += this.OnStop;
        this.onStopApplied = true;
    }

    protected virtual bool TargetMatch(EntityBase _entityBase)
    {
        // A building qualifies when its name contains "storage" in any letter case or its category
        // is one of the three in possibleCategories; OnCreated applies the same test.
        return _entityBase.name.ToLower().Contains("storage") || 
            EntityCitizen.possibleCategories.Contains(_entityBase.EntityData.Category);
    }

    protected virtual void StartMoving(EntityBase _target = null)
    {
        if (base.ViewObject == null || base.CurrentEntityState == EntityState.IDLE)
        {
            return;
        }
        // With no target given, a new destination is drawn; the building to avoid is
        // targetPrevious when it is set, otherwise the current Target.
        if (_target == null)
        {
            EntityBase previous = null;
            if (this.targetPrevious != null)
            {
                // Handed back after the pick, as the current target is, so the building just left is not drawn again.
                previous = this.targetPrevious;
            }
            else
            {
                previous = this.Target;
            }
            // The free pool is tried first; if it yields nothing or yields the building being
            // avoided, any matching building of the current player is used instead.
            this.Target = EntityCitizen.freeTargets.GetRandom<EntityBase>();
            if (this.Target == null || this.Target == previous)
            {
                this.Target = Player.Current.Entities
                    .GetEntities(this.TargetMatch).GetRandom<EntityBase>();
            }
            // The pick is removed from the pool even when it came from the fallback list.
            EntityCitizen.freeTargets.Remove(this.Target);
            if (previous != null)
            {
                EntityCitizen.freeTargets.Add(previous);
            }
        }
        else
        {
            this.Target = _target;
        }
        // The arrival handler is subscribed before any Move call, and the flag keeps it from being
        // added twice.
        this.ApplyOnStop();
        if (this.Target != null)
        {
            bool moved = false;
            ComponentMapObjectData targetMap = this.Target.GetData<ComponentMapObjectData>();
            ComponentMapObjectSettings settings = targetMap.Settings;
            // Without a quest the citizen walks into the building: first to the pre-entrance point
            // and then the entrance when the building defines one, otherwise to its centre.
            if (this.Quest == null)
            {
                if (settings != null && settings.SpecifyEntrance)
                {
                    moved = this.townUnit.Move(this.Target.ViewObjectPosition + settings.PreEntrancePosition, this.Target.ViewObjectPosition + settings.EntrancePosition);
                }
                else
                {
                    moved = this.townUnit.Move(this.Target.ViewObjectPosition);
                }
            }
            else if (settings != null && settings.SpecifyEntrance)
            {
                // With a quest the citizen only walks up to the building, stopping at the
                // pre-entrance point when one is set.
                moved = this.townUnit.Move(this.Target.ViewObjectPosition + settings.PreEntrancePosition);
            }
            else if (settings != null)
            {
                // Otherwise it goes to a random point half a cell outside one side of the
                // footprint; for example, MapSize.x of 3 puts the x sides at ±2 from the centre,
                // and the other coordinate is drawn along that side.
                Vector3 offset;
                if (UnityEngine.Random.value >= 0.5f)
                {
                    offset = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f) * (targetMap.MapSize.x + 1f), 0f, ((UnityEngine.Random.value >= 0.5f) ? -0.5f : 0.5f) * (targetMap.MapSize.z + 1f));
                }
                else
                {
                    offset = new Vector3(((UnityEngine.Random.value >= 0.5f) ? -0.5f : 0.5f) * (targetMap.MapSize.x + 1f), 0f, UnityEngine.Random.Range(-0.5f, 0.5f) * (targetMap.MapSize.z + 1f));
                }
                moved = this.townUnit.Move(this.Target.ViewObjectPosition + offset);
            }
            else
            {
                // Buildings without map settings are approached at their centre.
                moved = this.townUnit.Move(this.Target.ViewObjectPosition);
            }
            // If no route can be made, Target is cleared and Hello plays, after which MoveStart
            // draws another destination.
            if (!moved)
            {
                this.Target = null;
                this.PlayHello("Hello");
            }
        }
        else
        {
            // With no building available, the citizen wanders around its own position within a 2
            // by 2 area.
            this.townUnit.MoveAround(this.ViewObjectPosition, Vector2.one * 2f);
        }
        // Listeners are told about the quest again after every new route.
        if (this.Quest != null && base.ViewObject != null)
        {
            EntityCitizen.OnQuestRemind.Execute(this, this.Quest);
        }
    }

    protected virtual void OnStop(Unit _unit)
    {
        // Stops reported while the unit is still moving are ignored.
        if (this.townUnit.IsMoving)
        {
            return;
        }
        // Without a quest, stopping means entering the building: the view is destroyed and a timer
        // on the player brings the citizen back out, and Target is kept to place the exit.
        if (this.Quest == null)
        {
            base.ViewObjectDestroy();
            Player.StopCoroutine(ref this.moveOutTimer);
            // Unity cannot start coroutines on an inactive GameObject, so no exit timer runs while
            // the player's object is inactive.
            this.moveOutTimer = ((base.Player.gameObject.activeInHierarchy) ? base.Player.StartCoroutine(this.exitBuildingTimer()) : null);
            return;
        }
        // With a quest, the citizen plays a random idle animation; because Target is now null, the
        // MoveStart at the end of Hello sends it to a new building.
        this.Target = null;
        this.PlayHello(this.townUnit.appearance.IdleAnimationStates.GetRandom<StringHashed>());
    }

    private IEnumerator exitBuildingTimer()
    {
        // Example: starting at 9.5, the countdown runs 8.5, 7.5 and so on down to -0.5, so the
        // citizen stays inside for ten one-second waits.
        this.moveOutTime = UnityEngine.Random.Range(9f, 20f);
        while (this.moveOutTime > 0f)
        {
            yield return new WaitForSeconds(1f);
            this.moveOutTime -= 1f;
        }
        // The view reappears at the target's pre-entrance point, or at the target's position,
        // unless the target is gone or is the building being dragged; in those cases the default
        // placement is used.
        if (this.Target != null && (Map.instance.CurrenltyDragged == null || Map.instance.CurrenltyDragged.data.Entity != this.Target))
        {
            ComponentMapObjectSettings settings = this.Target.GetSettings<ComponentMapObjectSettings>();
            if (settings != null && settings.SpecifyEntrance)
            {
                this.ViewObjectCreate(this.Target.ViewObjectWorldPosition + settings.PreEntrancePosition);
            }
            else
            {
                this.ViewObjectCreate(this.Target.ViewObjectWorldPosition);
            }
        }
        else
        {
            this.ViewObjectCreate();
        }
        this.moveOutTimer = null;
        yield break;
    }

    private static void OnCreated(EntityBase _entityBase)
    {
        // Uses the same test as TargetMatch, and each new building that passes joins the pool.
        if (!object.ReferenceEquals(_entityBase, null) && (EntityCitizen.possibleCategories.Contains(_entityBase.EntityData.Category) || _entityBase.name.ToLower().Contains("storage")))
        {
            EntityCitizen.freeTargets.Add(_entityBase);
        }
    }

    private static void OnDestroyed(EntityBase _entityBase, bool _isClearing)
    {
        if (_isClearing)
        {
            return;
        }
        if (!object.ReferenceEquals(_entityBase, null))
        {
            EntityCitizen.freeTargets.Remove(_entityBase);
        }
    }

    private static void StartTimer()
    {
        // Quest hand-outs run only when the active player is the current one.
        if (!Player.Active.IsCurrent())
        {
            return;
        }
        if (EntityCitizen.nextTimer <= 0L)
        {
            // Example: with Clocks.time at 1000 and a wait of 30, the next quest is due at 1030.
            EntityCitizen.nextTimer = Clocks.time + EntityCitizen.QuestWaitTime;
        }
        if (EntityCitizen.timer == null)
        {
            EntityCitizen.timer = Player.Active.StartCoroutine(EntityCitizen.doTimer());
        }
    }

    private static IEnumerator doTimer()
    {
        WaitForSeconds oneSecond = new WaitForSeconds(1f);
        for (; ; )
        {
            // Polls once a second until the deadline passes.
            while (EntityCitizen.nextTimer > Clocks.time)
            {
                yield return oneSecond;
            }
            List<EntityCitizen> candidates = Player.Active.Entities.GetEntities<EntityCitizen>();
            // Only citizens that could accept a quest are candidates, so each pick counts toward
            // the cap.
            candidates.RemoveAll((EntityCitizen t) => !t.CanTakeQuest());
            EntityCitizen next = candidates.GetRandom<EntityCitizen>();
            if (next != null)
            {
                next.TakeQuest();
            }
            // The next hand-out is scheduled from the previous deadline, not from now: due at 1030
            // with a wait of 30 and checked at 1095, the new deadline is 1060, which has already
            // passed, so another citizen is served on the next frame.
            if (EntityCitizen.CurrentCustomers.Count < MaxCustomers && next != null)
            {
                EntityCitizen.nextTimer += EntityCitizen.QuestWaitTime;
            }
            else
            {
                // The loop ends when all slots are full or no citizen could take a quest; the next
                // CompleteQuest starts it again.
                break;
            }
            yield return null;
        }
        // Clearing both fields lets StartTimer set a fresh deadline and start a new coroutine.
        EntityCitizen.nextTimer = 0L;
        EntityCitizen.timer = null;
        yield break;
    }

    /// <summary>
    /// Views come from a shared "Mobs" pool created on first use, with one sub-pool per prefab name
    /// that preloads a single instance.
    /// </summary>
    protected override GameObject ViewObjectInstantiate(EntityData _entity)
    {
        SpawnPool spawnPool;
        if (!PoolManager.Pools.TryGetValue("Mobs", out spawnPool))
        {
            spawnPool = PoolManager.Pools.Create("Mobs");
            spawnPool.dontReparent = false;
        }
        PrefabPool prefabPool;
        if (!spawnPool.prefabPools.TryGetValue(_entity.prefab.name, out prefabPool))
        {
            prefabPool = new PrefabPool(_entity.prefab.transform)
            {
                preloadAmount = 1
            };
            spawnPool.CreatePrefabPool(prefabPool);
        }
        Transform transform = prefabPool.SpawnInstance(Vector3.zero, Quaternion.identity);
        // Makes sure the spawned object has a TownUnit, then initialises it and subscribes the
        // arrival handler so that the fresh view reports its stops.
        this.townUnit = (transform.GetComponent<TownUnit>() ?? transform.gameObject.AddComponent<TownUnit>());
        this.townUnit.InitManual();
        this.ApplyOnStop();
        return this.townUnit.gameObject;
    }

    protected override void ViewObjectDestructor()
    {
        // Detaches the view from this entity and hides its bubbles, then returns it to the Mobs
        // pool under the pool's transform; the base destructor runs only when no pool exists.
        base.ViewObject.Entity = null;
        Bubbles.HideAll(base.ViewObjectTransform, false);
        SpawnPool spawnPool;
        if (PoolManager.Pools.TryGetValue("Mobs", out spawnPool))
        {
            spawnPool.Despawn(base.ViewObjectTransform, spawnPool.transform);
            return;
        }
        base.ViewObjectDestructor();
    }

    public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
    {
        // After the base destroy, releases all shared state: event subscriptions, the customer
        // slot, the claimed target (returned to the pool), and coroutines on the player and the
        // view.
        base.Destroy(_isClearing, _removeViewObject);
        Player.OnActiveChanged -= this.OnDeactivate;
        EntityCitizen.CurrentCustomers.Remove(this);
        if (this.Target != null)
        {
            EntityCitizen.freeTargets.Add(this.Target);
        }
        GameCamera.instance.onDragCellProgress -= this.CancelMoving;
        if (this.moveOutTimer != null)
        {
            base.Player.StopCoroutine(this.moveOutTimer);
            this.moveOutTimer = null;
        }
        if (this.pauseRoutine != null && base.ViewObject != null)
        {
            base.ViewObject.StopCoroutine(this.pauseRoutine);
            this.pauseRoutine = null;
        }
    }

    protected override void OnViewEnable()
    {
        base.OnViewEnable();
        // Each time the view appears, including after the citizen leaves a building, a new route
        // is drawn.
        this.StartMoving(null);
        this.mapData.mapObject.gameObject.layer = LayersManager.clickerLayer;
    }

    protected override void OnViewDisable()
    {
        // A hidden citizen gives up its claim on the target building, although Target itself is
        // kept.
        if (this.Target != null)
        {
            EntityCitizen.freeTargets.Add(this.Target);
        }
        this.DisapplyOnStop();
        if (this.pauseRoutine != null)
        {
            base.ViewObject.StopCoroutine(this.pauseRoutine);
            this.pauseRoutine = null;
        }
        base.OnViewDisable();
    }

    protected override void OnAfterStateChanged(EntityState _newState)
    {
        // Nothing is done without a view or during initialisation.
        if (base.ViewObject == null || base.IsInitializing)
        {
            return;
        }
        // Entering IDLE stops walking and rejects any held quest, which frees its slot.
        if (_newState == EntityState.IDLE)
        {
            this.DisapplyOnStop();
            this.MoveStop();
            this.TryRejectQuest();
            return;
        }
        this.StartMoving(null);
        // Until the player has finished loading, the post-load hook hands out quests instead.
        if (base.Player.Loaded)
        {
            this.TakeQuest();
        }
    }

    protected override void Init()
    {
        base.Init();
        // The citizen is marked temporary and set up as a dynamic, non-draggable, clickable map
        // object.
        this.IsTemporary = true;
        this.mapData = base.GetData<ComponentMapObjectData>();
        this.mapData.IsDraggable = false;
        this.mapData.IsDynamic = true;
        this.mapData.IsClickableSet(this, true, 5);
        GameCamera.instance.onDragCellProgress += this.CancelMoving;
        ComponentFilterSettings settings = base.GetSettings<ComponentFilterSettings>();
        FilterDatabaseLocalData value = settings.GetValue<FilterDatabaseLocalData>();
        // Without a FilterDatabase filter, generators stays null, and MainGenerator indexes into
        // it.
        if (value == null)
        {
            Debug.LogError("EntityCustomer must have filter of type FilterDatabase");
            this.generators = null;
        }
        else
        {
            this.generators = new TaskData[value.entries.Count];
            for (int i = 0; i < this.generators.Length; i++)
            {
                // Entries that are not TaskData become null through the as cast.
                this.generators[i] = (value.entries[i] as TaskData);
            }
        }
        Player.OnActiveChanged += this.OnDeactivate;
    }

    private void OnDeactivate(Player player)
    {
        // Only a change to another player matters; the exit timer runs on this citizen's player
        // and is stopped, so the view is not recreated.
        if (player == this.Player)
        {
            return;
        }
        if (this.moveOutTimer != null)
        {
            this.Player.StopCoroutine(this.moveOutTimer);
            this.moveOutTimer = null;
        }
    }

    /// <summary>
    /// Waits sec seconds, then moves entity to entityState.
    /// </summary>
    protected static IEnumerator WaitAndChangeState(EntityBase entity, EntityState entityState, float sec)
    {
        yield return new WaitForSeconds(sec);
        entity.StateChange(entityState);
        yield break;
    }

    /// <summary>
    /// Called while the camera drags a cell; if the dragged building is this citizen's target, a
    /// new destination is drawn. Always returns true.
    /// </summary>
    private bool CancelMoving()
    {
        if (Map.instance.CurrenltyDragged == null)
        {
            return true;
        }
        if (this.Target == Map.instance.CurrenltyDragged.data.Entity)
        {
            this.StartMoving(null);
        }
        return true;
    }

    public override void Start()
    {
        base.Start();
        // Each citizen tries for a quest as it starts.
        this.TakeQuest();
    }
}
