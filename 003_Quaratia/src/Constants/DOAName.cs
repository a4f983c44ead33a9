using System;

namespace Quaratia.Constants
{
    /// <summary>
    /// Used internally.
    /// </summary>
    [Flags]
    public enum DOAName
    {
        /// <summary>
        /// Internal use.
        /// </summary>
        DETERMINED = int.MinValue,

        /// <summary>
        /// Internal use.
        /// </summary>
        OVERRIDDEN = 1073741824,

        /// <summary>
        /// Internal use.
        /// </summary>
        NAME = 268435455   // 2^28 - 1
    }
}
