using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// One shop pack of an entity type: from `level` on, up to maxSelfCount copies (-1: no cap)
    /// cost `price` of the item itemId (coins when unset). FinalizePrice, when not empty, is paid
    /// to open the finished construction.
    /// </summary>
    [Serializable]
    public class EntityBuildData
    {
        public int level;
        public int maxSelfCount = -1;
        [SerializeField]
        private int itemId = -1;
        public int price;
        public int PopulationRequired;
        public int buildTime;
        public int buildReward;
        public List<Item> FinalizePrice = new List<Item>();

        public ItemData itemType
        {
            get { return itemId >= 0 ? ItemDatabase.instance[itemId] : ItemDatabase.instance.basicCurrency; }
            set { itemId = value != null ? value.id : -1; }
        }

        /// <summary>
        /// The price as an item.
        /// </summary>
        public Item Item
        {
            get { return new Item(itemType, price); }
        }
    }
}
