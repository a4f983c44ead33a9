namespace Quaratia.Constants
{
    /// <summary>
    /// Used internally. There is no use case for customers, to use the override option provided.
    /// </summary>
    public enum BoolOverride
    {
        /// <summary>
        /// No need to override.
        /// </summary>
        IGNORE,

        /// <summary>
        /// Override, property value is true.
        /// </summary>

        TRUE,

        /// <summary>
        /// Override, property value is false.
        /// </summary>
        FALSE
    }
}
