using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Jobs of one entity, the first being the running one, and the drops they left. Time follows
    /// Clocks.time, so jobs also finish while the game is closed: after loading, the next update
    /// finishes every job whose end has passed, each following job starting where the last ended.
    /// </summary>
    public class ComponentJobQueueData : ComponentDataBase<ComponentJobQueue, ComponentJobQueueSettings>
    {
        private readonly List<EntityJob> jobs = new List<EntityJob>();
        private readonly List<EntityDrop> drops = new List<EntityDrop>();
        private int boughtSlots;
        private int lastTimer = -1;
        private bool processing;

        public event Action<ComponentJobQueueData, EntityJob> OnProduceBegin;
        public event Action<ComponentJobQueueData, EntityJob> OnProduceFinish;
        public event Action<ComponentJobQueueData, EntityJob> OnProduceUpdate;
        public event Action<ComponentJobQueueData, EntityJob> OnProduceEnqueue;
        public event Action<ComponentJobQueueData> OnDropsClaimed;
        public event Action<ComponentJobQueueData> OnDropUpdate;

        public static event Action<ComponentJobQueueData> OnGlobalDropsClaimed;
        public static event Action<ComponentJobQueueData, EntityJob> OnGlobalProduceBegin;

        // The queries catch up with the clock first, so they are right even between updates.
        public bool GotJob()
        {
            Process();
            return jobs.Count > 0;
        }

        public bool GotDrop()
        {
            Process();
            return drops.Count > 0;
        }

        [CanBeNull]
        public EntityJob GetCurrentJob()
        {
            Process();
            return jobs.Count > 0 ? jobs[0] : null;
        }

        public List<EntityJob> GetJobs()
        {
            Process();
            return jobs;
        }

        public EntityDrop[] GetDrop()
        {
            Process();
            return drops.ToArray();
        }

        #region jobs
        public void AddJob(int _time)
        {
            AddJob(new EntityJob(_time));
        }

        public void AddJob(int _time, int _itemId, int _count)
        {
            AddJob(new EntityJob(_time, _itemId, _count));
        }

        public void AddJob(ItemCraftData _recipe)
        {
            if (_recipe == null)
            {
                Debug.LogError("AddJob: recipe is null for " + Entity);
                return;
            }
            AddJob(new EntityJob(_recipe));
        }

        /// <summary>
        /// The job starts at once when the queue was empty, otherwise it waits its turn.
        /// </summary>
        public void AddJob(EntityJob _job)
        {
            jobs.Add(_job);
            if (OnProduceEnqueue != null)
                OnProduceEnqueue(this, _job);
            if (jobs.Count == 1)
                Begin(_job, Clocks.time);
        }

        /// <summary>
        /// Ends the running job now, as if its time had passed.
        /// </summary>
        public void DoCurrentJob()
        {
            var job = GetCurrentJob();
            if (job == null)
                return;
            if (!job.IsStarted)
                job.Begin(Clocks.time);
            // Ending it now through the clock check keeps one path for every finish.
            job.EndTime = Math.Min(job.EndTime, Clocks.time);
            Process();
        }

        /// <summary>
        /// Pays the gem price of the running job and ends it; false when the player lacks the gems.
        /// </summary>
        public bool SpeedUp()
        {
            var job = GetCurrentJob();
            if (job == null)
                return false;
            int price = GamePricing.SpeedUpPrice(job);
            if (price > 0 && !Pay(price, StatisticTag.RECIPE_SPEEDUP))
                return false;
            DoCurrentJob();
            return true;
        }

        protected override void OnUpdate()
        {
            Process();
        }

        private void Process()
        {
            // Handlers run from here may query the queue; they see it as it is.
            if (processing || IsDestroyed || Entity == null)
                return;
            processing = true;
            try
            {
                // Ends every job whose time has passed; the next one starts at the end of the
                // previous.
                while (jobs.Count > 0)
                {
                    var job = jobs[0];
                    if (!job.IsStarted)
                        Begin(job, Clocks.time);
                    if (job.EndTime > Clocks.time)
                        break;
                    Finish(job);
                }

                var current = jobs.Count > 0 ? jobs[0] : null;
                int timer = current != null ? current.Timer : -1;
                if (timer != lastTimer)
                {
                    lastTimer = timer;
                    if (current != null && OnProduceUpdate != null)
                        OnProduceUpdate(this, current);
                }
            } finally
            {
                processing = false;
            }
        }

        private void Begin(EntityJob _job, long _time)
        {
            _job.Begin(_time);
            lastTimer = _job.Timer;
            if (OnProduceBegin != null)
                OnProduceBegin(this, _job);
            if (OnGlobalProduceBegin != null)
                OnGlobalProduceBegin(this, _job);
        }

        private void Finish(EntityJob _job)
        {
            jobs.Remove(_job);
            bool dropped = _job.HasItem;
            if (dropped)
            {
                drops.Add(new EntityDrop(_job));
            }
            // The finished job is out of the queue before the handlers run, so GotJob tells them
            // whether another job follows.
            if (OnProduceFinish != null)
                OnProduceFinish(this, _job);
            if (dropped && OnDropUpdate != null)
                OnDropUpdate(this);
            if (jobs.Count > 0 && jobs[0] != null && !jobs[0].IsStarted)
                Begin(jobs[0], Math.Min(_job.EndTime, Clocks.time));
        }
        #endregion

        #region slots
        /// <summary>
        /// Slots owned, the running job's included; 0 for an entity without a queue.
        /// </summary>
        public int GetQueueSlots()
        {
            return Settings.QueueSlots + boughtSlots;
        }

        /// <summary>
        /// Gem price of owning _slots slots: 0 when they are owned already or cannot be bought.
        /// </summary>
        public int SlotPrice(int _slots)
        {
            int index = _slots - Settings.QueueSlots - 1;
            if (_slots <= GetQueueSlots() || index < 0 || index >= Settings.SlotPrices.Count)
                return 0;
            return Settings.SlotPrices[index];
        }

        /// <summary>
        /// Buys the next slot for gems; false when there is none to buy or the gems are short.
        /// </summary>
        public bool SlotPurchase()
        {
            int price = SlotPrice(GetQueueSlots() + 1);
            if (price <= 0 || !Pay(price, StatisticTag.SLOTBUY))
                return false;
            boughtSlots++;
            return true;
        }

        private bool Pay(int _gems, StatisticTag _tag)
        {
            var items = Entity.Player.Items;
            return items.RemoveItem(items.Gems.id, _gems, Entity.ViewGameObject, _tag);
        }
        #endregion

        #region drops
        /// <summary>
        /// Claims the first drop; unless forced, only when the storage takes it.
        /// </summary>
        public bool ClaimDrop(bool _forced)
        {
            if (drops.Count == 0)
                return false;
            var result = Claim(new List<EntityDrop> { drops[0] }, _forced, null, DisplayType.Drop);
            return result.Claimed.Count > 0;
        }

        /// <summary>
        /// Claims every drop; unless forced, drops the storage cannot take stay. The callback gets
        /// what was claimed and what stayed.
        /// </summary>
        public bool ClaimDropAll(bool _forced, Action<ItemClaimResult> _onClaimed, DisplayType _displayType)
        {
            if (drops.Count == 0)
                return false;
            var result = Claim(new List<EntityDrop>(drops), _forced, null, _displayType);
            if (_onClaimed != null)
                _onClaimed(result);
            return result.Claimed.Count > 0;
        }

        /// <summary>
        /// Each drop's count is multiplied by its item's koef (1 when absent) and rounded.
        /// </summary>
        internal ItemClaimResult Claim(List<EntityDrop> _drops, bool _forced, Dictionary<ItemData, float> _koefs, DisplayType _displayType)
        {
            var result = new ItemClaimResult();
            var items = Entity.Player.Items;
            bool emptyClaimed = false;
            foreach (var drop in _drops)
            {
                // An empty drop (kept by an earlier save of a repair without an item) holds nothing: claiming it only ends the work.
                if (drop.ID < 0 || drop.Count <= 0)
                {
                    emptyClaimed |= drops.Remove(drop);
                    continue;
                }
                int count = drop.Count;
                float koef;
                var data = drop.AsItem;
                if (_koefs != null && data != null && _koefs.TryGetValue(data, out koef))
                    count = Mathf.RoundToInt(count * koef);
                // A running festival multiplies what is collected (CBQuestManager.festivalMultiplier).
                if (CBQuestManager.currentFestivalMultiplier > 1f)
                    count = Mathf.RoundToInt(count * CBQuestManager.currentFestivalMultiplier);
                var item = new Item(drop.ID, count);
                if (items.AddItem(item, Entity.ViewGameObject, StatisticTag.RECIPE, _forced ? ProcessMethod.NoCheck : ProcessMethod.Reject, _displayType))
                {
                    drops.Remove(drop);
                    result.Claimed.Add(item);
                }
                else
                {
                    result.Rejected.Add(item);
                }
            }

            if (result.Claimed.Count == 0 && !emptyClaimed)
                return result;
            if (OnDropUpdate != null)
                OnDropUpdate(this);
            if (drops.Count == 0)
            {
                if (OnDropsClaimed != null)
                    OnDropsClaimed(this);
                if (OnGlobalDropsClaimed != null)
                    OnGlobalDropsClaimed(this);
            }
            return result;
        }
        #endregion

        #region serialization
        public override JsonObject Serialize()
        {
            JsonObject result = base.Serialize();
            var arr = new JsonArray(jobs.Count);
            foreach (var job in jobs)
            {
                var obj = new JsonObject { { "i", job.ItemId }, { "c", job.Count }, { "l", job.Length } };
                if (job.IsStarted)
                    obj["e"] = job.EndTime;
                arr.Add(obj);
            }
            result["j"] = arr;

            arr = new JsonArray(drops.Count);
            foreach (var drop in drops)
            {
                arr.Add(new JsonObject { { "i", drop.ID }, { "c", drop.Count } });
            }
            result["d"] = arr;
            if (boughtSlots > 0)
                result["s"] = boughtSlots;
            return result;
        }

        public override void Deserialize(JsonObject _data)
        {
            jobs.Clear();
            drops.Clear();
            lastTimer = -1;
            boughtSlots = JSONHelper.Get(_data, "s", 0);

            var arr = JSONHelper.Get<JsonArray>(_data, "j", null);
            if (arr != null)
            {
                foreach (object item in arr)
                {
                    var obj = item as JsonObject;
                    if (obj == null)
                        continue;
                    var job = new EntityJob(JSONHelper.Get(obj, "l", 0), JSONHelper.Get(obj, "i", -1), JSONHelper.Get(obj, "c", 0));
                    if (obj.ContainsKey("e"))
                    {
                        job.IsStarted = true;
                        job.EndTime = JSONHelper.Get(obj, "e", 0L);
                    }
                    jobs.Add(job);
                }
            }

            arr = JSONHelper.Get<JsonArray>(_data, "d", null);
            if (arr != null)
            {
                foreach (object item in arr)
                {
                    var obj = item as JsonObject;
                    if (obj != null)
                        drops.Add(new EntityDrop(JSONHelper.Get(obj, "i", -1), JSONHelper.Get(obj, "c", 0)));
                }
            }
        }
        #endregion
    }
}
