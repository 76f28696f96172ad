/*
 * A repairable port that owns a companion citizen (Mob) and a quest board. Init picks the
 * unrepaired mob data, subscribes to ship, player and story-quest events, and fills the quest
 * slots. Start hooks the repair event and tries to spawn the mob, which appears only from level 3
 * while the port is unrepaired. Global entity create and destroy events keep Mob in step with
 * entities made elsewhere. Repair switches to the happy mob data, enables the board and starts the
 * flying ship, whose send and return events hide and recreate the mob; Destroy unhooks every
 * subscription.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;

public class EntityPort : EntityRepairable
{
    /// <summary>
    /// Set by TryCreateMob, SaveMob or OnShipReturn and cleared by RemoveMob.
    /// </summary>
    public EntityCitizen Mob { get; private set; }

    /// <summary>
    /// The inspector value is replaced in Init: slot 0 stays null, and slots 1 and 2 hold the
    /// special quests "TutPirate2" and "Q9", or null if no quest has that name.
    /// </summary>
    [Tooltip("Зависимые квесты")]
    [SerializeField]
    private QuestData[] quests;

    /// <summary>
    /// Citizen data to spawn; it switches between the sad and happy variants with the repair state.
    /// </summary>
    private EntityData mobData;
    /// <summary>
    /// Minimum player level for the mob to be created or shown.
    /// </summary>
    private const byte mobLevel = 3;
    private PortBoard _board;

    /// <summary>
    /// Looked up lazily on the view, inactive children included; while no view exists it stays null
    /// and the lookup is retried on every access.
    /// </summary>
    PortBoard Board{
        get
        {
            if (_board == null && ViewObject != null)
            {
                _board = ViewObject.GetComponentInChildren<PortBoard>(true);
            }
            return _board;
        }
    }

    protected override void Init()
    {
        base.Init();

        var map = this.GetData<ComponentMapObjectData>();
        map.IsDraggable = false;

        mobData = EntityData.GetValue<EntityData>("sad_mob");
        FlyingShip.instance.OnShipSend += OnShipSend;
        FlyingShip.instance.OnShipReturn += OnShipReturn;

        Player.OnAfterLoaded += Player_OnAfterLoaded;
        Player.OnLevelUp += Player_OnLevelUp;
        Player.Quests.QuestsStory.OnBegin += RefreshQuests;

        // Index 0 is never read; CheckRequiredQuests and RefreshQuests use slots 1 and 2 only.
        quests = new QuestData[3];
        quests[0] = null;
        quests[1] = Player.Quests.QuestsSpecial.Quests.ToList().Find(x => x.name == "TutPirate2");
        quests[2] = Player.Quests.QuestsSpecial.Quests.ToList().Find(x => x.name == "Q9");
    }

    private void Player_OnLevelUp(Player player)
    {
        // Unsubscribes only once a mob is actually created, so each level-up retries until the
        // player reaches mobLevel.
        if (player.IsCurrent() && TryCreateMob())
        {
            Player.OnLevelUp -= Player_OnLevelUp;
        }
    }

    private void Player_OnAfterLoaded(Player player, bool isFirst)
    {
        if (player.IsCurrent())
        {
            // Once loading is done the repair state is known, so the mob variant is chosen from
            // it.
            mobData = EntityData.GetValue<EntityData>(IsRepaired ? "happy_mob" : "sad_mob");
        }
    }

    private void OnShipReturn()
    {
        // On return any old mob is destroyed and a fresh one is built from the current data, e.g.
        // the happy mob after repair.
        if (mobData != null)
        {
            if (Mob != null)
            {
                Mob.Destroy();
            }

            Mob = (EntityCitizen)Create(mobData, Vector3.zero, _controller: Controller);
        }

        if (Mob != null)
        {
            Mob.ViewObjectCreate();
            Mob.PlayHello("Hello");
            ClickerObjectBase.PlayPuff(Mob.ViewObjectWorldPosition);
        }
    }

    private void OnShipSend()
    {
        // Only the view is removed; the Mob entity survives until the ship returns.
        if (Mob != null)
        {
            ClickerObjectBase.PlayPuff(Mob.ViewObjectWorldPosition);
            Mob.ViewObjectDestroy();
        }
    }

    public override void Start()
    {
        base.Start();

        // Remove before add, so repeated Start calls leave a single handler.
        OnRepaired -= OnPortRepaired;
        OnRepaired += OnPortRepaired;

        TryCreateMob();
    }

    private bool TryCreateMob()
    {
        // Requires mob data, an unrepaired port and player level at least 3; an existing entity of
        // that data under the controller is reused before a new one is created.
        if (mobData && !IsRepaired && mobLevel <= Player.level)
        {
            var entity = Controller.GetEntity(mobData) as EntityCitizen;
            if (entity == null)
            {
                entity = (EntityCitizen)Create(mobData, Vector3.zero, _controller: Controller);
            }
            Mob = entity;

            SaveMob(Mob);

            // Unsubscribe first so calls from both Start and level-ups don't stack handlers.
            EntityBase.OnEntityCreate -= SaveMob;
            EntityBase.OnEntityDestroy -= RemoveMob;

            EntityBase.OnEntityCreate += SaveMob;
            EntityBase.OnEntityDestroy += RemoveMob;

            return true;
        }

        return false;
    }

    void RemoveMob(EntityBase _entityBase, bool _isClearing)
    {
        // Any entity other than the tracked mob is ignored.
        if (Mob == null || Mob != _entityBase) return;

        Mob.OnThisVisibilityConfirm -= DisableMob;
        Mob = null;
    }

    void SaveMob(EntityBase _entityBase)
    {
        // A created entity is adopted only if it uses the current mob data and no mob is tracked
        // yet.
        if (_entityBase.EntityData != mobData) return;
        if (Mob != null) return;

        Mob = _entityBase as EntityCitizen;
        if (Mob == null) return;

        Mob.OnThisVisibilityConfirm += DisableMob;
    }

    private bool DisableMob(EntityBase _entityBase)
    {
        // Visibility rule: hidden below mobLevel, and after repair also while the flying ship is
        // unavailable; otherwise visible.
        if (mobLevel > Player.level || (IsRepaired && FlyingShip.instance != null && !FlyingShip.instance.available))
        {
            return false;
        }

        return true;
    }

    protected override void OnViewEnable()
    {
        // The board shows only for a repaired port; OnPortRepaired enables it at the moment of
        // repair.
        if (IsRepaired && Board != null)
        {
            Board.Enable(Player);
        }

        base.OnViewEnable();
    }

    protected override void OnViewDisable()
    {
        if (IsRepaired && Board != null)
        {
            Board.Disable();
        }

        base.OnViewDisable();
    }

    protected override bool CheckRequiredQuests()
    {
        // Repair stays blocked until "TutPirate2" (slot 1) is complete, and a localized floating
        // hint is shown instead.
        if (!Player.Quests.QuestsSpecial.IsComplete(quests[1]))
        {
            SoaringText.instance.Init("help_pirate".Localize());
            return false;
        }
        
        return true;
    }

    private void OnPortRepaired()
    {
        if (Board != null)
        {
            Board.Enable(Player);
        }
        
        // Queues the board's first reward as the pending one.
        Player.BoardQuests.pendingReward = Player.BoardQuests.firstReward;

        FlyingShip.instance.StartShip();

        GameCamera.instance.Follow(ViewObjectTransform);

        // Spawns a puff at the port, plays all its particle systems and returns it to the pool
        // after 4 seconds.
        var pool = PoolManager.Pools["particles"];
        var puff = pool.Spawn("Puff");
        puff.transform.position = ViewObjectPosition;

        var particles = puff.GetComponentsInChildren<ParticleSystem>(true);

        foreach (var part in particles)
        {
            part.Play();
        }

        pool.Despawn(puff, 4);

        // Later ship returns rebuild the mob as the happy variant.
        mobData = EntityData.GetValue<EntityData>("happy_mob");
    }

    private void RefreshQuests()
    {
        // When a story quest begins, "TutPirate2" is force-completed if the port is repaired and
        // "Q9" is complete, or if "Q9" is playing or complete.
        if (IsRepaired && Player.Quests.IsComplete(quests[2]))
        {
            Player.Quests.QuestsSpecial.ForceCompleteQuest(quests[1]);
        }
        else if (Player.Quests.IsPlayingOrComplete(quests[2]))
        {
            Player.Quests.QuestsSpecial.ForceCompleteQuest(quests[1]);
        }
    }

    public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
    {
        base.Destroy(_isClearing, _removeViewObject);

        // Drops the Mob reference and its visibility hook; the mob entity itself is not destroyed
        // here.
        RemoveMob(Mob, true);

        EntityBase.OnEntityCreate -= SaveMob;
        EntityBase.OnEntityDestroy -= RemoveMob;

        FlyingShip.instance.OnShipSend -= OnShipSend;
        FlyingShip.instance.OnShipReturn -= OnShipReturn;

        Player.OnAfterLoaded -= Player_OnAfterLoaded;
        Player.OnLevelUp -= Player_OnLevelUp;
        Player.Quests.QuestsStory.OnBegin -= RefreshQuests;
    }
}
