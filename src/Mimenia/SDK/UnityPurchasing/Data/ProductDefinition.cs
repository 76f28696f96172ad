using System;

namespace Mimenia.SDK.UnityPurchasing.Data
{
    /// <summary>
    /// A product as the store knows it: its id and kind.
    /// </summary>
    [Serializable]
    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }
}
