using System.Reflection;

namespace Tests.Diagnostics;

/// <summary>
/// Test classes that change or read process-wide statics (translations, debug flags, console
/// output) share this collection, so they never run at the same time.
/// </summary>
[CollectionDefinition(StaticState.COLLECTION)]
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

/// <summary>
/// A fresh folder under the temp path, deleted with its contents on dispose.
/// </summary>
internal sealed class TempFolder : IDisposable
{
    public readonly string Path = Directory.CreateTempSubdirectory("quaratia-tests").FullName;

    public string Write(string name, string text)
    {
        var file = System.IO.Path.Combine(Path, name);
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
        return file;
    }

    public void Dispose() => Directory.Delete(Path, true);
}
