/*
 * Runs a citizen whose sales count toward a festival and who travels by riding the car entity.
 * Each sale raises Progress; once Required is positive and reached, the festival starts, and
 * otherwise another quest is taken. Starting a festival resets Progress, sets a 12-hour cooldown
 * and a level-based Required, and makes selecting Elvis open the speed-up window until the
 * festival ends. When a quest-free Elvis reaches the car outside a festival, EnterCadillac hides
 * his view and makes him the car's Driver.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Road;
using Pathfinding;
using UnityEngine;


public class EntityElvis : EntityCitizen
{
    public int Progress;
    /// <summary>
    /// Stays at -1 until the first festival starts. While it is negative, MakeQuest returns only
    /// premade quests and IsFestivalReady is false.
    /// </summary>
    public int Required = -1;

    /// <summary>
    /// End of the post-festival cooldown. It is saved only while it lies in the future, so when the
    /// key is missing the default stays and the cooldown counts as over.
    /// </summary>
    public DateTime NextFestivalTime;

    private EntityCadillac cadillac;

    private EntityCadillac Cadillac
    {
        get
        {
            if (cadillac == null)
            {
                cadillac = Player.Entities.GetEntity<EntityCadillac>();
            }
            return cadillac;
        }
    }

    protected override void Init()
    {
        base.Init();

        IsTemporary = false;
        CurrentEntityState = EntityState.IDLE;

        OnSold += (citizen, info) =>
        {
            Progress++;
            if (Required > 0)
            {
                if (Progress >= Required)
                {
                    StartFestival();
                }
                else
                {
                    TakeQuest();
                }
            }
        };

        CBQuestManager.OnFestivalStart += OnFestivalStarted;
        CBQuestManager.OnFestivalEnd += OnFestivalEnded;
    }

    public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
    {
        base.Destroy(_isClearing, _removeViewObject);
        CBQuestManager.OnFestivalStart -= OnFestivalStarted;
        CBQuestManager.OnFestivalEnd -= OnFestivalEnded;
    }

    private void OnFestivalStarted()
    {
        NextFestivalTime = DateTime.Now + new TimeSpan(12, 0, 0);
        Progress = 0;
        // Required is the festival requirement expression evaluated with L set to the player
        // level, then rounded; for example, 7.6 becomes 8.
        Required = Mathf.RoundToInt(Player.CitizenQuests.ElvisFestRequirement.Evaluate(new Expression.Arg("L", Player.level)));
        ComponentMapObjectData map = GetData<ComponentMapObjectData>();
        map.OnSelectFirst += OpenSpeedUpUI;
    }

    private void OnFestivalEnded()
    {
        ComponentMapObjectData map = GetData<ComponentMapObjectData>();
        map.OnSelectFirst -= OpenSpeedUpUI;
    }

    private bool OpenSpeedUpUI(bool _isCurrent)
    {
        UIMobsInterface.Show(this);
        return true;
    }

    public override void Start()
    {
        QuestInfo quest = Quest;
        // Quest is cleared for this call because EnterCadillac refuses while a quest is held; the
        // original quest is put back before base.Start.
        Quest = null;
        EnterCadillac();
        Quest = quest;
        base.Start();

        OnThisEntityVisibility += (entityView, visible) =>
        {
            if (visible && Player.Current.Quests.IsFestivalActive())
            {
                ComponentMapObjectData map = GetData<ComponentMapObjectData>();
                map.mapObject.RequestColliders();
                // Removing the handler before adding it keeps exactly one, however often the view
                // becomes visible.
                map.OnSelectFirst -= OpenSpeedUpUI;
                map.OnSelectFirst += OpenSpeedUpUI;
            }
        };
    }

    public bool IsFestivalReady()
    {
        // False while Required is -1; with Required at 0 it is already true at zero progress.
        return Required >= 0 && Progress >= Required;
    }

    public void StartFestival()
    {
        Player.Current.Quests.StartFestival();
    }

    protected override bool CanTakeQuest()
    {
        // Before any requirement is set, a quest is offered only if the main generator has a
        // premade one.
        if (Required <= 0 && !Player.CitizenQuests.GotPremade(MainGenerator, true))
        {
            return false;
        }

        // Before the cooldown ends no quest is given while progress still falls short of the
        // requirement, so the next festival waits for it.
        if (DateTime.Now < NextFestivalTime && Progress < Required)
        {
            return false;
        }

        if (CurrentEntityState == EntityState.IDLE)
        {
            return false;
        }

        if (Quest != null || !Player.IsCurrent())
            return false;

        return true;
    }

    protected override bool TargetMatch(EntityBase _entityBase)
    {
        if (Cadillac != null)
        {
            if (_entityBase == cadillac)
                return true;

            // Other targets must lie within 10 units of the car, meaning a squared distance of at
            // most 100. An entity 8 and 7 units away on two axes gives 113 and is left out.
            if ((_entityBase.ViewObjectPosition - cadillac.ViewObjectPosition).sqrMagnitude > 10 * 10)
                return false;
        }

        return base.TargetMatch(_entityBase);
    }

    protected override void OnStop(Unit _unit)
    {
        if (townUnit.IsMoving) return;

        if (Target == Cadillac)
        {
            // If Elvis reaches the car but cannot get in, the target is cleared and he plays a
            // greeting instead.
            if (!EnterCadillac())
            {
                Target = null;
                PlayHello("Hello");
            }
        }
        else
        {
            base.OnStop(_unit);
        }
    }

    private bool EnterCadillac()
    {
        if (Cadillac == null || Cadillac.CurrentEntityState != EntityState.MOVE || Quest != null || Player.Quests.IsFestivalActive())
            return false;

        // The car's view is created before Driver is set, because the Driver setter calls
        // StartMoving, which returns early while the car has no TownUnit. Elvis's own view is then
        // removed.
        Cadillac.ViewObjectCreate();
        Cadillac.Driver = this;
        ViewObjectDestroy();
        return true;
    }

    protected override GameObject ViewObjectInstantiate(EntityData _entity)
    {
        // No separate figure is instantiated while Elvis is driving the car.
        if (Cadillac == null || Cadillac.Driver == null)
        {
            return base.ViewObjectInstantiate(_entity);
        }
        return null;
    }

    protected override QuestInfo MakeQuest()
    {
        if (Required >= 0)
        {
            return base.MakeQuest();
        }

        QuestInfo info = Player.CitizenQuests.GenerateQuest(MainGenerator, -1);
        return info is PremadeQuest ? info : null;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);

        Progress = JSONHelper.Get(_data, "pr", Progress);

        Required = JSONHelper.Get(_data, "rq", Required);
        if (_data.ContainsKey("nxt"))
        {
            NextFestivalTime = DateTime.FromBinary(JSONHelper.Get(_data, "nxt", 0L));
        }

        // Loading always leaves the state at NONE.
        if (CurrentEntityState != EntityState.NONE)
        {
            CurrentEntityState = EntityState.NONE;
        }
    }

    public override JsonObject Serialize()
    {
        JsonObject json = base.Serialize();

        json["pr"] = Progress;
        json["rq"] = Required;

        if (DateTime.Now < NextFestivalTime)
        {
            json["nxt"] = NextFestivalTime.ToBinary();
        }

        return json;
    }
}
