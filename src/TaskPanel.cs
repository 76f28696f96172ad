/*
 * Shows a production queue: the running job with its icon, count, countdown and boost price, the
 * waiting jobs in slot cells, empty cells up to the slot limit, and a buy-slot cell when one more
 * slot has a price. Init rebuilds all of it and keeps the queue for Refresh, which runs after a
 * paid speed-up or a successful slot purchase. Open wires the speed-up button and Close clears its
 * listeners.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.GUI;
using SBG.Shared;
using Ext;
using Extensions = Ext.Extensions;

public class TaskPanel : MonoBehaviour
{
    public Button SpeedUpButton;
    public Text titleText;
    public Image CurrentJobImage;
    public Text CurrentJobCountText;
    public Text TimerText;
    public Text EmptyText;
    public Text boostPrice;
    public GUIList SlotItemsList;

    /// <summary>
    /// Queue shown last; Refresh reuses it, and the speed-up, buy-slot and timer code read it.
    /// </summary>
    private ComponentJobQueueData _jobData;

    public void Refresh()
    {
        if (_jobData != null)
            Init(_jobData);
    }

    public void Init(ComponentJobQueueData jobData)
    {
        SlotItemsList.Clear(0);
        _jobData = jobData;
        // The running job takes one slot, so this counts waiting cells; with 4 slots there are 3.
        int queueSlots = jobData.GetQueueSlots() - 1;
        if (jobData.GetCurrentJob() != null)
        {
            SpeedUpButton.gameObject.SetActive(true);
            CurrentJobImage.enabled = true;
            EmptyText.enabled = false;

            EntityJob entityJob = jobData.GetCurrentJob();
            if (entityJob == null)
                return;
            CurrentJobImage.sprite = entityJob.AsItem.icon;

            int count = jobData.GetCurrentJob().Count;

            if (count > 1)
            {
                CurrentJobCountText.enabled = true;
                CurrentJobCountText.text = "x" + count;
            }
            else
                CurrentJobCountText.enabled = false;

            int slot = 0;

            // The first job is dropped from a copy, so only the remaining jobs fill cells,
            // starting at index 0.
            Queue<EntityJob> jobs = new Queue<EntityJob>(jobData.GetJobs());
            jobs.Dequeue();

            foreach (EntityJob job in jobs)
            {
                ((TaskItem)SlotItemsList.getElement(slot++)).Init(job.AsItem.icon);
            }

            // Cells left up to queueSlots are shown empty; with 3 waiting cells and 1 waiting job,
            // cells 1 and 2 are emptied.
            if (slot < queueSlots)
            {
                for (; slot < queueSlots; slot++)
                {
                    ((TaskItem)SlotItemsList.getElement(slot)).Init(null);
                }
            }

            if (gameObject.activeInHierarchy && _jobData != null)
                StartCoroutine(UpdateTimer());
            else
                StopCoroutine(UpdateTimer());
        }
        else
        {
            SpeedUpButton.gameObject.SetActive(false);
            CurrentJobImage.enabled = false;
            EmptyText.enabled = true;
            CurrentJobCountText.enabled = false;
            TimerText.enabled = false;

            for (int j = 0; j < queueSlots; j++)
            {
                ((TaskItem)SlotItemsList.getElement(j)).Init(null);
            }
        }

        titleText.text = jobData.Entity.EntityData.name.Localize();

        // Asks the price of owning one slot more than now (queueSlots + 2 is the slot count plus
        // one); a positive price adds the buy cell.
        bool slotForSale = _jobData.SlotPrice(queueSlots + 2) > 0;

        if (slotForSale)
            InitSlotUp();
    }

    private void SpeedUp()
    {
        // Pays gems equal to the speed-up price of the current job; on success the job is finished
        // at once and the panel is rebuilt.
        Payment.Pay(new Item(Player.Current.Items.Gems.id, GamePricing.SpeedUpPrice(_jobData.GetCurrentJob())), Mimenia.SDK.Plugins.StatisticTag.JOBBOOST, () =>
        {
            _jobData.DoCurrentJob();
            Refresh();
            
        }, null, _jobData.Entity.ViewGameObject);
    }

    void BuySlot()
    {
        // A failed purchase opens the gem bank instead.
        if (_jobData.SlotPurchase())
            Refresh();
        else
            UIBank.ShowGem(Mimenia.SDK.Plugins.StatisticTag.SLOTBUY);
    }

    void InitSlotUp()
    {
        // The price is for owning one slot more, as checked in Init; the buy slot's row follows the
        // waiting slots, which number one less than the slots (the running job holds one).
        int slots = _jobData.GetQueueSlots() + 1;
        int slotPrice = _jobData.SlotPrice(slots);

        // With 4 slots, slots is 5 and the buy cell is index 3, right after waiting cells 0 to 2.
        TaskItem item = (TaskItem)SlotItemsList.getElement(slots - 2);
        item.Init(BuySlot, slotPrice);
    }


    void SetTimer()
    {
        float timeLeft = _jobData.GetCurrentJob().Timer;
        // At zero or below the timer text is hidden, but the boost price is still updated.
        if (timeLeft > 0.0f)
        {
            TimerText.text = Clocks.SecToTime(timeLeft);
        }
        else
        {
            TimerText.enabled = false;
        }

        int timePrice = GamePricing.SpeedUpPrice(_jobData.GetCurrentJob());
        boostPrice.text = timePrice.ToString();
    }

    IEnumerator UpdateTimer()
    {
        var sec = new WaitForSeconds(1f);
        SetTimer();
        TimerText.enabled = true;

        // Updates once a second until the queue has no current job, then hides the timer.
        while (_jobData.GetCurrentJob() != null)
        {
            SetTimer();
            yield return sec;
        }
        TimerText.enabled = false;
    }

    public void Open()
    {
        SpeedUpButton.onClick.AddListener(SpeedUp);
        gameObject.SetActive(true);
    }

    public void Close()
    {
        SpeedUpButton.onClick.RemoveAllListeners();
        gameObject.SetActive(false);
    }
}
