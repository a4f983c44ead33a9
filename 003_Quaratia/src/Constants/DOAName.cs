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
        DETERMINED = StylePropFunctions.DOA_NAME_DETERMINED,

        /// <summary>
        /// Internal use.
        /// </summary>
        OVERRIDDEN = StylePropFunctions.DOA_NAME_OVERRIDDEN,

        /// <summary>
        /// Internal use.
        /// </summary>
        NAME = StylePropFunctions.DOA_NAME_NAME
    }
}
