namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Category of an entity type; stored as a byte in the data, 0 means none.
    /// </summary>
    public enum EntityCategory : byte
    {
        None = 0,
        House = 1,
        Factory = 2,
        SpechialFactory = 3,
        Farm = 4,
        Business = 5,
        Administration = 6,
        Decoration = 7,
        Road = 8,
        Fence = 9,
        Garbage = 10,
        Clicker = 11,
        Citizen = 12,
        Customer = 13,
        NPC = 14,
        Group = 15,
        CITY = 16,
        BUILDING = 17,
        Building = 18
    }

    /// <summary>
    /// State of an entity, handed to components as a byte. NONE and DEFAULT are the same state.
    /// </summary>
    public enum EntityState : byte
    {
        NONE = 0,
        DEFAULT = NONE,
        IDLE = 1,
        MOVE = 2,
        BROKEN = 3,
        UPGRADE = 4,
        PRODUCE = 5,
        CAN_PRODUCE = 6
    }

    public enum EntityType : byte
    {
        Static,
        Dynamic
    }
}
