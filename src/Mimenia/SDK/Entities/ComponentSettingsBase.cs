using System;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Settings asset of a component; an entity type carries one per component it uses.
    /// </summary>
    public class ComponentSettingsBase : ScriptableObject, iComponentSettings
    {
    }

    /// <summary>
    /// Marks a settings field that holds one value for the whole category rather than per entity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SettingCategoryGlobalAttribute : Attribute
    {
    }
}
