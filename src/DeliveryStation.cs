/*
 * Runs a delivery station and its car for car quests. Awake wires item and level-up events, sizes
 * the order-line and mark arrays and calls Init, which shows the broken state or, once repaired,
 * spawns order lines, the car and the job queue. StartQuest queues a job and drives the car to
 * InitPosition; its stop handler sends it back to DeliveryPosition, and the return stop sets
 * canTakeReward so the next tap collects coins and experience through TakeCarReward. The
 * car.OnStop subscriptions and canTakeReward are the shared state sequencing each trip, so the
 * stop handlers remove themselves as they fire.
 */
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ComponentJobQueue))]
public class DeliveryStation : MonoBehaviour, IEventSystemHandler, IClickable
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private GameObject orderLinePrefab;
    [SerializeField]
    private GameObject markPrefab;

    [SerializeField]
    public TownUnit car;

    private GameObject[] OrderLines;
    private GameObject[] Marks;
    
    private int maxQuestCount;
    
    public Vector3 InitPosition;
    public Vector3 DeliveryPosition;
    
    private bool canTakeReward;
    
    /// <summary>
    /// Speed StartCar restores for quest trips; SpeedUp sets 20 instead.
    /// </summary>
    int defaultSpeed = 3;

    ComponentJobQueueData jobs;
    EntityBase deliveryEntity;

    public static DeliveryStation Instance;

    /// <summary>
    /// When the player's car quest list is empty it is replaced with a new list and refreshed
    /// before returning, so any read of an empty list regenerates it.
    /// </summary>
    public List<CarQuestInfo> CarQuests {
        get {
            if (Player.Current.Quests.CarQuests.Count < 1) {
                Player.Current.Quests.CarQuests = new List<CarQuestInfo>();
                Player.Current.Quests.RefreshCarQuests();
            }
            return Player.Current.Quests.CarQuests;
        }
    }

    public void Awake ()
    {
        Instance = this;

        var ev = transform.GetComponent<EntityView>();
        
        if (ev != null)
            deliveryEntity = ev.Entity;
        
        Player.Current.Items.ItemsUpdatedEvent += OnItemsUpdated;
        Player.OnLevelUp += OnLevelUp;

        maxQuestCount = Player.Current.Quests.MaxCarQuestCount;
        
        // Both arrays are sized to MaxCarQuestCount as read here.
        OrderLines = new GameObject[maxQuestCount];
        Marks = new GameObject[maxQuestCount];

        // Rebuilds EnabledNames as quest_name1 through quest_nameN; with a count of 3 that is
        // quest_name1, quest_name2 and quest_name3.
        Player.Current.Quests.EnabledNames = new List<string>();
        for (int i = 1; i <= Player.Current.Quests.DeliveryQuestNamesCount; i++) {
            Player.Current.Quests.EnabledNames.Add("quest_name" + i);
        }

        Init();
    }

    private void OnLevelUp(Player obj) {
        UpdateQuestCount();
    }

    private void OnItemsUpdated(int pId, int pCount, StatisticTag pStatisticTag) {
        // Item changes recompute readiness marks only while the active player is the current one.
        if (Player.Active.IsCurrent())
            CheckQuestReady();
    }

    public void Init(bool first = false)
    {
        var repaired = Player.Current.Quests.DeliveryRepaired;

        // A broken station shows sloman and stops here, with no order lines, car or job queue
        // until repaired.
        animator.CrossFade(repaired ? "off" : "sloman", 0);
        
        if (repaired)
        {
            RefreshOrderLines();
            if (Player.Active.IsCurrent())
                StartCoroutine(InitCar(first));
            // jobs is assigned only on the repaired path, and StartQuest, OnTap and GetBackCar
            // read it.
            jobs = deliveryEntity.GetData<ComponentJobQueueData>();
        }
    }

    private void RefreshOrderLines() {
        for (int i = 0; i < Player.Current.Quests.MaxCarQuestCount; i++) {
            OrderLines[i] = GameObject.Instantiate(orderLinePrefab);
            OrderLines[i].transform.SetParent(GetComponent<MapObject>().ScalingRoot.transform, false);
            OrderLines[i].transform.position = new Vector3(orderLinePrefab.transform.position.x + 0.085f * i, orderLinePrefab.transform.position.y - 0.242f * i, orderLinePrefab.transform.position.z + 0.075f * i);

            Marks[i] = GameObject.Instantiate(markPrefab);
            Marks[i].transform.SetParent(GetComponent<MapObject>().ScalingRoot.transform, false);
            Marks[i].transform.position = new Vector3(markPrefab.transform.position.x + 0.085f * i, markPrefab.transform.position.y - 0.242f * i, markPrefab.transform.position.z + 0.075f * i);
            // Marks start hidden; CheckQuestReady turns on those for ready quests.
            Marks[i].SetActive(false);

            // Only lines below the current quest count are activated here; UpdateQuestCount shows
            // more after level-ups.
            if (i < Player.Current.Quests.GetCarQuestsCount())
            {
                OrderLines[i].SetActive(true);
            }
        }
    }

    IEnumerator InitCar(bool first = false)
    {
        // Replaces the car field with the live clone, so all later calls drive the instance rather
        // than the prefab.
        car = GameObject.Instantiate(car);
        car.InitManual();
        car.gameObject.SetActive(true);
        car.transform.parent = transform;
        GameCamera.OnClick += CarClick_OnClick;
        // On a normal load the car appears parked and, after 0.2 seconds, a return handler runs
        // directly, with the reward path chosen when a quest is still active.
        if (!first) {
            car.transform.position = DeliveryPosition;
            yield return new WaitForSeconds(0.2f);
            if (Player.Current.Quests.ActiveCarQuest != null)
                OnGetBack(car);
            else OnGetBackEmpty(car);

            var unit = car.GetComponent<TownUnit>();
            unit.appearance.TurnToward(InitPosition);
        }
        else {
            // On first setup the car drives in fast from InitPosition, and the empty-arrival
            // animation plays when it stops.
            car.transform.position = InitPosition;
            car.OnStop += OnGetBackEmpty;
            car.Move(DeliveryPosition);
            SpeedUp();
        }
    }

    void CarClick_OnClick(Transform obj) {
        if (obj == car.Trans)
            OnTap();
    }

    public void OnTap()
    {
        if (Player.Active.IsCurrent() && car != null) {
            if (!Player.Current.Quests.CarUnlocked) {
                SoaringText.instance.Init(Player.Current.Quests.CarUnlockedLevel, 1);
                return;
            }
            // The reward check comes before the on-way check because ActiveCarQuest stays set
            // until TakeCarReward clears it; reversed, a returned car would only report car_onway.
            if (canTakeReward)
            {
                TakeCarReward();
            }
            else if(!Player.Current.Quests.DeliveryRepaired)
            {
                UIRepairDelivery.Show(Player.Current.Quests.DeliveryRepairItems, delegate {
                    Player.Current.Quests.TryRepairDelivery();
                }, Mimenia.SDK.Plugins.StatisticTag.REPAIR, gameObject);
            }
            else if (Player.Current.Quests.ActiveCarQuest != null || car.IsMoving) {
                SoaringText.instance.Init(Language.Get("car_onway"));
                // The progress window opens only while the job queue still has a current job.
                if (jobs.GetCurrentJob() != null) WindowBase.Open<UIProgressDelivery>().Open(deliveryEntity);
            }
            else
                GUIManager.Instance.GetWindow<UICarQuests>().Open();
        }
    }

    public void SpeedUp() {
        car.Speed = 20;
        SetSpeedUpMoveAnimations();
    }

    void UpdateQuestCount()
    {
        if (!Player.Current.Quests.DeliveryRepaired)
            return;

        // Example: with 2 quests and a level-up allowing 3, one quest is generated at index 2 and
        // OrderLines[2] is shown.
        if (Player.Current.Quests.GetCarQuestsCount() > CarQuests.Count)
        {
            for (int i = CarQuests.Count; i < Player.Current.Quests.GetCarQuestsCount(); i++)
            {
                CarQuests.Add(Player.Current.Quests.GenerateCarQuestInfo(false));
                if (OrderLines[i] != null)
                    OrderLines[i].SetActive(true);
            }
        }
        CheckQuestReady();
    }

    public void CheckQuestReady()
    {
        if (!Player.Current.Quests.DeliveryRepaired)
            return;

        // Every mark is hidden first so quests that stopped being ready lose theirs.
        foreach (var item in Marks)
        {
            if (item != null)
            {
                item.SetActive(false);
            }
        }

        int index = 0;
        bool ready = false;

        foreach(var carQuest in CarQuests)
        {
            // Quests whose Number appears among the DeletedCarQuestsManager keys neither show a
            // mark nor count as ready.
            if (carQuest != null && carQuest.IsReady() && !Player.Current.Quests.DeletedCarQuestsManager.Keys.ToList().Contains(x => x.Number == carQuest.Number))
            {
                ready = true;
                if (markPrefab != null && index < Marks.Length && Marks[index] != null)
                {
                    Marks[index].SetActive(true);
                }
            }
            else if (index < Marks.Length && Marks[index] != null)
            {
                Marks[index].SetActive(false);
            }
            // index follows list position, null entries included, so each mark stays aligned with
            // its quest slot.
            index++;
        }

        if (animator != null) {
            // The station animator shows on while any quest is ready.
            if (ready)
                animator.CrossFade("on", 0f);
            else animator.CrossFadeInFixedTime("off", 0f);
        }
    }

    public void TakeCarReward()
    {
        // Rewards are granted only when an active quest exists; the car state, the flag reset and
        // EndCarQuest run either way.
        if (Player.Current.Quests.ActiveCarQuest != null)
        {
            Player.Current.Items.AddItems(new List<Item>{new Item(Player.Current.Items.Coins.id, Player.Current.Quests.ActiveCarQuest.GetCoinReward())}, gameObject, StatisticTag.RECIPE, ProcessMethod.NoCheck, DisplayType.Normal);
            Player.Current.Items.AddItems(new List<Item>{new Item(Player.Current.Items.Experience.id, Player.Current.Quests.ActiveCarQuest.GetExpReward())}, gameObject, StatisticTag.RECIPE, ProcessMethod.NoCheck, DisplayType.Normal);
            // The finished quest's name is added back to EnabledNames.
            Player.Current.Quests.EnabledNames.Add(Player.Current.Quests.ActiveCarQuest.Name);
            Player.Current.Quests.ActiveCarQuest = null;
        }
        car.GetComponent<UnitAppearance2DCarMechanim>().TriggerState("stoit_vp_on");
        canTakeReward = false;
        Player.Current.Quests.EndCarQuest();
    }

    // Unity calls OnDestroy, which runs the cleanup in Destroy.
    private void OnDestroy()
    {
        Destroy();
    }

    /// <summary>
    /// Removes the item, level-up and camera click handlers and the OnGetBack and OnGetDestination
    /// stop handlers, then halts the car.
    /// </summary>
    private void Destroy() {
        Player.Current.Items.ItemsUpdatedEvent -= OnItemsUpdated;
        Player.OnLevelUp -= OnLevelUp;
        GameCamera.OnClick -= CarClick_OnClick;
        car.OnStop -= OnGetBack;
        car.OnStop -= OnGetDestination;
        car.Stop();
    }

    public void StartQuest()
    {
        // Queues a job of 45 on the station entity; whether it is still running later decides if
        // the return trip uses the full animations.
        jobs.AddJob(45);
        StartCoroutine(StartCar());
    }

    IEnumerator StartCar()
    {
        car.Stop();
        car.Speed = defaultSpeed;

        SetMoveAnimation(false);
        ChangeAutoState("off_vp");
        // Removing both stop handlers before adding OnGetDestination makes the outbound stop
        // trigger only the turnaround, and repeated starts do not stack it.
        car.OnStop -= OnGetBack;
        car.OnStop -= OnGetDestination;
        car.OnStop += OnGetDestination;
        // The two one-second waits let off_vp and stoit_vp play before the car leaves for
        // InitPosition.
        yield return new WaitForSeconds(1f);
        ChangeAutoState("stoit_vp");
        yield return new WaitForSeconds(1f);
        car.Move(InitPosition);
    }

    public void OnGetDestination(Unit car)
    {
        // The parameter shadows the field, so this.car is used to unsubscribe.
        this.car.OnStop -= OnGetDestination;
        GetBackCar();
    }

    public void GetBackCar()
    {
        // If the job check or the move throws, the trip is skipped: the reward becomes collectable
        // at once and the car is placed at DeliveryPosition without waiting for a stop.
        try {
            if (jobs.GotJob())
                SetMoveAnimation(true);
            car.Move(DeliveryPosition);
        }
        catch {
            canTakeReward = true;
            car.transform.position = DeliveryPosition;
            return;
        }

        // Reached only after Move succeeds; OnGetBack then fires when the car stops at the
        // station.
        car.OnStop += OnGetBack;
    }

    private void OnGetBackEmpty(Unit car) {
        // Stopping all coroutines cancels any running animation sequence before the empty-arrival
        // one starts.
        StopAllCoroutines();
        StartCoroutine(PlayCarBacEmptyAnimation());
        this.car.OnStop -= OnGetBackEmpty;
    }

    private void OnGetBack(Unit car)
    {
        // Setting canTakeReward here is what routes the next tap to TakeCarReward.
        canTakeReward = true;
        StopAllCoroutines();
        StartCoroutine(PlayCarBackAnimation());
        this.car.OnStop -= OnGetBack;
        AudioController.Play("beep", transform);
    }

    private bool CheckCarPosition(Vector3 position)
    {
        // True when the car is less than one world unit from position.
        return Vector3.Distance(car.transform.position, position) < 1;
    }

    IEnumerator PlayCarBacEmptyAnimation()
    {
        ChangeAutoState("on_vp");
        yield return new WaitForSeconds(1f);
        ChangeAutoState("stoit_vp_on");
    }

    IEnumerator PlayCarBackAnimation()
    {
        ChangeAutoState("otdaet_zoloto_p");
        yield return new WaitForSeconds(2f);
        // If the reward was taken during the two-second wait, the gold-holding idle state is not
        // applied over the state TakeCarReward set.
        if (canTakeReward)
        {
            ChangeAutoState("stoit_zoloto_p");
        }
    }

    void ChangeAutoState(string stateName)
    {
        car.GetComponent<UnitAppearance2DCar>().TriggerState(stateName);
    }

    void SetMoveAnimation(bool haveReward)
    {
        // haveReward selects the _full drive animations for a loaded return trip.
        if (haveReward) {
            car.GetComponent<UnitAppearance2DCar>().AnimFwdMove = "edet_vl_full";
            car.GetComponent<UnitAppearance2DCar>().AnimBackMove = "edet_vp_full";
        }
        else {
            car.GetComponent<UnitAppearance2DCar>().AnimFwdMove = "edet_vl";
            car.GetComponent<UnitAppearance2DCar>().AnimBackMove = "edet_vp";
        }
    }

    void SetSpeedUpMoveAnimations() {
            car.GetComponent<UnitAppearance2DCar>().AnimFwdMove = "mchit_l";
            car.GetComponent<UnitAppearance2DCar>().AnimBackMove = "mchit_p";
    }

    internal bool CarOnWay() {
        // Same condition OnTap uses to report the car as on its way.
        return Player.Current.Quests.ActiveCarQuest != null || car.IsMoving;
    }
}
