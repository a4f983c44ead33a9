namespace Quaratia.Linq.Collections;

/// <summary>
/// Two values kept together.
/// </summary>
public class AxPair<T1, T2>(T1 first, T2 second)
{
    public T1 First { get; } = first;
    public T2 Second { get; } = second;
}
