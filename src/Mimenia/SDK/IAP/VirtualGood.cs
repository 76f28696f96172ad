using System;

namespace Mimenia.SDK.IAP
{
    /// <summary>
    /// A bank bundle sold in the store: an amount of one currency item for real money.
    /// </summary>
    [Serializable]
    public class VirtualGood
    {
        /// <summary>
        /// The store's product id.
        /// </summary>
        public string tag;
        /// <summary>
        /// The price as a number, for comparing bundles; price is the text shown.
        /// </summary>
        public float _price;
        public string price;
        public int amount;
        /// <summary>
        /// The currency item the bundle gives.
        /// </summary>
        public int id;
        /// <summary>
        /// The bank tab: "coins" or "gems".
        /// </summary>
        public string page;
        /// <summary>
        /// The index of the badge shown on the bundle, 0 for none.
        /// </summary>
        public int showBanner;

        /// <summary>
        /// Bundles are the same product when their store ids match.
        /// </summary>
        public override bool Equals(object _other)
        {
            VirtualGood other = _other as VirtualGood;
            return other != null && other.tag == tag;
        }

        public override int GetHashCode()
        {
            return tag != null ? tag.GetHashCode() : 0;
        }
    }
}
