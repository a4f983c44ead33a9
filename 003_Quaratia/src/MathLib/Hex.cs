/*
 * Parses a string of hexadecimal digit pairs into bytes: GetBytes walks the pairs, GetByte joins a
 * pair as high and low nibble, and GetCharVal maps one character of 0-9, A-F or a-f to 0-15,
 * throwing ArgumentException for anything else.
 */
using System;

namespace Quaratia.MathLib
{
    public static class Hex
    {
        public static byte[] GetBytes(string hex)
        {
            // The array has Length / 2 entries, so a trailing unpaired character is ignored; byte
            // i comes from characters 2i and 2i+1.
            var ret = new byte[hex.Length / 2];
            for (var i = 0; i < ret.Length; i++)
            {
                var dblIndex = (i << 1);
                ret[i] = GetByte(hex[dblIndex], hex[dblIndex + 1]);
            }
            return ret;
        }

        private static byte GetByte(char first, char second)
        {
            // The first character is the high nibble: "1F" gives (1 << 4) | 15 = 31.
            return (byte)((GetCharVal(first) << 4) | GetCharVal(second));
        }

        private static int GetCharVal(char hex)
        {
            int diff; 
            var casted = (short)hex;

            // '0' - '9' ?
            if ((diff = casted - 48) >= 0 && diff <= 9)
                return diff;

            // 'A' - 'F' ?
            if ((diff = casted - 65) >= 0 && diff <= 5)
                return 10 + diff;

            // 'a' - 'f' ?
            if ((diff = casted - 97) >= 0 && diff <= 5)
                return 10 + diff;

            throw new ArgumentException("non hex character encountered");
        }
    }
}
