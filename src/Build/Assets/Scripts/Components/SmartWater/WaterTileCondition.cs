/*
 * Packs eight neighbour flags into one byte and unpacks them again, with array index 0 in the
 * highest bit.
 */
using UnityEngine;

public class WaterTileCondition : MonoBehaviour
{
	//                           topLeft, left, bottomLeft, bottom, bottomRight, right, topRight, top
    public bool[] condition = new bool[8];

	public byte ConvertToByte()
	{
		return Convert8BoolsArrayToByte(condition);
	}
	
	public static byte Convert8BoolsArrayToByte(bool[] source)
	{
	    byte result = 0;
		// This assumes the array never contains more than 8 elements!
		if(source != null && source.Length == 8)
		{
	    	for (int i = 0; i < 8; i++)
	        {
	            if (source[i])
	            {
					// Index 0 maps to bit 7, so flags set only at indices 0 and 7 give 129; an
					// array of any other length yields 0.
					result |= (byte)(1 << (7-i));
	            }
	        }
		}
	    return result;
	}
	
	public static bool[] ConvertByteToBoolArray(byte b)
    {
        bool[] result = new bool[8];
		
        for (int i = 0; i < 8; i++)
        {
            result[i] = (b & (1 << i)) == 0 ? false : true;
        }
        // Reversing moves bit 7 to index 0, matching the packing order.
        System.Array.Reverse(result);
        return result;
    }
}
