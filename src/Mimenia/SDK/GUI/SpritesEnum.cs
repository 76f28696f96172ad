namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// The small price and requirement icons of the shop (ShopWindow.GetPriceSprite).
    /// </summary>
    public enum SpritesEnum
    {
        People,
        Timer,
        MaxPeople
    }
}
