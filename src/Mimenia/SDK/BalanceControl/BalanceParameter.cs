namespace Mimenia.SDK.BalanceControl
{
    /// <summary>
    /// The groups of game balance values that can be tuned.
    /// </summary>
    public enum BalanceParameter
    {
        Prices,
        Rewards,
        Timers
    }
}
