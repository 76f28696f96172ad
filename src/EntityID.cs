/// <summary>
/// Packs an entity's ID and its default flag into one ushort through two static
/// PackedLayoutPosition_USHORT layouts, and unpacks them again. The controller stores packed values
/// as entity IDs and unpacked ones in its free list, so callers convert with GetID and GetValue.
/// The struct holds the unpacked pair, and static helpers read, write or compare one field of a
/// packed value.
/// </summary>
public struct EntityID
{
    public const ushort Max = 65535;

    #region manager interface
    private static PackedLayoutPosition_USHORT _IsDefault = new PackedLayoutPosition_USHORT(1, 0);
    private static PackedLayoutPosition_USHORT _ID = new PackedLayoutPosition_USHORT(15, 1);

    public ushort ID;
    public bool   IsDefault;

    public EntityID(ushort _id, bool _isDefault)
    {
        ID        = _id;
        IsDefault = _isDefault;
    }

    public EntityID(ushort _value)
    {
        ID = GetID(_value);
        IsDefault = GetDefault(_value);
    }

    public static ushort SetID(ushort _value, ushort _type) {
      return _ID.Set(_value, _type);
    }

    public static ushort SetDefault(ushort _value, bool _isDefault) {
      return _IsDefault.Set(_value, _isDefault);
    }

    public static ushort GetID(ushort _value) {
      return _ID.Get(_value);
    }

    public static bool GetDefault(ushort _value) {
      return _IsDefault.Get(_value) > 0;
    }

    public ushort GetValue() {
        return GetValue(ID, IsDefault);
    }

    public static ushort GetValue(ushort _id, bool _isDefault)
    {

        // Starting from 0 means the result holds only what the two Set calls write, so equal pairs
        // pack to equal values.
        ushort value = 0;
        value = _ID.Set(value, _id);
        value = _IsDefault.Set(value, _isDefault);
        return value;
    }

    public static bool IsSameID(ushort _value1, ushort _value2)
    {
        return _ID.Compare(_value1, _value2);
    }

    public static bool IsSameDefault(ushort _value1, ushort _value2)
    {
        return _IsDefault.Compare(_value1, _value2);
    }

    public override string ToString()
    {
        return AsText(this.GetValue());
    }

    public static string AsBinary(ushort _value)
    {
        string bits = string.Empty;

        // Builds the binary digits of _value, most significant first and without leading zeros;
        // the do-while gives "0" for 0. Example: 6 gives "110".
        do
        {
            bits = ((_value & 1) ^ 0) + bits;
            _value = (ushort)(_value >> 1);
        } while (_value > 0);

        return bits;
    }

    public static string AsText(ushort _value)
    {
        return "Packed ID: " + _value + ". ID: " + GetID(_value) + ". IsDefault: " + (GetDefault(_value) ? "true" : "false");
    }
    #endregion
}
