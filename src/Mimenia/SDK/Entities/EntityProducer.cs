/*
 * Base entity for buildings that turn recipes into drops through a job queue. StartJob works only
 * while the producer is idle: it takes the recipe's components from the player's items, or asks
 * for payment and queues the job in the payment callback. Finished jobs leave drops. TryCollect
 * claims all of them with a coin multiplier from nearby decorations and fences, and delays the
 * item effects by 0.4 seconds. Static events report start, ready, idle and collect for every
 * producer to shared listeners, and OnTryCollect can veto a collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    [RequireComponent(typeof(ComponentJobQueue))]
    public class EntityProducer : EntityBase
    {
        protected ComponentMapObjectData map;

        /// <summary>
        /// Job queue data set in Init; it is null until then, so the other members need Init to
        /// have run.
        /// </summary>
        public ComponentJobQueueData jobs { get; protected set; }

        public struct BonusValue
        {
            public float CoinKoef;

            public BonusValue(float _coin)
            {
                CoinKoef = _coin;
            }
        }

        /// <summary>
        /// These static events are shared by all producers; handlers receive the producer that
        /// raised them.
        /// </summary>
        public static event Func<EntityProducer, bool> OnTryCollect;

        public static event Action<EntityProducer> OnReady;
        public static event Action<EntityProducer> OnCollect;
        public static event Action<EntityProducer> OnIdle;

        public static event Action<EntityProducer> OnStart;

        protected override void Init()
        {
            base.Init();

            jobs = GetData<ComponentJobQueueData>();
            map = GetData<ComponentMapObjectData>();
            ComponentAnimatorData anim = GetData<ComponentAnimatorData>();

            if (anim != null)
            {
                jobs.OnProduceBegin += (_data, _job) => { anim.SwitchToState("start"); };
                jobs.OnProduceFinish += (_data, _job) =>
                {
                    // The end animation plays only when no further job is queued behind the
                    // finished one.
                    if (!_data.GotJob())
                        anim.SwitchToState("end");
                };
            }

            jobs.OnProduceBegin += (_data, _job) => { OnStart.Execute(this); };
            jobs.OnProduceFinish += (_data, _job) => { OnReady.Execute(this); };
        }

        protected override void OnViewEnable()
        {
            // These events are raised again when the view appears, so listeners learn the current
            // ready and idle state of a restored building.
            if (IsReady())
            {
                OnReady.Execute(this);
            }

            if (IsIdle())
            {
                OnIdle.Execute(this);
            }
        }

        private void OnJobsProduceBegin(ComponentJobQueueData componentJobQueueData, EntityJob entityJob)
        {
            StartDisney();
        }

        private void OnJobsProduceFinish(ComponentJobQueueData componentJobQueueData, EntityJob entityJob)
        {
            map.StopDisney();
        }




        private void StartDisney()
        {
            // The effect starts only while the festival multiplier exceeds 1 and a job is running.
            if (CBQuestManager.currentFestivalMultiplier > 1 && jobs.GetCurrentJob() != null)
            {
                map.StartDisney();
            }
        }

        private void CBQuestManager_OnFestivalEnd()
        {
            map.StopDisney();
        }




        public virtual bool CanStart(ItemCraftData _recipe)
        {
            // True only for a non-null recipe whose components the player holds at least once.
            return _recipe != null && Player.Items.CanRemoveItems(_recipe.Components, 1);
        }

        public void StartJob(ItemCraftData _recipe)
        {
            // Any call is ignored while a job or a drop exists.
            if (!IsIdle()) return;

            if (_recipe == null)
            {
                Debug.LogError($"Reciece is null for {EntityData}");
                return;
            }

            // When the items cannot be removed, the job is queued only from the success callback
            // of Payment.Pay; a special factory then also opens its factory window.
            if (!Player.Items.RemoveItems(_recipe.Components, ViewGameObject, StatisticTag.RECIPE))
            {
                Payment.Pay(_recipe.Components, StatisticTag.RECIPE, () =>
                {
                    jobs.AddJob(_recipe);
                    OnStart.Execute(this);
                    if (EntityData.Category == EntityCategory.SpechialFactory)
                    {
                        GUIManager.Instance.OpenWindow<UIFactory>(this);
                    }
                }, null, ViewGameObject);
                return;
            }

            // On this path the components were taken, so the building pumps and the job is queued
            // at once.
            map.Pump();
            jobs.AddJob(_recipe);


        }

        public void StartJob()
        {
            ItemCraftData recipe = null;
            // The first recipe is the default. With an empty list, a null recipe reaches StartJob,
            // which logs an error.
            if (jobs.Settings.RecipeList.Count > 0)
            {
                recipe = jobs.Settings.RecipeList[0];
            }
            StartJob(recipe);
        }

        /// <summary>
        /// Fast way to start job with fixed item
        /// </summary>
        /// <param name="_item"></param>
        public void StartJob(ItemData _item)
        {
            ItemCraftData recipe = _item.GetRecipe(EntityData);
            StartJob(recipe);
        }

        public bool IsReady()
        {
            return jobs.GotDrop();
        }

        public virtual bool IsIdle()
        {
            // A producer holding an uncollected drop is not idle, even if its queue is empty.
            return !jobs.GotJob() && !jobs.GotDrop();
        }

        public bool IsWorking()
        {
            return jobs.GotJob();
        }

        [NotNull]
        public EntityDrop[] GetDrop()
        {
            return jobs.GetDrop();
        }
        
        [CanBeNull]
        public Dictionary<ItemData, float> GetBonusKoef()
        {
            if (map == null || map.mapObject == null)
            {
                return null;
            }

            // The multiplier starts at 1, each decoration on a bonus node adds its CoinBonus, and
            // then the fence bonus is added. Decorations of 0.25 and 0.1 with a fence bonus of
            // 0.05 give 1.4.
            float coinKoef = 1f;
            foreach (var node in map.mapObject.BonusNodes)
            {
                if (node.mapObject == null)
                {
                    continue;
                }
                var decoration = node.mapObject.data.Entity as EntityDecoration;
                if (decoration == null)
                {
                    continue;
                }
                coinKoef += decoration.CoinBonus;
            }
            coinKoef += HouseFenceBuilder.Instance.GetCoinBonus(map.mapObject.data.Entity.ID);
            Dictionary<ItemData, float> bonus = new Dictionary<ItemData, float>();
            // Only coins get a multiplier.
            bonus.Add(Player.Items.Coins.Data, coinKoef);
            return bonus;
        }

        public bool TryCollect()
        {
            if (!IsReady())
            {
                return false;
            }
            // OnTryCollect handlers are combined in Any mode with true as the fallback; a false
            // result cancels the collection before anything is claimed.
            bool result = OnTryCollect.Execute(this, Extensions.FuncMode.Any, true);
            if (!result)
            {
                return false;
            }
            // Item effects are held between EffectDelayBegin and EffectDelayEnd; the failure
            // branch also calls EffectDelayEnd, so the delay is closed on both paths.
            Player.Items.EffectDelayBegin();
            if (!jobs.ClaimDropAll(true, GetBonusKoef(), DisplayType.Drop))
            {
                Player.Items.EffectDelayEnd();
                return false;
            }
            map.Pump();
            PlayerItems.EffectStack stack = Player.Items.EffectDelayEnd();
            // The gathered effects play 0.4 seconds later. OnCollect and OnIdle are raised after
            // all drops have been claimed.
            Controller.StartCoroutine(WaitAndDrop(stack));
            OnCollect.Execute(this);
            OnIdle.Execute(this);
            return true;


        }

        private IEnumerator WaitAndDrop(PlayerItems.EffectStack stack)
        {
            yield return new WaitForSeconds(0.4f);
            Player.Items.EffectDelayExecute(stack);
        }
    }
}
