namespace Quaratia.Utils
{
    /// <summary>
    /// Internal use
    /// </summary>
    public enum OverridableAction
    {
        /// <summary>
        /// Overrides, it will disallow the Disable and Enable functions to function.
        /// </summary>
        Override,

        /// <summary>
        /// Disables, only works when Reset is not also flagged.
        /// </summary>
        Disable,

        /// <summary>
        /// Enables, only works when Reset is not also flagged.
        /// </summary>
        Enable,

        /// <summary>
        /// Resets either Override, Disable or Enable. Mutually exclusive with the other options.
        /// </summary>
        Reset,

        /// <summary>
        /// Given no documented rule; its value is four, the next after Reset.
        /// </summary>
        HardReset
    }
}
