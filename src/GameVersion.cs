/*
 * Holds a Major.Minor version parsed from text split on dots or commas. Ordering compares integer
 * parts, Major first, then Minor, while a separate operator compares the version loosely with a
 * float.
 */
using System;
using UnityEngine;

[Serializable]
public struct GameVersion
{
    public int Major;
    public int Minor;

    public GameVersion(int _major, int _minor)
    {
        Major = _major;
        Minor = _minor;
    }

    /// <summary>
    /// int.Parse throws on a non-numeric part; "1,3" gives Major 1, Minor 3.
    /// </summary>
    public GameVersion(string _line)
    {
        string[] ver = _line.Split('.', ',');
        Major = int.Parse(ver.Get(0, "1"));
        Minor = int.Parse(ver.Get(1, "0"));
    }

    private static GameVersion _current;

    public static GameVersion Current
    {
        get
        {
            return _current;
        }
    }

    public override string ToString()
    {
        return Major + "." + Minor;
    }

    public static bool operator ==(GameVersion _ver, float _number)
    {
        // Minor becomes a decimal fraction by dividing by 10 to the power of its digit count:
        // Minor 15 gives 0.15, so version 2.15 equals 2.15f within 0.001.
        float fraction = _ver.Minor <= 0 ? 0f : _ver.Minor / Mathf.Pow(10f, Mathf.Floor(Mathf.Log10(_ver.Minor) + 1));
        return Math.Abs(_ver.Major + fraction - _number) < 0.001;
    }

    public static bool operator !=(GameVersion _ver, float _number)
    {
        return !(_ver == _number);
    }

    public override bool Equals(object obj)
    {
        if (obj is GameVersion)
        {
            return this == (GameVersion) obj;
        }
        
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static bool operator ==(GameVersion _lhs, GameVersion _rhs)
    {
        return _lhs.Major == _rhs.Major && _lhs.Minor == _rhs.Minor;
    }

    public static bool operator !=(GameVersion _lhs, GameVersion _rhs)
    {
        return !(_lhs == _rhs);
    }
    
    public static bool operator >=(GameVersion _lhs, GameVersion _rhs)
    {
        return _lhs > _rhs || _lhs == _rhs;
    }
    
    public static bool operator <=(GameVersion _lhs, GameVersion _rhs)
    {
        return _lhs < _rhs || _lhs == _rhs;
    }

    public static bool operator >(GameVersion _lhs, GameVersion _rhs)
    {
        // Integer comparison means 1.10 > 1.9, since 10 > 9, even though the float operator treats
        // 1.10 as 1.1.
        return _rhs.Major == _lhs.Major && _lhs.Minor > _rhs.Minor || _lhs.Major > _rhs.Major;
    }

    public static bool operator <(GameVersion _lhs, GameVersion _rhs)
    {
        return _rhs > _lhs;
    }
}
