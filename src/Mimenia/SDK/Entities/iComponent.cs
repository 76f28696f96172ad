namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// A component asset shared by every entity that lists it; it makes one data object per entity
    /// and drives the updates of those data objects.
    /// </summary>
    public interface iComponent
    {
        string NameShort();
        string NameFull();
        void Init();
        void Update();
        void ForceUpdate();
        iComponentData MakeData(EntityBase _entity);
    }
}
