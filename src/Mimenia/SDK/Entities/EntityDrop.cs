namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Output of a finished job waiting to be claimed: Count of the item ID.
    /// </summary>
    public class EntityDrop
    {
        public readonly int ID;
        public int Count;

        public EntityDrop(int _id, int _count)
        {
            ID = _id;
            Count = _count;
        }

        public EntityDrop(ItemCraftData _recipe)
            : this(_recipe.Item.id, (int) _recipe.Item.Count)
        {
        }

        public EntityDrop(EntityJob _job)
            : this(_job.ItemId, _job.Count)
        {
        }

        public ItemData AsItem
        {
            get { return ItemDatabase.instance[ID]; }
        }
    }
}
