using System;

namespace Mimenia.SDK.DependenceInjection
{
    /// <summary>
    /// Marks a field that is filled with a shared service instead of being set by hand.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
    }
}
