/*
 * Converts between integers and digit strings in any base up to 62, using one of four 62-character
 * alphabets chosen by Ordering, where a character's index in the alphabet is its digit value.
 * ToLong reads digits right to left with a growing place value, while FromULong peels off
 * remainders and prepends them. FromInt, FromGuid and SixCharsFromGuid all route through
 * FromULong, and GetRandomString draws characters from the default alphabet.
 */
using System;
using System.Text;

namespace Quaratia.MathLib
{
    public static class BaseN
    {
        //this class converts numbers to and from strings in bases up to 62

        private static readonly char[] NUMBERS_UPPER_LOWER_CHAR_LIST = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray();

        private static readonly char[] NUMBERS_LOWER_UPPER_CHAR_LIST = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();

        private static readonly char[] UPPER_LOWER_NUMBERS_CHAR_LIST = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".ToCharArray();

        private static readonly char[] LOWER_UPPER_NUMBERS_CHAR_LIST = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".ToCharArray();

        public enum Ordering {NumbersUpperLower, NumbersLowerUpper, UpperLowerNumbers, LowerUpperNumbers};


        /// <summary>
        /// Maps an Ordering to its shared alphabet array; a value outside the four named members
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static char[] GetCharList(Ordering order)
        { 
            switch (order) 
            {
                case Ordering.NumbersUpperLower: return NUMBERS_UPPER_LOWER_CHAR_LIST;
                case Ordering.NumbersLowerUpper: return NUMBERS_LOWER_UPPER_CHAR_LIST;
                case Ordering.UpperLowerNumbers: return UPPER_LOWER_NUMBERS_CHAR_LIST;
                case Ordering.LowerUpperNumbers: return LOWER_UPPER_NUMBERS_CHAR_LIST;
                default: throw new ArgumentOutOfRangeException("order");
            }
        }

        /// <summary>
        /// Walks from the last character to the first, adding each character's alphabet index times
        /// the current place value, then multiplying the place value by the base. Example in base
        /// 36: "1Z" gives 35*1 + 1*36 = 71. An empty string returns 0.
        /// </summary>
        public static long ToLong(string inputString, int baseNumber, Ordering order = Ordering.NumbersUpperLower)
        {
            long result = 0;
            long multiplier = 1;

            char[] charList = GetCharList(order);

            for (var i = inputString.Length - 1; i >= 0; i--)
            {
                result += Array.IndexOf(charList, inputString[i]) * multiplier;
                multiplier *= baseNumber;
            }
            return result;
        }

        /// <summary>
        /// The int is cast to ulong, so a negative value is sign-extended: -1 encodes as the digits
        /// of 2^64-1, with no minus sign.
        /// </summary>
        public static string FromInt(int inputNumber, uint baseNumber, Ordering order = Ordering.NumbersUpperLower) 
        { 
            return FromULong((ulong)inputNumber, baseNumber, order);
        }

        public static string FromULong(ulong inputNumber, uint baseNumber, Ordering order = Ordering.NumbersUpperLower) 
        {
            char[] charList = GetCharList(order);

            // Zero needs its own case because the loop below would produce an empty string for it.
            if (inputNumber == 0) 
                return "" + charList[0];

            var result = new StringBuilder();

            while (inputNumber != 0) 
            {
                // Each remainder is the next lowest digit, so it goes in at the front. Tracing 71
                // in base 36: 71 % 36 = 35 gives 'Z' and 71 / 36 = 1, then 1 gives '1', so the
                // result is "1Z".
                result.Insert(0, charList[(uint)(inputNumber % baseNumber)]);
                inputNumber /= baseNumber;
            }
            
            return result.ToString();
        }

        public static string FromGuid(Guid guid, uint baseNumber)
        { 
            byte[] bytes = guid.ToByteArray();

            // The 16 GUID bytes are split into two 8-byte halves that are encoded separately and
            // concatenated; neither half is padded, so the output length varies.
            return FromULong(BitConverter.ToUInt64(bytes, 0), baseNumber) + FromULong(BitConverter.ToUInt64(bytes, 8), baseNumber);
        }
        
        public static string SixCharsFromGuid(Guid guid, uint baseNumber)
        { 
            // Lowercases the whole encoding and keeps its last six characters; Substring throws if
            // the encoding is shorter than six.
            var str = FromGuid(guid, baseNumber).ToLower();
            return str.Substring(str.Length - 6);
        }

        public static string GetRandomString(int length)
        { 
            var charList = NUMBERS_UPPER_LOWER_CHAR_LIST;
            var sb = new StringBuilder(length);
            // Each character comes from a non-negative Random.Next value modulo 62.
            var rng = new Random();

            for (var i = 0; i < length; i++)
                sb.Append(charList[(rng.Next() % charList.Length)]);

            return sb.ToString();
        }
    }
}
