using System;
using UnityEngine;

/// <summary>
/// отображение в упакованном ushort выделенного диапазона бит
/// таким образом можно упаковывать несколько значений в одно, например раскладка стека в один ushort
/// </summary>
public struct PackedLayoutPosition_USHORT
{
	/// <summary> Максимальное значение которое можно вписать </summary>
	private readonly int maxValue;
	/// <summary> Порядок (кол-во сдвигов), с которого начинаются биты для записи </summary>
	private readonly byte bitOffset;

	/// <summary> Маска для выделения бит </summary>
	private readonly ushort maskSelect;

	/// <summary>
	/// A field of _bitSize bits starting at _bitOffset. For example, size 3 and offset 4 give
	/// maxValue 7 and mask 0x0070.
	/// </summary>
	public PackedLayoutPosition_USHORT(byte _bitSize, byte _bitOffset)
	{
		this.maxValue = (1 << _bitSize) - 1;
		this.bitOffset = _bitOffset;
		this.maskSelect = (ushort)((~(0xffff << _bitSize)) << bitOffset);
	}
	public ushort Set(ushort _pack, ushort _value)
	{
		if (_value > maxValue)
			throw new ArgumentOutOfRangeException("_value", "Maximum value is " + maxValue);
		// Clears the field first, so the old bits do not mix with the new value; the range check
		// has already kept the value within the field.
		return (ushort)((_pack & ~maskSelect) | (_value << bitOffset));
	}
	public ushort Set(ushort _pack, bool _value)
	{
		return Set(_pack, (ushort)(_value ? 1 : 0));
	}

	public ushort Get(ushort _pack)
	{
		return (ushort)((_pack & maskSelect) >> bitOffset);
	}

	/// <summary>
	/// True when the two packs hold the same value in this field, whatever the other bits are.
	/// </summary>
	public bool Compare(ushort _pack1, ushort _pack2)
	{
		return Get(_pack1) == Get(_pack2);
	}

}
public struct PackedLayoutPosition_UINT
{
	/// <summary> Максимальное значение которое можно вписать </summary>
	private readonly int maxValue;
	/// <summary> Порядок (кол-во сдвигов), с которого начинаются биты для записи </summary>
	private readonly byte bitOffset;

	/// <summary> Маска для выделения бит </summary>
	private readonly uint maskSelect;

	public PackedLayoutPosition_UINT(byte _bitSize, byte _bitOffset)
	{
		this.maxValue = (1 << _bitSize) - 1;
		this.bitOffset = _bitOffset;
		// Computed in uint so that fields above bit 15 still get a mask.
		this.maskSelect = ~(uint.MaxValue << _bitSize) << bitOffset;
	}
	public uint Set(uint _pack, uint _value)
	{
		if (_value > maxValue)
			throw new ArgumentOutOfRangeException("_value", "Maximum value is " + maxValue);
		return (_pack & ~maskSelect) | (_value << bitOffset);
	}
	public uint Set(uint _pack, bool _value)
	{
		return Set(_pack, (uint)(_value ? 1 : 0));
	}

	public uint Get(uint _pack)
	{
		return (_pack & maskSelect) >> bitOffset;
	}

	public bool Compare(uint _pack1, uint _pack2)
	{
		return Get(_pack1) == Get(_pack2);
	}

}
