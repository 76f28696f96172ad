/*
 * Every method passes its arguments unchanged to the method of the same name in
 * Mimenia.SDK.Extensions and returns that result. Behaviour, including how null or empty input is
 * handled, is therefore that class's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK;

// The SDK extensions that files importing no Mimenia.SDK call; each one hands over to
// Mimenia.SDK.Extensions. Files in the global namespace find these before the imported ones, so a
// call never sees two candidates.
public static class GlobalExtensions
{
    public static void Execute(this Action _action)
    {
        Mimenia.SDK.Extensions.Execute(_action);
    }

    public static bool AddOnce<T>(this ICollection<T> _collection, T _item)
    {
        return Mimenia.SDK.Extensions.AddOnce(_collection, _item);
    }

    public static int CountSafe<T>(this ICollection<T> _collection)
    {
        return Mimenia.SDK.Extensions.CountSafe(_collection);
    }

    public static T GetRandom<T>(this IList<T> _list, T _def = default(T))
    {
        return Mimenia.SDK.Extensions.GetRandom(_list, _def);
    }

    public static IList<T> Shuffle<T>(this IList<T> _list)
    {
        return Mimenia.SDK.Extensions.Shuffle(_list);
    }

    public static T Get<T>(this IList<T> _list, int _index, T _def = default(T))
    {
        return Mimenia.SDK.Extensions.Get(_list, _index, _def);
    }

    public static T First<T>(this IList<T> _list, T _def = default(T))
    {
        return Mimenia.SDK.Extensions.First(_list, _def);
    }

    public static List<T> ToList<T>(this ICollection<T> _collection)
    {
        return Mimenia.SDK.Extensions.ToList(_collection);
    }

    /// <summary>
    /// AchievementManager relies on this to ignore events that belong to a player other than the
    /// current one.
    /// </summary>
    public static bool IsCurrent(this Player _player)
    {
        return Mimenia.SDK.Extensions.IsCurrent(_player);
    }

    public static string Localize(this string _key)
    {
        return Mimenia.SDK.Extensions.Localize(_key);
    }

    /// <summary>
    /// The ref goes through to the SDK method, so any change it makes to the routine reaches the
    /// caller's own variable.
    /// </summary>
    public static void StopCoroutine(this MonoBehaviour _owner, ref Coroutine _routine)
    {
        Mimenia.SDK.Extensions.StopCoroutine(_owner, ref _routine);
    }

    public static Vector3 SetY(this Vector3 _vector, float _y)
    {
        return Mimenia.SDK.Extensions.SetY(_vector, _y);
    }

    public static Vector3 Sign(this Vector3 _vector)
    {
        return Mimenia.SDK.Extensions.Sign(_vector);
    }

    public static Vector3 RandomXZ(this Vector3 _vector, float _min, float _max)
    {
        return Mimenia.SDK.Extensions.RandomXZ(_vector, _min, _max);
    }

    public static Vector3 GetRandomPoint(this Bounds _bounds)
    {
        return Mimenia.SDK.Extensions.GetRandomPoint(_bounds);
    }
}
