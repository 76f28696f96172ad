using System;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Marks an entity behaviour that hides the entities standing in its area.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HideEntitiesAttribute : Attribute
    {
    }
}
