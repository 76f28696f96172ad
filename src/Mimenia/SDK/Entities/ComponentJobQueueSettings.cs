using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Recipes of an entity type and its queue: QueueSlots slots from the start (0 means a single
    /// job without a queue), then one more slot for each price in SlotPrices, in gems.
    /// </summary>
    public class ComponentJobQueueSettings : ComponentSettingsBase
    {
        public List<ItemCraftData> RecipeList = new List<ItemCraftData>();
        public Sprite CollectorImage;
        public int QueueSlots;
        public List<int> SlotPrices = new List<int>();

        public bool GotRecipe(int _itemId)
        {
            return GetRecipe(_itemId) != null;
        }

        public bool GotRecipe(ItemData _item)
        {
            return _item != null && GotRecipe(_item.id);
        }

        public ItemCraftData GetRecipe(int _itemId)
        {
            return RecipeList.Find(t => t != null && t.Item != null && t.Item.id == _itemId);
        }

        public ItemCraftData GetRecipe(ItemData _item)
        {
            return _item != null ? GetRecipe(_item.id) : null;
        }
    }
}
