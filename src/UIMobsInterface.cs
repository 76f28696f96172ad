/*
 * Shows a citizen's quest: the items it needs, the visible rewards, and an animated UI copy of the
 * citizen's prefab. Open turns away entities that are not citizens or have no quest. Otherwise it
 * stops the citizen, opens the window and calls Init, which refills the task and reward lists
 * through coroutines. One frame later, InitReward displays the mob. A recipe drag pays for the
 * needed items and tries to complete the quest. The buttons can point the camera at a source of
 * the first needed item, reject the quest, close the window, or buy festival time with gems.
 * OnOpen attaches listeners, and OnClose removes them and lets an unsold citizen walk again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UIMobsInterface : WindowBase
{
    [SerializeField]
    private Text timeText;
         
    [SerializeField]
    private GroupLayoutPool taskItems;

    [SerializeField]
    private GUIList rewardItems;

    [SerializeField] private Animator arrowAnimator;

    /// <summary>
    /// Seconds between idle-animation changes, used by both animation loops.
    /// </summary>
    [SerializeField] private float animDelay = 8;

    public Button showItemButton;
    public Button waitButton;
    public Button noButton;
    public ProgressSlider ProgressSlider;

    private EntityCitizen _entityCustomer;
    /// <summary>
    /// Rebuilt by InitTask with one Item per quest task. It is the price handed to Payment.Pay, and
    /// ShowItem looks up its first entry.
    /// </summary>
    private List<Item> _needs;
    public GameObject needs;

    [SerializeField]
    private Text bubbleText;

    [SerializeField] private Button speedUpButton;
    [SerializeField]
    private Text speedUpPriceText;
    [SerializeField]
    private Text addedTimeText;
    [SerializeField]
    private Text festivalTimeText;
    [SerializeField] private Text bonusText;

    /// <summary>
    /// Set true only when the quest completes. OnClose reads it so that a citizen who was served
    /// does not start walking again.
    /// </summary>
    private bool didSell;

    private Vector2 startPosition;

    public GameObject mobParent;

    /// <summary>
    /// Prefab copies built so far, matched by GameObject name, which is the citizen's
    /// EntityData.name. They are hidden between uses, not destroyed.
    /// </summary>
    private List<GameObject> allMobs = new List<GameObject>();

    void ReciepeDragStart(int itemId)
    {
        startPosition = Input.mousePosition;
    }

    void ReciepeDragEnd(int receipeId)
    {
        // Any movement at all counts as a drag, so only a release on the exact start pixel does
        // nothing.
        if (Vector2.Distance(startPosition, Input.mousePosition) > 0f)
        {
            OnRecieptEnter();
        }
    }

    void OnRecieptEnter()
    {
        // The callback asks the citizen to complete the quest and records whether that worked in
        // didSell.
        Payment.Pay(_needs, StatisticTag.QuestComplete, delegate
            {
                if (_entityCustomer.TryCompleteQuest())
                {
                    didSell = true;
                    var customer = _entityCustomer as EntityElvis;

                    // An EntityElvis with a visible progress slider keeps the window open to
                    // animate its progress, then closes after one second. Coroutines are started
                    // only while this object is active.
                    if (customer != null && ProgressSlider.gameObject.activeSelf)
                    {
                        if (gameObject.activeSelf)
                        {
                            StartCoroutine(ProgressSlider.CalcCorotuineProgress(customer.Progress,
                                    customer.Required));
                            needs.SetActive(false);
                            StartCoroutine(WaitAndClose());
                        }
                        return;
                    }

                    // Every other customer closes the window at once.
                    Close();
                }
                else
                {
                    didSell = false;
                }
            }, null, _entityCustomer.ViewGameObject);
    }

    /// <summary>
    /// First stops every coroutine this component runs, including earlier animation loops.
    /// StartAnim also stops all coroutines, so it must run before the spine loop starts, or the
    /// spine loop would be killed.
    /// </summary>
    void StartClickerAnim(GameObject clicker)
    {
        StopAllCoroutines();
        var idleAnimationStates = new List<StringHashed>();

        var unitAppearance = clicker.GetComponent<UnitAppearance>();
        if (unitAppearance != null)
        {
            idleAnimationStates = unitAppearance.IdleAnimationStates;
        }

        var animator = clicker.GetComponent<Animator>() ?? clicker.GetComponentInChildren<Animator>();
        if (animator != null)
        {
            StartAnim(animator);
        }


        var spine = clicker.GetComponent<SkeletonAnimation>();

        if (spine != null)
        {
            StartCoroutine(UpdateClickerAnimation(spine, idleAnimationStates));
        }
    }

    IEnumerator UpdateClickerAnimation(SkeletonAnimation spine, List<StringHashed> idleAnimationStates)
    {
        while (true)
        {
            // Plays a random idle state for 1.5 seconds, then "stay_wait" for animDelay seconds.
            // With animDelay at 8, one cycle takes 9.5 seconds.
            spine.AnimationName = idleAnimationStates[UnityEngine.Random.Range(0, idleAnimationStates.Count)];
            yield return new WaitForSeconds(1.5f);
            spine.AnimationName = "stay_wait";
            yield return new WaitForSeconds(animDelay);
        }
    }

    void HideMobsPrefabs()
    {
        foreach (var obj in allMobs)
        {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Reuses a cached copy named after the current citizen, and builds a new one only when none
    /// matches.
    /// </summary>
    void ShowMobsPrefab(GameObject prefab)
    {
        HideMobsPrefabs();
        //проверка на наличие такого же.

        foreach (var obj in allMobs)
        {
            if (_entityCustomer.EntityData.name == obj.name)
            {
                obj.SetActive(true);
                StartClickerAnim(obj);
                return;
            }
        }

        SetMobsPrefab(prefab);
    }

    /// <summary>
    /// Builds a display-only copy: the world behaviours and the collider are switched off, and the
    /// whole hierarchy moves to the UI layer under mobParent at 1.3 scale.
    /// </summary>
    void SetMobsPrefab(GameObject prefab)
    {
        GameObject obj = Instantiate(prefab);
        UnitAppearance appearance = obj.GetComponent<UnitAppearance>();
        if (appearance != null)
        {
            appearance.enabled = false;
        }

        Billboard billboard = obj.GetComponent<Billboard>();
        if (billboard != null)
        {
            billboard.enabled = false;
        }

        YardUnit yardUnit = obj.GetComponent<YardUnit>();
        if (yardUnit != null)
        {
            yardUnit.enabled = false;
        }

        BoxCollider boxCollider = obj.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            boxCollider.enabled = false;
        }

        ClickerObject clickerObject = obj.GetComponent<ClickerObject>();
        if (clickerObject != null)
        {
            clickerObject.enabled = false;
        }

        obj.gameObject.layer = LayersManager.uiLayer;

        obj.name = _entityCustomer.EntityData.name;
        obj.transform.SetParent(mobParent.transform);

        // Passing true also returns inactive children, and the result includes the root's own
        // transform.
        var transforms = obj.GetComponentsInChildren<Transform>(true);

        obj.layer = LayersManager.uiLayer;
        foreach (var transform in transforms)
        {
            transform.gameObject.layer = LayersManager.uiLayer;
        }

        SkeletonHandle skeletonHandle = obj.GetComponent<SkeletonHandle>();
        if (skeletonHandle != null)
        {
            skeletonHandle.Init(_entityCustomer, _entityCustomer.EntityData);
        }

        obj.SetActive(false);

        obj.transform.SetParent(mobParent.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        obj.transform.rotation = new Quaternion(0, 0, 0, 0);
        obj.SetActive(true);

        // Caching the copy lets the next ShowMobsPrefab find it by name instead of instantiating
        // again.
        allMobs.Add(obj);

        StartClickerAnim(obj);
    }

    void StartAnim(Animator anim, string animName = "stay_hello")
    {
        // A zero-length CrossFade switches the state at once.
        anim.CrossFade(animName, 0);

        StopAllCoroutines();
        StartCoroutine(UpdateAnimation(anim));
    }

    IEnumerator UpdateAnimation(Animator mobAnimator, string animName = "stay_hello")
    {
        while (true)
        {
            yield return new WaitForSeconds(animDelay);
            // Range(0, 2) returns 0 or 1, so each tick picks animName or "stay_wait" with equal
            // odds.
            string nextState = UnityEngine.Random.Range(0, 2) == 0 ? animName : "stay_wait";
            mobAnimator.CrossFade(nextState, 0f);
        }
    }

    public virtual void ShowMob(GameObject entityCustomer)
    {
        mobParent.SetActive(true);
        ShowMobsPrefab(entityCustomer);
    }

    IEnumerator WaitAndClose()
    {
        yield return new WaitForSeconds(1f);

        Close();
    }

    /// <summary>
    /// Looks for a source of the first needed item, trying one group after another and stopping at
    /// the first match. Clickers come first: a clicker with no map object starts ClickerManager's
    /// appear timer instead. Next come clickable Entity producers, then Camelcade, WizardStore and
    /// NPC producers. In each group the camera shows the nearest object. With no producers at all,
    /// it tries ClickerManager, then the shop, then quest rewards, and finally spawns a drop.
    /// </summary>
    protected virtual void ShowItem()
    {
        Close();

        var item = _needs != null && _needs.Count > 0 ? _needs[0] : null;
        var producers = item.GetProducers(Extensions.ProducerType.Everything);

        var clickers = new List<GameObject>();

        if (producers.Count > 0)
        {
            foreach (var producer in producers)
            {
                if (producer.Type == Extensions.ProducerType.Clicker)
                {
                    if (producer.Object != null)
                    {
                        clickers.Add(producer.Object);
                    }
                    else
                    {
                        // Finds the first template whose Index is one of the producer indexes for
                        // the item, then returns even if other producers remain.
                        var indexes = ClickerManager.Instance.GetProducer(item.id);
                        if (indexes.Length > 0)
                        {
                            var prefabGroup =
                                ClickerManager.Instance.temps.Find(x => indexes.Contains(x.Index));

                            ClickerManager.Instance.StartCoroutine(
                                ClickerManager.Instance.ShowAppearTimer(prefabGroup));
                            return;
                        }
                    }
                }
            }

            if (clickers.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(clickers).transform);
                return;
            }

            //Если нет уже кликера и есть нормальное производство
            foreach (var producer in producers)
            {
                // This group takes only Entity producers whose map object is clickable.
                if (producer.Entity != null && producer.Entity.GetData<ComponentMapObjectData>().IsClickable &&
                    producer.Type ==
                    Extensions.ProducerType.Entity)

                {
                    clickers.Add(producer.Object);
                }
            }

            if (clickers.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(clickers).transform);
                return;
            }

            //если нет вариантов производства
            // а есть верблюд то только верблюд
            foreach (var producer in producers)
            {
                if (producer.Type == Extensions.ProducerType.Camelcade)
                {
                    clickers.Add(producer.Object);
                }
            }

            if (clickers.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(clickers).transform);
                return;
            }

            //а есть магазин

            foreach (var producer in producers)
            {
                if (producer.Type == Extensions.ProducerType.WizardStore)
                {
                    clickers.Add(producer.Object);
                }
            }

            if (clickers.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(clickers).transform);
                return;
            }

            foreach (var producer in producers)
            {
                if (producer.Type == Extensions.ProducerType.NPC)
                {
                    clickers.Add(producer.Object);
                }
            }

            if (clickers.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(clickers).transform);
                return;
            }
        }
        else
        {
            // варианты для магазина
            var indexes = ClickerManager.Instance.GetProducer(item.id);
            if (indexes.Length > 0)
            {
                var prefabGroup =
                    ClickerManager.Instance.temps.Find(x => indexes.Contains(x.Index));
                ClickerManager.Instance.StartCoroutine(
                    ClickerManager.Instance.ShowAppearTimer(prefabGroup));
                return;
            }

            var entityProducers = item.GetProducerTypes();
            if (entityProducers.Count > 0)
            {
                // Opens the shop on the first producer type unlocked at the player's level, or
                // else on the first type. For example, with minimum levels [5, 3] and player level
                // 4, the second type is chosen.
                ShopWindow.Show(entityProducers.Find(x => x.GetMinLevel() <= Player.Current.level) ??
                                entityProducers[0]);
            }
            else
            {
                // Points nowhere when there is no quest, when the quest can be skipped, or when
                // the player already holds the item.
                if (item == null || _entityCustomer.Quest == null ||
                    _entityCustomer.Quest.IsSkipable) return;

                if (Player.Current.Items.ItemCount(item.id) > 0) return;

                //token
                if (item.name == "unicorn")
                {
                    EntityUnicorn unicorn = Player.Active.Entities.GetEntity<EntityUnicorn>();
                    if (unicorn != null)
                    {
                        GameCamera.instance.ShowObject(unicorn.ViewObjectCreate().Transform);
                    }

                    return;
                }

                // Looks through uncompleted premade quests that reward this item, then shows the
                // first citizen whose Generators include that quest's entry.
                foreach (var entry in TaskDatabase.instance.entries)
                {
                    foreach (var task in entry.PremadeQuests)
                    {
                        if (Player.Current.CitizenQuests.IsComplete(task)) continue;

                        if (task.rewards.Contains(t => t.itemID == item.id))
                        {
                            var entities = Player.Current.Entities.GetEntities(EntityCategory.Citizen);
                            foreach (var entity in entities)
                            {
                                if (entity is EntityCitizen && ((EntityCitizen)entity).Generators.Contains(entry))
                                {
                                    GameCamera.instance.ShowObject(entity.ViewObjectTransform);
                                    return;
                                }
                            }
                        }
                    }
                }

                //если даже ежовый тоже незнает где производится итем, то спауним дроп
                Debug.LogError("Spawned " + item.name + " since player can't recieve it anymore.");
                // Last resort: drops the item at a random point inside a randomly chosen unlocked
                // area, then shows the drop.
                var drop = ItemObject.Create(item,
                    AreaManager.instance.AreasUnlocked.GetRandom().ZoneBorder.GetRandomPoint());
                GameCamera.instance.ShowObject(drop.transform);
            }
        }
    }

    /// <summary>
    /// Each open attaches fresh listeners, and OnClose removes them. didSell starts false so that a
    /// close without a sale lets the citizen walk.
    /// </summary>
    public override void OnOpen()
    {
        didSell = false;

        UIEventManager.onReciepeDragStart += ReciepeDragStart;
        UIEventManager.onReciepeDragEnd += ReciepeDragEnd;
        showItemButton.onClick.AddListener(ShowItem);
        speedUpButton.onClick.AddListener(SpeedUp);
        waitButton.onClick.AddListener(Close);
        noButton.onClick.AddListener(CancelQuest);
    }


    void CancelQuest()
    {
        _entityCustomer.TryRejectQuest();
        Close();
    }

    public override void OnClose()
    {
        // A frog never restarts here, and neither does a citizen who was just served.
        if (_entityCustomer != null && !(_entityCustomer is EntityFrog) && !didSell)
        {
            _entityCustomer.MoveStart();
        }


        UIEventManager.onReciepeDragStart -= ReciepeDragStart;
        UIEventManager.onReciepeDragEnd -= ReciepeDragEnd;

        // RemoveAllListeners drops every listener added at runtime, not only the ones OnOpen
        // added.
        speedUpButton.onClick.RemoveAllListeners();
        HideMobsPrefabs();
        showItemButton.onClick.RemoveAllListeners();
        StopAllCoroutines();

        FloatingGUI.Hide(gameObject);
        waitButton.onClick.RemoveAllListeners();

        noButton.onClick.RemoveAllListeners();
    }

    public static void Show(EntityCitizen entity)
    {
        GUIManager.Instance.OpenWindow<UIMobsInterface>(entity);
    }

    /// <summary>
    /// Without a quest, the window refuses to open, although a citizen still greets. Init runs only
    /// after the base Open() succeeds.
    /// </summary>
    public override bool Open(EntityBase _entity)
    {
        EntityCitizen entity = _entity as EntityCitizen;
        if (entity == null || entity.Quest == null)
        {
            if (entity != null) entity.PlayHello("Hello");
            return false;
        }

        // Re-enables the mob display's container, which a subclass's ShowMob may have switched
        // off.
        mobParent.transform.parent.gameObject.SetActive(true);
        entity.PlayHello("Hello");
        entity.MoveStop();

        if (Open())
        {
            Init(entity);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills one pooled DragItemPrefab per task, by index. The final Init argument is true only
    /// while the quest is active, the show-item button is hidden and the quest is not ready.
    /// Everything before the yield runs inside StartCoroutine, so _needs is filled by the time Init
    /// continues.
    /// </summary>
    IEnumerator InitTask(IList<QuestTask> tasks, bool _isActive = true)
    {
        var i = 0;
        _needs = new List<Item>();

        foreach (var task in tasks)
        {
            var item = taskItems.getElement(i, true, true).GetComponent<DragItemPrefab>();
            item.Init(task.itemID, Player.Current.Items.ItemCount(task.itemID), task.itemCount,
                (_isActive && 
                !showItemButton.gameObject.activeSelf
                && !_entityCustomer.Quest.ready));

            item.SetActive(_isActive);
            _needs.Add(new Item(task.itemID, task.itemCount));
            i++;
        }

        yield return null;
    }

    /// <summary>
    /// With no quest, both flags stay true. Otherwise the quest counts as active when it is ready
    /// or can be skipped.
    /// </summary>
    private void Init(EntityCitizen entity)
    {
        _entityCustomer = entity;
        bool _isActive = true;
        bool _isReady = true;
        if (_entityCustomer.Quest != null)
        {
            _isReady = _entityCustomer.Quest.ready;
            _isActive = _isReady || _entityCustomer.Quest.IsSkipable;
        }

        bonusText.transform.parent.gameObject.SetActive(false);
        speedUpButton.gameObject.transform.parent.gameObject.SetActive(false);
        needs.SetActive(true);
        rewardItems.gameObject.SetActive(true);
        bubbleText.text = Language.Get("mob_rewards");
        // The reject button shows when there is no quest or the quest can be skipped, except for a
        // special citizen holding a premade quest.
        noButton.gameObject.SetActive((_entityCustomer.Quest == null || _entityCustomer.Quest.IsSkipable) &&
                                      !(_entityCustomer is EntitySpecialCitizen &&
                                        _entityCustomer.Quest is PremadeQuest)
        );

        // Shown only when the reject button is hidden, so the two buttons never appear together.
        showItemButton.gameObject.SetActive(!noButton.gameObject.activeSelf && !_isReady);

        ProgressSlider.gameObject.SetActive(false);

        // Clears the previous citizen's animation loops before the lists refill.
        StopAllCoroutines();

        //fill
        StartCoroutine(InitTask(entity.Quest.tasks, _isActive));

        // activate/deactivate timeText
        if (entity.Quest.time > 0)
        {
            timeText.text = entity.Quest.time.SecToTime();
            timeText.gameObject.SetActive(true);
        }
        else
        {
            timeText.gameObject.SetActive(false);
        }

        // fill
        // показать табличку с наградой 
        //  и анимацию ждать
        StartCoroutine(InitReward(entity.Quest.rewards));
        //тот самый баг с дохлыми
        entity.MoveStop();
    }

    /// <summary>
    /// Writes the festival's added time and the gem price onto their labels.
    /// </summary>
    public void Init()
    {
        addedTimeText.text = "+ " + Player.Current.Quests.addedFestivalTime.SecToTime();
        speedUpPriceText.text = Player.Current.Quests.FestivalSpeedUp.ToString();
    }

    /// <summary>
    /// Refreshes the festival countdown every frame until the end time passes, then closes the
    /// window.
    /// </summary>
    IEnumerator UpdateTimer()
    {
        while (Player.Current.Quests.FestivalEndTime > Clocks.time)
        {
            yield return null;
            festivalTimeText.text = (Player.Current.Quests.FestivalEndTime - Clocks.time).SecToTime();
        }

        Close();
    }

    /// <summary>
    /// Hidden rewards are skipped without advancing i, so the visible rewards fill consecutive
    /// slots. The mob is shown one frame after the list is filled.
    /// </summary>
    IEnumerator InitReward(IList<QuestReward> rewards)
    {
        var i = 0;
        rewardItems.Clear();

        foreach (var reward in rewards)
        {
            if (reward.visibility == QuestRewardVisibility.Hidden) continue;

            var item = (ItemPrefab) rewardItems.getElement(i, true);
            item.Init(reward.itemID,
                reward.itemCount.ToString());
            i++;
        }

        yield return null;
        ShowMob(_entityCustomer.EntityData.prefab);
    }

    /// <summary>
    /// Charges the speed-up price in gems and reports whether RemoveItem succeeded.
    /// </summary>
    bool CanSpeedUp()
    {
        var price = Player.Current.Quests.FestivalSpeedUp;
        if (Player.Current.Items.RemoveItem(Player.Current.Items.Gems, price,
            _entityCustomer.ViewGameObject, StatisticTag.RECIPE_SPEEDUP))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A successful payment pushes the festival end back by addedFestivalTime. A failed one opens
    /// the gem bank.
    /// </summary>
    void SpeedUp()
    {
        if (CanSpeedUp())
        {
            Player.Current.Quests.FestivalEndTime += Player.Current.Quests.addedFestivalTime;
        }
        else
        {
            UIBank.ShowGem(StatisticTag.RECIPE_SPEEDUP);
        }
    }
}
