/*
 * Finds and runs monitor firmware updaters kept in the firmware folder (MivoTecPaths.FirmwareFolder).
 *
 * Naming rule: an updater is a file named "<model>_<level>.exe". <model> is the monitor's model
 * name as discovered (MonitorInfo.Name, compared ignoring case); <level> is the firmware level the
 * updater installs, in hexadecimal as the monitor reports it over DDC/CI (VCP 0xC9), with or
 * without "0x". "DELL U2723QE_0x0103.exe" installs level 0x0103 on a DELL U2723QE. A monitor has an
 * upgrade when an updater for its model has a higher level than the monitor reports; the highest
 * such updater is run with the monitor's GDI display name (\\.\DISPLAYn) as its only argument, and
 * exit code 0 means the upgrade succeeded.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using MivoTec.Core.Configuration;
using Serilog;

namespace MivoTec.Firmware;

public sealed class FirmwareUpdater
{
    /// <summary>
    /// Per monitor card: an upgrade is available, or the level is known and no upgrade is (the
    /// up-to-date mark). Both are false for a missing monitor or an unknown level.
    /// </summary>
    public sealed record Evaluation(
        bool Monitor1UpgradeAvailable,
        bool Monitor2UpgradeAvailable,
        bool Monitor1OkVisible,
        bool Monitor2OkVisible);

    /// <summary>Checks the first two monitors; reads their levels off the calling thread.</summary>
    public Task<Evaluation> EvaluateAsync(List<MonitorMapper.MonitorInfo> monitors, MonitorMapper mapper, ILogger log) =>
        Task.Run(() =>
        {
            var (upgrade1, ok1) = Check(monitors, 0, mapper, log);
            var (upgrade2, ok2) = Check(monitors, 1, mapper, log);
            return new Evaluation(upgrade1, upgrade2, ok1, ok2);
        });

    /// <summary>
    /// Runs the upgrade for monitors[index] and waits for it. False when there is no mapper, no
    /// such monitor, no upgrade for it, or the updater fails.
    /// </summary>
    public async Task<bool> RunUpgradeAsync(
        List<MonitorMapper.MonitorInfo> monitors, int index, MonitorMapper? mapper, ILogger log, CancellationToken ct)
    {
        if (mapper is null || index < 0 || index >= monitors.Count)
            return false;

        var monitor = monitors[index];
        string? updater = TryParseLevel(mapper.GetFirmware(monitor), out int level) ? FindUpdater(monitor.Name, level) : null;
        if (updater is null)
        {
            log.Information("[FW] No upgrade for {Name} on {Display}.", monitor.Name, monitor.DisplayDeviceName);
            return false;
        }

        log.Information("[FW] Running {Updater} for {Display}.", updater, monitor.DisplayDeviceName);
        var start = new ProcessStartInfo(updater)
        {
            UseShellExecute = false,
            WorkingDirectory = Path.GetDirectoryName(updater)!
        };
        start.ArgumentList.Add(monitor.DisplayDeviceName);
        using var process = Process.Start(start);
        if (process is null)
            return false;
        await process.WaitForExitAsync(ct);
        log.Information("[FW] {Updater} exited with {Code}.", updater, process.ExitCode);
        return process.ExitCode == 0;
    }

    private static (bool Upgrade, bool Ok) Check(List<MonitorMapper.MonitorInfo> monitors, int index, MonitorMapper mapper, ILogger log)
    {
        if (index >= monitors.Count)
            return (false, false);
        var monitor = monitors[index];
        var firmware = mapper.GetFirmware(monitor);
        if (!TryParseLevel(firmware, out int level))
            return (false, false);
        var updater = FindUpdater(monitor.Name, level);
        log.Information("[FW] {Name} reports {Firmware}; upgrade: {Updater}.", monitor.Name, firmware, updater ?? "none");
        return (updater is not null, updater is null);
    }

    /// <summary>The highest-level updater for the model above the given level, or null.</summary>
    private static string? FindUpdater(string model, int aboveLevel)
    {
        string? best = null;
        int bestLevel = aboveLevel;
        foreach (var path in Directory.EnumerateFiles(MivoTecPaths.FirmwareFolder, "*.exe"))
        {
            var name = Path.GetFileNameWithoutExtension(path);
            int cut = name.LastIndexOf('_');
            if (cut > 0
                && string.Equals(name[..cut].Trim(), model.Trim(), StringComparison.OrdinalIgnoreCase)
                && TryParseLevel(name[(cut + 1)..], out int level)
                && level > bestLevel)
            {
                best = path;
                bestLevel = level;
            }
        }
        return best;
    }

    /// <summary>A hexadecimal level such as "0x0102" or "0102"; "Unknown" and null fail.</summary>
    private static bool TryParseLevel(string? text, out int level)
    {
        var digits = text?.Trim() ?? "";
        if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            digits = digits[2..];
        return int.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out level);
    }
}
