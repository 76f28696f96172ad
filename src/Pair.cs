/*
 * Serializable pair containers sharing an empty _Pair base: a generic pair, a float pair that
 * draws a random value between its ends, and an int pair that defaults to zeros.
 */
using System;
using UnityEngine;

public class _Pair
{

}

[Serializable]
public class Pair<T> : _Pair
{
    public T Left;
    public T Right;
    
    public Pair(T _left, T _right)
    {
        Left = _left;
        Right = _right;
    }
}

[Serializable]
public class FloatPair : _Pair
{
    public float Left;
    public float Right;
	
    public FloatPair(float _left, float _right)
    {
        Left = _left;
        Right = _right;
    }

    public float Random()
    {
        // Unity's float Range includes both Left and Right.
        return UnityEngine.Random.Range(Left, Right);
    }
}

[Serializable]
public class IntPair : _Pair
{
    public int Left;
    public int Right;

    public IntPair()
    {
        Left = 0;
        Right = 0;
    }

    public IntPair(int _left, int _right)
    {
        Left = _left;
        Right = _right;
    }
}
