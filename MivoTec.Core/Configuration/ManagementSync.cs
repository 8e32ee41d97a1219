using IniParser.Model;
using Serilog;

namespace MivoTec.Core.Configuration;

/// <summary>
/// Central management via <c>management.ini</c>: <see cref="Register"/>
/// records the management server and computer group, and <see cref="SyncAsync"/> downloads the
/// group's <c>mivotec.ini</c> and <c>license.ini</c> from that server.
/// </summary>
public static class ManagementSync
{
    private const string Section = "Management";
    private static readonly ILogger _log = Log.ForContext(typeof(ManagementSync));
    private static readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(15) };

    /// <summary>
    /// Writes the management identity into <c>management.ini</c> (Server = the management
    /// server's base address, Group = the computer group, ManualOverride = No so later
    /// syncs download the group's files).
    /// </summary>
    public static void Register(string server, string group)
    {
        IniStore.Update(MivoTecPaths.ManagementIniFile, data =>
        {
            if (!data.Sections.ContainsSection(Section))
            {
                data.Sections.AddSection(Section);
            }

            data[Section]["Server"] = server.Trim();
            data[Section]["Group"] = group.Trim();
            data[Section]["ManualOverride"] = "No";
        });
        _log.Information("Management registered: Server={Server}, Group={Group}", server, group);
    }

    /// <summary>
    /// Replaces the local files with the management server's copies of
    /// <c>/{Group}/mivotec.ini</c> and <c>/{Group}/license.ini</c> when a management.ini exists
    /// and ManualOverride is not set. Every failure degrades silently to the
    /// local files — the server may be unavailable, or return 200 with an HTML body, which the
    /// content checks reject. A cancellation through <paramref name="cancellationToken"/> is rethrown.
    /// </summary>
    /// <returns><c>true</c> when <c>mivotec.ini</c> was updated.</returns>
    public static async Task<bool> SyncAsync(CancellationToken cancellationToken = default)
    {
        var path = MivoTecPaths.ManagementIniFile;
        if (!File.Exists(path))
        {
            return false;
        }

        try
        {
            var data = IniStore.Read(path);
            if (IniValues.GetBool(data, Section, "ManualOverride", false))
            {
                _log.Information("ManualOverride=Yes; using the local mivotec.ini.");
                return false;
            }

            var server = IniValues.Get(data, Section, "Server")?.TrimEnd('/');
            var group = IniValues.Get(data, Section, "Group");
            if (server is null || group is null)
            {
                _log.Warning("management.ini has no Server/Group; skipping download.");
                return false;
            }

            var iniUpdated = await DownloadAsync(
                $"{server}/{group}/mivotec.ini", MivoTecPaths.IniFile, requiredMarker: null, cancellationToken)
                .ConfigureAwait(false);
            await DownloadAsync(
                $"{server}/{group}/license.ini", MivoTecPaths.LicenseIniFile, requiredMarker: "[License]", cancellationToken)
                .ConfigureAwait(false);
            return iniUpdated;
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !cancellationToken.IsCancellationRequested)
        {
            _log.Warning(ex, "Management sync failed; local files unchanged.");
            return false;
        }
    }

    /// <summary>
    /// Downloads one file and commits it through IniStore only when the content looks like INI.
    /// </summary>
    private static async Task<bool> DownloadAsync(
        string url, string targetPath, string? requiredMarker, CancellationToken ct)
    {
        try
        {
            using var response = await _http.GetAsync(url, ct).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                _log.Information("Management download {Url}: HTTP {Code}; local file kept.", url, (int)response.StatusCode);
                return false;
            }

            var content = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
            // Without a marker the content must at least not be markup (an HTML page answered with 200).
            if (requiredMarker is not null
                    ? content.IndexOf(requiredMarker, StringComparison.OrdinalIgnoreCase) < 0
                    : content.TrimStart().StartsWith('<'))
            {
                _log.Warning("Management download {Url}: content lacks {Marker}; ignored.", url, requiredMarker ?? "INI text");
                return false;
            }

            await IniStore.WriteContentAsync(targetPath, content).ConfigureAwait(false);
            _log.Information("Management download {Url}: {Chars} chars written to {Path}.", url, content.Length, targetPath);
            return true;
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _log.Warning(ex, "Management download {Url} failed; local file kept.", url);
            return false;
        }
    }
}
