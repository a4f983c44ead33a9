/*
 * Void-returning delegates for zero to three arguments, each parameter type contravariant.
 */
namespace Quaratia.Linq
{
    public delegate void AxAction();

    public delegate void AxAction<in T1>(T1 first);
    public delegate void AxAction<in T1, in T2>(T1 first, T2 second);
    public delegate void AxAction<in T1, in T2, in T3>(T1 first, T2 second, T3 third);
}
