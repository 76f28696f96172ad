/*
 * Window listing the delivery station's car quests, with a frame that slides to the selected entry
 * and a panel showing its rewards and required items. OnOpen refreshes one element per quest,
 * preselects a quest, wires the buttons and starts the deleted-quest updater and a looping clerk
 * animation. Sending pays for the needed items through Payment; on success the quest becomes
 * active, is replaced at the station by a newly generated one, and the window closes. Deleting
 * marks the selected quest deleted and shows its timer panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.GUI;
using Mimenia.SDK;

public class UICarQuests : WindowBase
{
    [SerializeField]
    GUIList CarQuestItems;
    public Button CloseButton;
    public Button SendButton;
    public Button DeleteButton;
    public GameObject Frame;
    public Text CoinsText;
    public Text ExpText;
    public Text QuestText;
    public Text QuestNumber;
    [SerializeField]
    GUIList QuestItems;
    public GameObject QuestInfo;

    public DeliveryTimer deliveryTimer;
    [SerializeField]
    Animator deliveryGuy;

    int MaxQuestCount;

    public CarQuestItem SelectedQuest
    {
        get; private set;
    }

    public static UICarQuests Instance { get; set; }

    public System.Action<CarQuestInfo> OnQuestFinished;

    protected override void Awake()
    {
        Instance = this;
        MaxQuestCount = Player.Current.Quests.MaxCarQuestCount;
        base.Awake();
    }
    public override void OnOpen()
    {
        CarQuestItem questToSelect = null;
        // Displayed numbers start at 1 while list indices start at 0.
        for (int i = 0; i < DeliveryStation.Instance.CarQuests.Count; ++i)
        {
            CarQuestItem carQuestItem = CarQuestItems.getElement(i, true) as CarQuestItem;
            carQuestItem.Refresh(DeliveryStation.Instance.CarQuests[i], i + 1);
            // Only the first ready, non-deleted quest is kept, so a quest ready to send is
            // preselected over the top entry.
            if (questToSelect == null && !carQuestItem.IsDeleted() && carQuestItem.QuestInfo != null && carQuestItem.QuestInfo.IsReady())
            {
                questToSelect = carQuestItem;
            }
        }
        if (questToSelect != null)
        {
            Select(questToSelect);
        }
        else
        {
            Select(CarQuestItems.getElement(0, true) as CarQuestItem);
        }

        CloseButton.onClick.AddListener(() =>
        {
            Close();
        });
        DeleteButton.onClick.AddListener(() =>
        {
            DeleteQuest(SelectedQuest);
        });
        SendButton.onClick.AddListener(() =>
        {
            OkButtonClick();
        });
        
        // When a quest becomes enabled, every list element holding that same quest info is
        // switched back on.
        Player.Current.Quests.OnQuestEnabled += (carQuestInfo) =>
        {
            for (int i = 0; i < CarQuestItems.count; ++i)
            {
                CarQuestItem item = CarQuestItems.getElement(i, true) as CarQuestItem;
                if (item.QuestInfo == carQuestInfo)
                {
                    item.EnableQuest();
                }
            }
        };

        // The quest manager's deleted-quest updater runs as a coroutine owned by this window.
        StopCoroutine(Player.Current.Quests.UpdateDeletedQuest());
        StartCoroutine(Player.Current.Quests.UpdateDeletedQuest());

        StartCoroutine(UpdateAnimation());
    }

    public override void OnClose()
    {
        CloseButton.onClick.RemoveAllListeners();
        DeleteButton.onClick.RemoveAllListeners();
        SendButton.onClick.RemoveAllListeners();

        // The frame is snapped back to the first element's height, so the next open slides from
        // the top of the list.
        Frame.transform.position = new Vector3(Frame.transform.position.x,
            (CarQuestItems.getElement(0, true) as CarQuestItem).transform.position.y, Frame.transform.position.z);
        DeliveryStation.Instance.CheckQuestReady();
        StopCoroutine(UpdateAnimation());
    }

    public void Select(CarQuestItem selectedItem)
    {
        SelectedQuest = selectedItem;
        // A quest tracked by the deleted-quests manager shows its countdown panel; any other
        // selection hides the timer.
        if (SelectedQuest != null && Player.Current.Quests.DeletedCarQuestsManager.ContainsKey(SelectedQuest.QuestInfo))
        {
            deliveryTimer.ShowPanel(SelectedQuest.QuestInfo);
        }
        else
        {
            deliveryTimer.gameObject.SetActive(false);
        }

        StopCoroutine(MoveFrame());
        StartCoroutine(MoveFrame());
        QuestText.text = selectedItem.QuestName.text;
        QuestNumber.text = selectedItem.Number.ToString();

        // Deleted quests show no rewards or items: the item list is emptied and the info panel
        // hidden before returning.
        if (QuestInfo == null || SelectedQuest.IsDeleted())
        {
            QuestItems.Clear(0);
            QuestInfo.SetActive(false);
            return;
        }

        if (SelectedQuest.QuestInfo == Player.Current.Quests.ActiveCarQuest)
        {
            DeleteButton.enabled = false;
        }

        QuestInfo.SetActive(true);
        DeleteButton.enabled = true;

        CoinsText.text = SelectedQuest.QuestInfo.GetCoinReward().ToString();
        ExpText.text = SelectedQuest.QuestInfo.GetExpReward().ToString();
        SetItems();
    }

    IEnumerator MoveFrame()
    {
        float step = WindowBase.AnimationTime;
        int movesLeft = 15;
        // Moves the frame AnimationTime world units per step until it is within one step of the
        // target, so it may stop up to a step short. Steps run in bursts of 15 within a frame,
        // each followed by a wait of AnimationTime; e.g. a 40-step gap waits twice.
        while (Math.Abs(Frame.transform.position.y - SelectedQuest.transform.position.y) > step)
        {
            if (Frame.transform.position.y < SelectedQuest.transform.position.y)
            {
                Frame.transform.position = new Vector3(Frame.transform.position.x,
                          Frame.transform.position.y + step, Frame.transform.position.z);
            }
            else
            {
                Frame.transform.position = new Vector3(Frame.transform.position.x,
                          Frame.transform.position.y - step, Frame.transform.position.z);
            }
            movesLeft--;
            if (movesLeft == 0)
            {
                movesLeft = 15;
                yield return new WaitForSeconds(WindowBase.AnimationTime);
            }
        }
    }

    protected virtual void SetItems()
    {
        int j = 0;
        QuestItems.Clear(0);
        // One list element per task of the selected quest, each showing the task's item.
        OtherQuestTask[] tasks = SelectedQuest.QuestInfo.tasks;
        foreach (var task in tasks)
        {
            (QuestItems.getElement(j++, true) as DeliveryItemPrefab).Init(task.Item);
        }
    }

    void DeleteQuest(CarQuestItem deletedQuest)
    {
        // The active quest and an already deleted one are left untouched.
        if (Player.Current.Quests.ActiveCarQuest == deletedQuest.QuestInfo)
            return;
        if (deletedQuest.IsDeleted())
            return;
        deletedQuest.Delete();
        deliveryTimer.ShowPanel(deletedQuest.QuestInfo);
        QuestItems.Clear(0);
        QuestInfo.SetActive(false);
    }

    void OkButtonClick()
    {
        if (QuestInfo == null || SelectedQuest.IsDeleted())
        {
            return;
        }

        // StartQuest runs only from Payment's success callback; the station car's object is passed
        // as the last argument.
        Payment.Pay(SelectedQuest.QuestInfo.NeededItemQuest(), StatisticTag.car_quest, () =>
        {
            StartQuest();
        }, null, DeliveryStation.Instance.car.gameObject);
    }

    void StartQuest()
    {
        // The active quest is set first so the loop can find its slot at the station and fill it
        // with a freshly generated quest.
        Player.Current.Quests.ActiveCarQuest = SelectedQuest.QuestInfo;
        for (int i = 0; i < DeliveryStation.Instance.CarQuests.Count; ++i)
        {
            if (DeliveryStation.Instance.CarQuests[i] == Player.Current.Quests.ActiveCarQuest)
            {
                DeliveryStation.Instance.CarQuests[i] = Player.Current.Quests.GenerateCarQuestInfo(true);
            }
        }
        DeliveryStation.Instance.StartQuest();
        Close();
    }

    IEnumerator UpdateAnimation()
    {
        while (true)
        {
            // Integer Range excludes the upper bound, so desk1, desk2 or desk3 plays for 2.5 s,
            // then idle for 2 s, repeating while the coroutine runs.
            int animationNumber = UnityEngine.Random.Range(1, 4);
            deliveryGuy.CrossFade("desk"+ animationNumber, 0);
            yield return new WaitForSeconds(2.5f);
            deliveryGuy.CrossFade("idle", 0);
            yield return new WaitForSeconds(2f);
        }
    }
}
