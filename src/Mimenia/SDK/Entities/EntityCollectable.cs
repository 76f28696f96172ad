/*
 * Defines harvestable map objects that have a number of lives and may require an item, which each
 * collect consumes. Collect checks the requirement and lets OnCollect handlers run while item
 * effects are buffered. It then spends a life and plays the buffered effects from the object,
 * after an animation if OnCollectAnimation supplies one. When the last life is used, the entity is
 * destroyed and its view shrinks away. Lives are saved and loaded under "lv".
 */
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using System;
using System.Collections;
using UnityEngine;
#pragma warning disable 618

namespace Mimenia.SDK.Entities
{
    [RequireComponent(typeof(ComponentMapObject), typeof(ComponentFilter), typeof(ComponentAnimator))]
    public abstract class EntityCollectable : EntityBase
    {
        public byte LivesMax { get; protected set; }
        public ItemData ItemRequired { get; protected set; }
        public byte Lives { get; protected set; }

        protected ComponentAnimatorData anims;
        /// <summary>
        /// Set while a collect animation runs; CanCollect and Collect both refuse while it is
        /// non-null.
        /// </summary>
        private Coroutine CurrentAnimation;

        public static event Func<EntityCollectable, bool, bool> OnCollect;
        public static event Func<EntityCollectable, IEnumerator> OnCollectAnimation;
        public static event Action<EntityCollectable> OnCollected;

        private FilterValuesLocalData GetFilter()
        {
            var result = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(EntityData);
            if (result == null)
            {
                Debug.LogError("FilterValues not found!");
                return null;
            }
            return result;
        }

        protected override void Init()
        {
            base.Init();

            FilterValuesLocalData f = GetFilter();
            // Without the filter, lives stay at zero and anims is not fetched.
            if (f == null) return;
            
            // When the filter lacks these values, lives default to 1 and no item is required.
            LivesMax = f.GetValue("Lives", (byte)1);
            ItemRequired = f.GetValue("Required", (ItemData)null);
            Lives = LivesMax;

            anims = GetData<ComponentAnimatorData>();
        }

        public virtual bool CanCollect()
        {
            if (CurrentAnimation != null)
                return false;
            if (ItemRequired == null)
                return true;
            // The player must hold at least one required item.
            return Player.Items.ItemCount(ItemRequired.id) > 0;
        }

        /// <param name="_forced">Игнорирует все требования для сбора урожая</param>
        public virtual bool Collect(bool _forced = false)
        {
            if (CurrentAnimation != null)
                return false;

            bool takeRequired = !_forced && ItemRequired != null;
            // The requirement is checked before any handler runs, so a failed requirement triggers
            // nothing.
            if (takeRequired && !Player.Items.CanRemoveItem(ItemRequired.id, 1))
            {
                return false;
            }

            // Item effects produced by OnCollect handlers are buffered here instead of being shown
            // at once.
            Player.Items.EffectDelayBegin();

            // When the handlers report failure, the buffer is closed and nothing is spent.
            if (!OnCollect.Execute(this, _forced))
            {
                Player.Items.EffectDelayEnd();
                return false;
            }

			var stack = Player.Items.EffectDelayEnd();

            if (takeRequired)
            {
                Player.Items.RemoveItem(ItemRequired.id, 1, ViewGameObject, StatisticTag.FERTILE_SOIL);
            }
            // The required item and a life are spent before any animation starts, so the result
            // stands while the animation is still running.
            CollectLivesChange();

            EntityCollectable.OnCollected.Execute(this);
            
            // An object with no lives left is marked temporary.
            if (Lives <= 0)
                IsTemporary = true;

            if(OnCollectAnimation != null)
            {
                IEnumerator anim = OnCollectAnimation(this);
                if (anim != null)
                {
                    // With an animation, the effects play after it finishes, and true is returned
                    // right away.
                    Player.StartCoroutine(CompleteCollection(anim, delegate
                    {
                        DoCollect(stack);
                    }));
                    return true;
                }
            }
            return DoCollect(stack);
        }

        bool DoCollect(PlayerItems.EffectStack _stack)
        {
            // Buffered effects are re-anchored to this object's view before they play.
            foreach (var t in _stack.Stack)
                t.Object = ViewGameObject;
            Player.Items.EffectDelayExecute(_stack);

            if (Lives <= 0)
            {
                if (ViewGameObject != null)
                {
                    // The entity is destroyed but its view is kept; the view scales from its
                    // current size through 1 and 1.1 down to 0 over 0.8 seconds and is then
                    // removed.
                    Destroy(false, false);
                    TweenScaleMulti.Begin(ViewGameObject, 0.8f, ViewObjectTransform.localScale,
                        new Vector3(1f, 1f, 1f),
                        new Vector3(1.1f, 1.1f, 1.1f),
                        new Vector3(0f, 0f, 0f));
                    UnityEngine.Object.Destroy(ViewGameObject, 0.8f);
                }
            }

            return true;
        }

        IEnumerator CompleteCollection(IEnumerator _anim, Action _onComplete)
        {
            CurrentAnimation = Player.StartCoroutine(_anim);
            yield return CurrentAnimation;
            CurrentAnimation = null;
            _onComplete();
        }

        protected virtual void CollectLivesChange()
        {
            // Lives never drop below zero, so the byte cannot wrap around to 255.
            if (Lives > 0) Lives--;
        }

        public override JsonObject Serialize()
        {
            JsonObject result = base.Serialize();
            result.Add("lv", Lives);
            return result;
        }

        public override void Deserialize(JsonObject _data)
        {
            base.Deserialize(_data);
            // Saved data without "lv" starts the object at full lives.
            Lives = JSONHelper.Get(_data, "lv", LivesMax);
        }
    }
}
