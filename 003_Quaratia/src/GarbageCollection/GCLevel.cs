namespace Quaratia.GarbageCollection
{
    /// <summary>
    /// Used internally. 
    /// </summary>
    public enum GCLevel
    {
        /// <summary>
        /// Internal use.
        /// </summary>
        VeryLight=1,
        /// <summary>
        /// Internal use.
        /// </summary>
        Light=10,
        /// <summary>
        /// Internal use.
        /// </summary>
        Normal =50,
        /// <summary>
        /// Internal use.
        /// </summary>
        Aggresive =100
    }
}
