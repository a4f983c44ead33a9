/*
 * Void delegate taking its argument by ref, so the callee can change the caller's variable.
 */
namespace Quaratia.Linq
{
    public delegate void RefAction<T>(ref T first);
}
