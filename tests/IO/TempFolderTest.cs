namespace Tests.IO;

/// <summary>
/// A test class whose tests each get a fresh temp folder, removed with everything in it afterwards.
/// </summary>
public abstract class TempFolderTest : IDisposable
{
    private readonly TempFolder _Temp = new();

    protected string Folder => _Temp.Path;

    public virtual void Dispose() => _Temp.Dispose();
}
