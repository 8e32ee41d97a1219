namespace MivoTec.Tests;

/// <summary>Saves the given files and puts them back (or deletes them) on Dispose.</summary>
internal sealed class FileSnapshot(params string[] paths) : IDisposable
{
    private readonly Dictionary<string, byte[]?> _saved = paths.ToDictionary(p => p, p => File.Exists(p) ? File.ReadAllBytes(p) : null);

    public void Dispose()
    {
        foreach (var (path, data) in _saved)
        {
            if (data is null) File.Delete(path);
            else File.WriteAllBytes(path, data);
        }
    }
}
