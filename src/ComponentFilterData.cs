/*
 * Data class that pairs the filter component with its settings and adds nothing of its own.
 */
using Mimenia.SDK.Entities;

public class ComponentFilterData : ComponentDataBase<ComponentFilter, ComponentFilterSettings>
{
}
