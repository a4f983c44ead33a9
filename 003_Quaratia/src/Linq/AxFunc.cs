/*
 * Value-returning delegates for zero to two arguments, covariant in the result type.
 */
namespace Quaratia.Linq
{
    public delegate TResult AxFunc<out TResult>();

    public delegate TResult AxFunc<in T1, out TResult>(T1 first);
    public delegate TResult AxFunc<in T1, in T2, out TResult>(T1 first, T2 second);
}
