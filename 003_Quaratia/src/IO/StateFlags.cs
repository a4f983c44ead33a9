namespace Quaratia.IO
{
    using System;

    [Flags]
    public enum StateFlags : uint
    {
        /// <summary>
        /// Single-bit values, so several states can be combined and tested with bitwise operators.
        /// </summary>
        WritingObject = 0b_0000_0001,
        WritingArray = 0b_0000_0010,
        ExpectingValue = 0b_0000_0100,
        IsFirst = 0b_0000_1000,
    }
}
