using IniParser;
using IniParser.Model;
using Serilog;

namespace MivoTec.Core.Configuration;

/// <summary>
/// The one IO path for all <c>.ini</c> files: every read and write goes through
/// here, so the write policy is identical everywhere — UTF-8 with BOM, atomic replace through a
/// sibling <c>.tmp</c>, a cross-process lock, a last-known-good backup refreshed after each write,
/// and parse-level corruption recovery that falls back to the backup and finally to empty defaults.
/// </summary>
/// <remarks>
/// Callers edit a single on-disk <see cref="IniData"/> state and never diff or patch text, which
/// stops them clobbering each other's writes.
/// </remarks>
public static class IniStore
{
    private static readonly ILogger _log = Log.ForContext(typeof(IniStore));

    /// <summary>Encoding used for every <c>.ini</c> write: UTF-8 with BOM.</summary>
    private static readonly System.Text.Encoding FileEncoding = new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: true);

    /// <summary>How long <c>Update</c> waits for another process; a stuck peer must not freeze callers.</summary>
    private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(10);

    // Async facade: the file IO behind UI handlers moves off the caller's thread by dispatch — the
    // sync members stay the implementation. A process-local gate backs the cross-process mutex.
    private static readonly SemaphoreSlim _processGate = new(1, 1);

    /// <summary>
    /// <see cref="Read"/> without blocking the caller's thread. Serialized within the process
    /// (<c>SemaphoreSlim</c>); across processes the mutex inside <see cref="Read"/> still applies.
    /// </summary>
    /// <param name="path">Absolute path of the file.</param>
    public static async Task<IniData> ReadAsync(string path)
    {
        await _processGate.WaitAsync();
        try
        {
            return Read(path);
        }
        finally
        {
            _processGate.Release();
        }
    }

    /// <summary>
    /// <see cref="Update"/> without blocking the caller's thread. Serialized within the process;
    /// cross-process safety still comes from the mutex inside <see cref="Update"/>.
    /// </summary>
    /// <param name="path">Absolute path of the file.</param>
    /// <param name="mutate">Applied to the freshly read document; the result is written back.</param>
    public static async Task UpdateAsync(string path, Action<IniData> mutate)
    {
        ArgumentNullException.ThrowIfNull(mutate);
        await _processGate.WaitAsync();
        try
        {
            Update(path, mutate);
        }
        finally
        {
            _processGate.Release();
        }
    }

    /// <summary>
    /// Replaces the file with caller-supplied content.
    /// The content is parsed first so a broken edit is rejected with the file and the last-known-good
    /// backup untouched; the write itself follows the same atomic+locked+backup policy as
    /// <see cref="Update"/>.
    /// </summary>
    /// <param name="path">Absolute path of the <c>.ini</c> file.</param>
    /// <param name="content">The complete new file text.</param>
    public static async Task WriteContentAsync(string path, string content)
    {
        ArgumentNullException.ThrowIfNull(content);
        await _processGate.WaitAsync();
        try
        {
            WriteContent(path, content);
        }
        finally
        {
            _processGate.Release();
        }
    }

    /// <summary>Path of the last-known-good backup for <paramref name="path"/> (same folder, <c>.bak</c>).</summary>
    public static string GetBackupPath(string path)
        => System.IO.Path.ChangeExtension(path, ".bak");

    /// <summary>
    /// Reads the file under a cross-process lock and returns the parsed document. If the lock
    /// cannot be taken in time the file is read without it.
    /// A missing file yields empty data.
    /// </summary>
    /// <param name="path">Absolute path of the file.</param>
    public static IniData Read(string path)
    {
        using var mutex = CreateMutex(path);
        var locked = TryAcquire(mutex, path);
        if (!locked)
        {
            _log.Warning("INI lock timeout for {Path}; reading without lock.", path);
        }

        try
        {
            return ReadOrRecover(path);
        }
        finally
        {
            if (locked)
            {
                mutex.ReleaseMutex();
            }
        }
    }

    /// <summary>
    /// Reads the file under a cross-process lock, applies the change to the freshly read data and
    /// writes it back in the project-wide format: UTF-8 with BOM, atomic replace.
    /// </summary>
    /// <param name="path">Absolute path of the file.</param>
    /// <param name="mutate">Applied to the freshly read document; the result is written back.</param>
    /// <exception cref="TimeoutException">The cross-process lock could not be taken.</exception>
    public static void Update(string path, Action<IniData> mutate)
    {
        using var mutex = CreateMutex(path);
        if (!TryAcquire(mutex, path))
        {
            throw new TimeoutException(
                $"Timed out waiting for INI lock on '{path}'. Code=INI-LOCK-001");
        }

        try
        {
            var data = ReadOrRecover(path);
            mutate(data);
            WriteAtomic(path, tmp => CreateParser().WriteFile(tmp, data, FileEncoding));
            _log.Information("INI updated at {Path}", path);
            RefreshBackup(path);
        }
        catch (Exception ex)
        {
            _log.Error(ex, "INI update failed for {Path}. Code=INI-UPDATE-001", path);
            throw;
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Whole-file IO behind <see cref="WriteContentAsync"/>: the content is parsed to validate it,
    /// then written through the shared atomic + locked + last-known-good path.
    /// </summary>
    /// <param name="path">Absolute path of the <c>.ini</c> file.</param>
    /// <param name="content">The complete new file text.</param>
    /// <exception cref="InvalidDataException"><paramref name="content"/> is not valid INI.</exception>
    /// <exception cref="TimeoutException">The cross-process lock could not be taken.</exception>
    public static void WriteContent(string path, string content)
    {
        try
        {
            CreateParser().Parser.Parse(content);
        }
        catch (Exception ex)
        {
            // Any parse failure surfaces as one typed error.
            throw new InvalidDataException(
                $"Content for '{path}' is not a valid INI file. Code=INI-CONTENT-001", ex);
        }

        using var mutex = CreateMutex(path);
        if (!TryAcquire(mutex, path))
        {
            throw new TimeoutException(
                $"Timed out waiting for INI lock on '{path}'. Code=INI-LOCK-001");
        }

        try
        {
            WriteAtomic(path, tmp => File.WriteAllText(tmp, content, FileEncoding));
            _log.Information("INI replaced at {Path} ({Chars} chars)", path, content.Length);
            RefreshBackup(path);
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Reads <paramref name="path"/>, falling back to the last-known-good backup and finally to
    /// empty defaults when the file is missing or unreadable — corruption must never crash startup.
    /// </summary>
    private static IniData ReadOrRecover(string path)
    {
        if (!File.Exists(path))
        {
            _log.Information("INI file not found at {Path}; using in-memory defaults.", path);
            return new IniData();
        }

        try
        {
            return CreateParser().ReadFile(path, FileEncoding);
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "INI file at {Path} could not be parsed; attempting restore from backup.", path);
            return RestoreFromBackupOrDefault(path);
        }
    }

    /// <summary>
    /// Copies the last-known-good content back over <paramref name="path"/> and returns it, or — if
    /// the backup is itself unusable — returns empty data without rewriting the broken file here.
    /// </summary>
    private static IniData RestoreFromBackupOrDefault(string path)
    {
        var backupPath = GetBackupPath(path);
        if (!File.Exists(backupPath))
        {
            _log.Warning("No backup found at {Backup}; using in-memory defaults.", backupPath);
            return new IniData();
        }

        try
        {
            var data = CreateParser().ReadFile(backupPath, FileEncoding);
            File.Copy(backupPath, path, overwrite: true);
            _log.Information("Restored {Path} from backup {Backup}.", path, backupPath);
            return data;
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Backup at {Backup} is also unreadable; using in-memory defaults.", backupPath);
            return new IniData();
        }
    }

    /// <summary>
    /// Copies the just-written file over the backup. A failure here is only logged: the primary
    /// write already succeeded, and silently skipping the backup is safer than undoing it.
    /// </summary>
    private static void RefreshBackup(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Copy(path, GetBackupPath(path), overwrite: true);
            }
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Failed to refresh backup for {Path}; continuing without a fresh backup.", path);
        }
    }

    /// <summary>
    /// Writes to a sibling <c>.tmp</c> then atomically replaces the target (never a partial
    /// file). Falls back to copy+delete when replace is not possible, e.g.
    /// across volumes or on file systems without an atomic replace primitive. The target directory
    /// is created if missing.
    /// </summary>
    private static void WriteAtomic(string path, Action<string> writeTemp)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);

        var tempPath = path + ".tmp";
        writeTemp(tempPath);

        // First write of a fresh install: nothing to replace yet, so a plain move is atomic enough
        // (same volume). Replacing in place instead could fail on a missing target.
        if (!File.Exists(path))
        {
            File.Move(tempPath, path);
            return;
        }

        try
        {
            File.Replace(tempPath, path, destinationBackupFileName: null, ignoreMetadataErrors: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or PlatformNotSupportedException)
        {
            // Only the known fallback cases degrade to copy+delete (cross-volume, locked FS, no
            // replace primitive); any other exception surfaces.
            _log.Debug(ex, "File.Replace failed for {Path}; falling back to copy.", path);
            File.Copy(tempPath, path, overwrite: true);
            File.Delete(tempPath);
        }
    }

    /// <summary>
    /// A fresh parser per call: a parser instance holds mutable parse state and is never shared.
    /// Duplicate keys and sections are accepted (a later duplicate key overrides the earlier one),
    /// keeping manually edited files legal.
    /// </summary>
    private static FileIniDataParser CreateParser()
    {
        var parser = new FileIniDataParser();
        var configuration = parser.Parser.Configuration;
        configuration.AllowDuplicateKeys = true;
        configuration.OverrideDuplicateKeys = true;
        configuration.AllowDuplicateSections = true;
        return parser;
    }

    /// <summary>
    /// Derives a stable, session-local named mutex from the normalized full path, so the same file
    /// maps to the same lock across processes while unrelated files never contend.
    /// </summary>
    private static Mutex CreateMutex(string path)
    {
        var canonical = Path.GetFullPath(path).ToUpperInvariant();
        var hash = Convert.ToHexString(
            System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(canonical)))[..16];
        return new Mutex(initiallyOwned: false, "Local\\MivoTec.Ini." + hash);
    }

    /// <summary>
    /// Waits up to <see cref="LockTimeout"/> for the named mutex. An abandoned mutex (peer crashed
    /// while holding it) is still granted ownership but signals the state to us — corruption is
    /// already handled by recovery, so it is logged rather than treated as a failure.
    /// </summary>
    private static bool TryAcquire(Mutex mutex, string path)
    {
        try
        {
            return mutex.WaitOne(LockTimeout);
        }
        catch (AbandonedMutexException)
        {
            _log.Warning("Abandoned INI lock taken over for {Path}.", path);
            return true;
        }
    }
}
