using Mimenia.SDK.Tools;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// One job of a job queue: it runs Length seconds once it becomes the current job and then
    /// leaves Count of its item as a drop. A job without an item (ItemId -1) is a plain timer.
    /// </summary>
    public class EntityJob
    {
        public readonly int ItemId;
        public readonly int Count;
        public readonly int Length;

        /// <summary>
        /// Clocks.time at which the job ends; set when the job starts.
        /// </summary>
        public long EndTime { get; internal set; }
        public bool IsStarted { get; internal set; }

        public EntityJob(int _length, int _itemId = -1, int _count = 0)
        {
            Length = _length < 0 ? 0 : _length;
            ItemId = _itemId;
            Count = _count;
        }

        public EntityJob(ItemCraftData _recipe)
            // A recipe without an item (a repair paid in coins) is a job of its length only: it leaves no drop,
            // so the repair is done when it ends (the railway's first train comes then, EntityExportParts.DidRepaired).
            : this(_recipe.Time, _recipe.Item != null ? _recipe.Item.id : -1, _recipe.Item != null ? (int) _recipe.Item.Count : 0)
        {
        }

        public bool HasItem
        {
            get { return ItemId >= 0 && Count > 0; }
        }

        public ItemData AsItem
        {
            get { return ItemId >= 0 ? ItemDatabase.instance[ItemId] : null; }
        }

        /// <summary>
        /// Seconds left: the whole length while waiting in the queue, 0 once the end is reached.
        /// </summary>
        public int Timer
        {
            get
            {
                if (!IsStarted)
                    return Length;
                long left = EndTime - Clocks.time;
                return left > 0 ? (int) left : 0;
            }
        }

        internal void Begin(long _time)
        {
            IsStarted = true;
            EndTime = _time + Length;
        }
    }
}
