namespace Mimenia.SDK.Units
{
    /// <summary>
    /// The kinds of units moving on the map.
    /// </summary>
    public enum UnitKind
    {
        Citizen,
        Car,
        Animal
    }
}
