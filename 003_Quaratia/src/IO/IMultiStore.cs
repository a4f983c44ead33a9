using System;
using System.IO;

namespace Quaratia.IO
{
    /// <summary>
    /// This interface implemeting the the mechanism which create files to cache a
    /// rp6 package. Currently, File in disk and Memory stream implements this API.
    /// </summary>
    public interface IMultiStore
    {
        /// <summary>
        /// Creates the part.
        /// </summary>
        /// <param name="key">The key of the part.</param>
        /// <param name="writeTime">The time stamp of the newly created entry.</param>
        /// <returns>A writable stream.</returns>
        Stream CreatePart(MultiStoreKey key, DateTime? writeTime = null);
    }
}
