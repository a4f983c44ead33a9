/*
 * Boolean tests over one or two arguments, contravariant in both types.
 */
namespace Quaratia.Linq
{
    public delegate bool AxPredicate<in T>(T obj);

    public delegate bool AxPredicate<in T, in T2>(T obj, T2 obj2);
}
