/// <summary>
/// Reads and sets single bits in a byte array or an int. Bit index i lives in byte i / 8 at
/// position i % 8, counted from the least significant bit, so index 10 is mask 0x04 of byte 1. The
/// array methods return false for a null array or an index outside 0 to length * 8 - 1. SetBitFlag
/// returns true once the bit is written, and the int reader rejects indices above 31.
/// </summary>
public class BitOperator
{
    public BitOperator()
    {
    }

    public static bool GetBitFlag(byte[] btArray, int iIndex)
    {
        // parameter check
        if (btArray == null)
            return false;
        
        if (iIndex >= btArray.Length * 8 || iIndex < 0)
            return false;
        
        int iByteIndex = iIndex / 8;
        byte btOffset = (byte)(iIndex % 8);        // bit offset in a byte

        byte btFlag = (byte)(1 << btOffset);

        if ((btFlag & btArray[iByteIndex]) == btFlag)
            return true;
        
        return false;
    }

    public static bool GetBitFlag(int nValue, int iIndex)
    {
        if (iIndex > 31)
            return false;

        int nBitValue = 1 << iIndex;

        if ((nBitValue & nValue) == nBitValue)
            return true;

        return false;
    }

    public static bool SetBitFlag(byte[] btArray, int iIndex, bool bFlag)
    {
        // parameter check
        if (btArray == null)
            return false;
        
        if (iIndex >= btArray.Length * 8 || iIndex < 0)
            return false;
        
        int iByteIndex = iIndex / 8;
        
        int iOffset = iIndex % 8;        // bit offset in a byte
        
        byte btFlag = (byte)(1 << iOffset);

        if (bFlag == true)
            btArray[iByteIndex] |= btFlag;
        else
            btArray[iByteIndex] &= (byte)~btFlag;
        
        return true;
    }
} 
