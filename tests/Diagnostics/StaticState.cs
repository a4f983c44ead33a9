using System.Reflection;

namespace Tests.Diagnostics;

/// <summary>
/// Test classes that change or read process-wide statics (translations, debug flags, console
/// output) share this collection, which runs alone, so no other test sees their changes.
/// </summary>
[CollectionDefinition(StaticState.COLLECTION, DisableParallelization = true)]
public class StaticStateCollection
{
}

/// <summary>
/// Saves the writable static fields of the given types and the console output, and puts them back
/// on dispose.
/// </summary>
internal sealed class StaticState : IDisposable
{
    public const string COLLECTION = "Process-wide statics";

    private readonly List<(FieldInfo Field, object Value)> _Saved = new();
    private readonly TextWriter _Out = Console.Out;

    public StaticState(params Type[] types)
    {
        foreach (var type in types)
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsInitOnly && !field.IsLiteral)
                    _Saved.Add((field, field.GetValue(null)));
    }

    public void Dispose()
    {
        foreach (var (field, value) in _Saved)
            field.SetValue(null, value);
        Console.SetOut(_Out);
    }
}
