/*
 * Window where a tourist customer's order is served by dragging a recipe item. Show opens it and,
 * only if it opened, Init stores the customer, fills task slots and `needs`, shows the optional
 * timer and displays the customer's model. Models are instantiated once per prefab and reused by
 * name match, and the model and arrow replay animations every `animDelay` seconds. A drag ending
 * away from its start pays the needed items and completes the quest.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShopInTouristZoneInterface : WindowBase {
    [SerializeField] Text timeText;

    [SerializeField] GroupLayoutPool taskItems;
    [SerializeField] Image mobImage;
    [SerializeField] GameObject myPrefab;
    [SerializeField] Animator arrowAnimator;
    EntityCustomer entityCustomer;
    List<Item> needs;
    Vector2 startPosition;
    public float animDelay = 8;

    protected override void Awake() {
        base.Awake();
    }



    void CancelQuest() {
        if(entityCustomer.TryRejectQuest()) {
            Close();
        }
    }
    void WaitQuest() {
        Close();
    }


    public override void OnOpen() {

        UIEventManager.onReciepeDragStart += ReciepeDragStart;
        UIEventManager.onReciepeDragEnd += ReciepeDragEnd;

    }

    void ReciepeDragStart(int itemId) {
        startPosition = Input.mousePosition;
    }

    void ReciepeDragEnd(int receipeId) {
        // Any movement, even one pixel, counts as a drop; a press released in place is ignored.
        if(Vector2.Distance(startPosition, Input.mousePosition) > 0) {
            OnRecieptEnter();
        }
    }

    void OnRecieptEnter() {
        // `needs` is set by InitTask, whose loop runs synchronously when Init starts it, so it
        // exists before any drag.
        Payment.Pay(needs, Mimenia.SDK.Plugins.StatisticTag.ServeOrder, CompleteQuest, targetObject: entityCustomer.ViewGameObject);
    }

    void CompleteQuest() {
        if(entityCustomer.TryCompleteQuest()) {
            Close();
        }
    }


    public override void OnClose() {
        UIEventManager.onReciepeDragStart -= ReciepeDragStart;
        UIEventManager.onReciepeDragEnd -= ReciepeDragEnd;


        // Models are hidden, not destroyed, so a later opening reuses them.
        HideMobsPrefabs();

        StopAllCoroutines();

    }

    public static void Show(EntityCustomer entity) {
        var window = GUIManager.Instance.GetWindow<UIShopInTouristZoneInterface>();

        window.Open();

        // Open may refuse, so Init runs only for a window that actually opened.
        if(window.IsOpened)
            window.Init(entity);
    }

    IEnumerator InitTask(IList<QuestTask> tasks) {
        int i = 0;
        needs = new List<Item>();
        foreach(QuestTask task in tasks) {
            DragItemPrefab item = taskItems.getElement(i).GetComponent<DragItemPrefab>();
            item.Init(task.itemID, Player.Current.Items.ItemCount(task.itemID), task.itemCount, false);
            needs.Add(new Item(task.itemID, task.itemCount));
            i++;
        }
        yield return new WaitForSeconds(.05f);
    }


    List<GameObject> allMobs = new List<GameObject>();

    void HideMobsPrefabs() {
        foreach(var mob in allMobs) {
            mob.transform.parent.gameObject.SetActive(false);
        }
    }

    void ShowMobsPrefab(GameObject prefab) {
        HideMobsPrefabs();
        foreach(var mob in allMobs) {
            if(prefab.name.Contains(mob.name)) {
                mob.transform.parent.gameObject.SetActive(true);
                StartAnim(mob.GetComponent<Animator>());
                return;
            }
        }

        SetMobsPrefab(prefab);
    }

    void SetMobsPrefab(GameObject prefab) {
        GameObject model = Instantiate(prefab);
        model.GetComponent<Billboard>().enabled = false;
        model.GetComponent<UnitAppearance>().enabled = false;
        SpriteRenderer[] renders = model.GetComponentsInChildren<SpriteRenderer>();
        foreach(var render in renders) {
            // Layer 5 is Unity's built-in UI layer, so the sprites render with the interface.
            render.gameObject.layer = 5;
        }

        var animatorObject = model.GetComponentInChildren<Animator>().gameObject;
        allMobs.Add(animatorObject);

        model.transform.SetParent(myPrefab.transform);
        model.transform.localPosition = Vector3.zero;
        // The scale cancels the animator child's x scale: a child at 0.5 gives the root scale 2,
        // so the child appears at unit size.
        model.transform.localScale = Vector3.one * (1 / animatorObject.transform.localScale.x);
        model.transform.rotation = new Quaternion(0, 0, 0, 0);
        StartAnim(animatorObject.GetComponent<Animator>());
    }

    void StartAnim(Animator anim) {
        anim.CrossFade("Hello", 0);
        arrowAnimator.CrossFade("Start", 0);
        // Keeps a single animation loop running, and also stops any other coroutine on this
        // window.
        StopAllCoroutines();
        StartCoroutine(UpdateAnimation(anim));
    }

    IEnumerator UpdateAnimation(Animator myAnimator) {
        while(true) {
            yield return new WaitForSeconds(animDelay);
            // Integer Range(0, 2) yields 0 or 1, so each state has even odds.
            var nextState = Random.Range(0, 2) == 0 ? "Hello" : "Wait";
            myAnimator.CrossFade(nextState, 0);
            arrowAnimator.CrossFade("Start", 0);
        }
    }

    void Init(EntityCustomer entity) {
        entityCustomer = entity;
        StopAllCoroutines();
        // ShowMobsPrefab later stops all coroutines again, which ends InitTask at its wait after
        // the slots were already filled.
        StartCoroutine(InitTask(entityCustomer.Quest.tasks));
        if(entityCustomer.Quest.time > 0) {
            timeText.text = Clocks.SecToTime(entityCustomer.Quest.time);
            timeText.gameObject.SetActive(true);
        }
        else {
            timeText.gameObject.SetActive(false);
        }
        ShowMobsPrefab(entity.EntityData.prefab);
    }
}
