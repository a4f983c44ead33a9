using System.Text;
using Quaratia.IO;
using Quaratia.StringFunctionsParser;

// Writes two parts to a MultiStore in a temp file, reopens the file and prints them.
string path = Path.Combine(Path.GetTempPath(), $"example-{Guid.NewGuid():N}.store");
try
{
    using (var file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
    using (var store = new MultiStore(file, AccessMode.Write))
    {
        using (var part = store.CreatePart(new[] { "docs", "greeting" }))
            part.Write(Encoding.UTF8.GetBytes("Hello from a MultiStore part."));
        using (var part = store.CreatePart("notes"))
            part.Write(Encoding.UTF8.GetBytes("Parts are stored in pages of 4 KB."));
    }

    using (var file = new FileStream(path, FileMode.Open, FileAccess.Read))
    using (var store = new MultiStore(file, AccessMode.Read))
    {
        foreach (string name in store.PartFullNames)
        {
            using var reader = new StreamReader(store.GetPart(name));
            Console.WriteLine($"{name}: {reader.ReadToEnd()}");
        }
    }
}
finally
{
    File.Delete(path);
}

// Turns the [[expression]] markers of a template into script text, with a scope of three variables.
string template = "Hello [[name]], you have [[count + 1]] messages ([[price.toFixed(2)]] each); [[missing]] stays.";
Console.WriteLine(Evaluator.generate(template, new ExampleScope("name", "count", "price")));

class ExampleScope(params string[] names) : IScope
{
    public IVariable GetVarByName(string name) => Array.IndexOf(names, name) >= 0 ? new ExampleVariable() : null;
}

class ExampleVariable : IVariable
{
    public bool HasError() => false;
}
