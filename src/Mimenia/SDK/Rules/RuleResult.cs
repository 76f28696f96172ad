namespace Mimenia.SDK.Rules
{
    /// <summary>
    /// The answer of a game rule check.
    /// </summary>
    public enum RuleResult
    {
        Allowed,
        Denied
    }
}
