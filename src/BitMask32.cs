using UnityEngine;

//
// A 32 bit mask of flags and small packed values, used by the saved progress masks.
//

public struct BitMask32
{
	public int mask;

	public static BitMask32 Empty {
		get { return new BitMask32(); }
	}
	
	public bool GetBit(int index)
	{
		return (mask & (1 << index)) != 0;
	}
	
	public void SetBit(int index, bool value)
	{
		if (value) {
			mask |= 1 << index;
		} else {
			mask &= ~(1 << index);
		}
	}
	
	// stores value in bits startIndex to endIndex inclusive; higher bits of value are dropped
	public void Pack(int startIndex, int endIndex, int value)
	{
		int field = FieldMask(startIndex, endIndex);
		mask = (mask & ~field) | ((value << startIndex) & field);
	}
	
	public int Unpack(int startIndex, int endIndex)
	{
		return (int)((uint)(mask & FieldMask(startIndex, endIndex)) >> startIndex);
	}
	
	private static int FieldMask(int startIndex, int endIndex)
	{
		int width = endIndex - startIndex + 1;
		uint bits = width >= 32 ? uint.MaxValue : (1u << width) - 1;
		return (int)(bits << startIndex);
	}
}
