using System.Collections.Generic;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// What a claim of drops gave the player and what stayed in the drop list.
    /// </summary>
    public class ItemClaimResult
    {
        public readonly List<Item> Claimed = new List<Item>();
        public readonly List<Item> Rejected = new List<Item>();

        public bool Success
        {
            get { return Claimed.Count > 0 && Rejected.Count == 0; }
        }
    }
}
