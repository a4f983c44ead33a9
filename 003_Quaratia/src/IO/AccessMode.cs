/*
 * Three access modes valued 0 to 2, so ReadWrite is its own value and not Read combined with
 * Write.
 */
namespace Quaratia.IO
{
    public enum AccessMode
    {
        Read = 0,

        Write = 1,

        ReadWrite = 2
    }
}
