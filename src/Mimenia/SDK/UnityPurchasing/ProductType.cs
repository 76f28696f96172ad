namespace Mimenia.SDK.UnityPurchasing
{
    /// <summary>
    /// The kinds of store products.
    /// </summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
