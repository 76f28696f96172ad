/*
 * Keeps a displayed number chasing the player's count of one item. Init subscribes to the player's
 * item updates and snaps to the current count. Each update for this item sets a new target and a
 * speed, and Update moves the shown value at that speed until it arrives. Finish snaps, redraws
 * and raises the static OnAnimationEnd.
 */
using System;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// Shows the current player's count of one item (experience by default) and runs the number
    /// to each new count; OnAnimationEnd tells when the shown count has caught up. Not shown, it
    /// catches up at once.
    /// </summary>
    public class UIItemCountSlider : MonoBehaviour
    {
        public static event Action<Item> OnAnimationEnd;

        [Tooltip("Предмет; -1 - опыт")]
        public int ItemId = -1;
        public float AnimationTime = 1f;

        [SerializeField]
        private Text countText;

        private PlayerItems items;
        private float shown;
        private int target;
        private float speed;
        private bool animating;

        private int Id
        {
            get { return ItemId >= 0 ? ItemId : ItemDatabase.instance.expId; }
        }

        public void Init()
        {
            // Drops the subscription to the previous player's items, so calling Init again does
            // not add the handler twice.
            if (items != null) items.ItemsUpdatedEvent -= OnItemsUpdated;
            items = Player.Current.Items;
            items.ItemsUpdatedEvent += OnItemsUpdated;
            target = items.ItemCount(Id);
            shown = target;
            animating = false;
            Show();
        }

        private void OnDestroy()
        {
            if (items != null) items.ItemsUpdatedEvent -= OnItemsUpdated;
        }

        private void OnItemsUpdated(int _id, int _count, StatisticTag _tag)
        {
            if (_id != Id) return;
            target = items.ItemCount(Id);
            // The speed is fixed per update so the whole gap closes in AnimationTime. Going from
            // 100 to 250 with an AnimationTime of 1 runs at 150 per second, and the 0.01 floor
            // keeps a zero time from dividing by zero.
            speed = Mathf.Abs(target - shown) / Mathf.Max(AnimationTime, 0.01f);
            animating = true;
            if (!isActiveAndEnabled) Finish();
        }

        private void Update()
        {
            if (!animating) return;
            shown = Mathf.MoveTowards(shown, target, speed * Time.deltaTime);
            if (Mathf.Approximately(shown, target)) Finish();
            else Show();
        }

        private void OnDisable()
        {
            if (animating) Finish();
        }

        private void Finish()
        {
            shown = target;
            animating = false;
            Show();
            if (OnAnimationEnd != null) OnAnimationEnd(new Item(Id, target));
        }

        private void Show()
        {
            countText.text = Mathf.RoundToInt(shown).ToString();
        }
    }
}
