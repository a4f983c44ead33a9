using System;
using System.Collections.Generic;
using System.IO;

namespace Quaratia.IO
{
    public interface IArchiveReader
    {
        /// <summary>
        /// Close the reader.
        /// </summary>
        void Close(bool retainStream);

        /// <summary>
        /// Gets the part by key.
        /// </summary>
        Stream GetPart(MultiStoreKey key);

        /// <summary>
        /// Gets the part by path.
        /// </summary>
        Stream GetPart(params string[] path);

        /// <summary>
        /// Gets the keys of all packages.
        /// </summary>
        List<MultiStoreKey> GetParts(Guid pkgId);
    }
}
