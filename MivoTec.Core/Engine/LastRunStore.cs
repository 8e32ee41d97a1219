/*
 * Stores the last engine result as JSON in the per-user lastrun.json, and reads it back. Reading
 * never throws: a missing or unreadable file gives null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using MivoTec.Core.Configuration;
using Serilog;

namespace MivoTec.Core.Engine;

public static class LastRunStore
{
    private static readonly ILogger _log = Log.ForContext(typeof(LastRunStore));

    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// Writes the result, with its monitors taken from the DDC results when they are given.
    /// </summary>
    public static void Write(EngineResult result, IReadOnlyList<DdcApplyResult>? ddcResults)
    {
        if (ddcResults is not null)
            result = result with { Monitors = ddcResults.Select(r => new MonitorResult(r.Monitor.SerialNumber, r.Brightness, r.Contrast)).ToList() };

        try
        {
            string path = MivoTecPaths.LastRunFile;
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(result, JsonOptions));
            File.Move(path + ".tmp", path, overwrite: true);
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Could not write the last run result.");
        }
    }

    public static EngineResult? Read()
    {
        try
        {
            string path = MivoTecPaths.LastRunFile;
            return File.Exists(path) ? JsonSerializer.Deserialize<EngineResult>(File.ReadAllText(path), JsonOptions) : null;
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Could not read the last run result.");
            return null;
        }
    }
}
