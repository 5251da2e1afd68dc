namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// Static helpers for splitting and joining integer halves. Sizes are in bits.
    /// </summary>
    public sealed class BitHelpers
    {
        /// <summary>
        /// Bit offsets.
        /// </summary>
        public const int BIT_SIZE_BYTE = 0x08;
        public const int BIT_SIZE_SHORT = 0x10;
        public const int BIT_SIZE_INT = 0x20;
        public const int BIT_SIZE_LONG = 0x40;

        /// <summary>
        /// Gets the hi-order word from a double word.
        /// </summary>
        /// <param name="pDWord">Double word used as source.</param>
        /// <returns>Hi-Order word.</returns>
        public static int HiDword(long pDWord)
        {
            // The cast to ulong before shifting pulls in zeros even for negative input.
            // 0x1234567800000000 gives 0x12345678.
            return (int)(((ulong)pDWord >> BIT_SIZE_INT) & 0xffffffff);
        }

        /// <summary>
        /// Gets the low-order word from a double word.
        /// </summary>
        /// <param name="pDWord">dword used as source.</param>
        /// <returns>Lo-Order word.</returns>
        public static int LoDword(long pDWord)
        {
            // The uint mask widens to long and keeps the low 32 bits. The int cast reinterprets
            // them, so 0xFFFFFFFF gives -1.
            return (int)(pDWord & (uint)0xffffffff);
        }

        /// <summary>
        /// Gets the high-order word from a double word.
        /// </summary>
        /// <param name="pDWord">word used as source.</param>
        /// <returns>Hi-Order word.</returns>
        public static short HiWord(int pDWord)
        {
            // The shift is arithmetic on negative input; the mask strips the copied sign bits.
            // 0x12345678 gives 0x1234.
            return (short)((pDWord >> BIT_SIZE_SHORT) & 0xffff);
        }

        /// <summary>
        /// Gets the low-order word from a double word.
        /// </summary>
        /// <param name="pDWord">dword used as source.</param>
        /// <returns>Lo-Order word.</returns>
        public static short LoWord(int pDWord)
        {
            // The cast keeps the low 16 bits: 0x12345678 gives 0x5678.
            return (short)pDWord;
        }

        /// <summary>
        /// Gets the high-order byte from a word.
        /// </summary>
        /// <param name="pWord">word used as source.</param>
        /// <returns>Hi-Order byte.</returns>
        public static byte HiByte(short pWord)
        {
            // The short is promoted to int before shifting. 0x1234 gives 0x12.
            return (byte)((pWord >> BIT_SIZE_BYTE) & 0xff);
        }

        /// <summary>
        /// Gets the low-order byte from a word.
        /// </summary>
        /// <param name="pWord">word used as source.</param>
        /// <returns>Lo-Order byte.</returns>
        public static byte LoByte(short pWord)
        {
            return (byte)pWord;
        }

        /// <summary>
        /// Make a long value from two double longs.
        /// </summary>
        /// <param name="pValueLow">Value to use as low.</param>
        /// <param name="pValueHigh">Value to use as high.</param>
        /// <returns>Double long word.</returns>
        public static ulong MakeLong(uint pValueLow, uint pValueHigh)
        {
            // The early return gives the same value as the general formula when the high part is
            // zero.
            if (pValueHigh == 0)
            {
                return pValueLow;
            }

            // The high part is widened before the shift. MakeLong(1, 2) gives 0x0000000200000001.
            return (ulong)(pValueLow | ((ulong)pValueHigh << BIT_SIZE_INT));
        }

        /// <summary>
        /// Make a double word from two words.
        /// </summary>
        /// <param name="pValueLow">Value to use as low.</param>
        /// <param name="pValueHigh">Value to use as high.</param>
        /// <returns>Double word.</returns>
        public static uint MakeDword(ushort pValueLow, ushort pValueHigh)
        {
            if (pValueHigh == 0)
            {
                return pValueLow;
            }

            // MakeDword(0x5678, 0x1234) gives 0x12345678.
            return (uint)(pValueLow | ((uint)pValueHigh << BIT_SIZE_SHORT));
        }

        /// <summary>
        /// Make a word from low and high values of the specified size in bits.
        /// </summary>
        /// <param name="pValueLow">Value to use as low.</param>
        /// <param name="pValueHigh">Value to use as high.</param>
        /// <returns>Double word.</returns>
        public static short MakeWord(byte pValueLow, byte pValueHigh)
        {
            if (pValueHigh == 0)
            {
                return pValueLow;
            }
            else
            {
                int actualBitSize = SizeOf(pValueHigh);
                int shiftOffset = BIT_SIZE_BYTE;
                int shiftedHigh = pValueHigh << shiftOffset;
                // A high byte of 0x80 or more makes the result negative. MakeWord(0x00, 0x80)
                // gives -32768.
                return (short)(pValueLow | shiftedHigh);
            }
        }

        /// <summary>
        /// Get the bit size of at least the 8 bit width values.
        /// </summary>
        /// <param name="pInput">Byte to size.</param>
        /// <returns>The actual bit size of the value.</returns>
        public static int SizeOf(byte pInput)
        {
            // Returns the 1-based position of the highest set bit: 0 gives 0, 1 gives 1, and 0x80
            // or more gives 8.
            int bitCount = 0;

            if (pInput == 0)
            {
                bitCount = 0;
            }
            else if (pInput == 1)
            {
                bitCount = 1;
            }
            else if (pInput >= 0x80)
            {
                bitCount = 8;
            }
            else
            {
                int counter = 0;
                // Tests masks 64 down to 2. Every value from 2 to 0x7F has one of these bits set,
                // so the loop always finds one. For 0x05 the first hit is mask 4, at bitsLeft 3,
                // giving 3.
                for (int bitsLeft = 7; bitsLeft > 1; bitsLeft--)
                {
                    counter = 1 << (bitsLeft - 1);
                    if ((pInput & counter) == counter)
                    {
                        bitCount = bitsLeft;
                        break;
                    }
                }
            }

            return bitCount;
        }
    }
}
