namespace Mimenia.SDK.Bonuses
{
    /// <summary>
    /// What a bonus gives.
    /// </summary>
    public enum BonusType
    {
        Coins,
        Gems,
        Experience,
        Item
    }
}
