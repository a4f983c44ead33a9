using System.IO;

namespace Quaratia.IO
{
    /// <summary>
    /// A memory stream; ToArray gives the bytes written.
    /// </summary>
    public class ChunkedMemoryStream : MemoryStream
    {
    }
}
