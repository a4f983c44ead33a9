/*
 * Two reading directions; default(ReadingDirection) is LeftToRight, the zero value.
 */
namespace Quaratia
{
    public enum ReadingDirection
    {
        LeftToRight,
        RightToLeft
    }
}
