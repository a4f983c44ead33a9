namespace Tests.IO;

/// <summary>
/// A test class whose tests each get a fresh temp folder, removed with everything in it afterwards.
/// </summary>
public abstract class TempFolderTest : IDisposable
{
    protected string Folder { get; } = Directory.CreateTempSubdirectory().FullName;

    public virtual void Dispose() => Directory.Delete(Folder, true);
}
