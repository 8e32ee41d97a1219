/*
 * Carries out the action chosen by CliOptions and turns each outcome into console output and a
 * process exit code. Run dispatches to listing, reading all monitors, reading by display number,
 * or reading by serial. Each path creates its own MonitorMapper in a using declaration, so it is
 * disposed when that method returns. Results go to standard output as current/max, and failures go
 * to standard error with distinct codes: 1 none found, 3 display missing, 4, 6 and 7 read or match
 * failures, and 10 partial failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivoTec.Core.Hardware;

namespace MivoTec.GetVcpCli;

internal sealed class VcpCommandRunner
{
    /// <summary>
    /// Relies on CliOptions validation having ensured that VcpCode has a value in every non-list
    /// mode. Checks run in a fixed order: list, all, display, serial.
    /// </summary>
    public int Run(CliOptions options)
    {
        if (options.List)
            return RunList();

        if (options.All)
            return RunAll(options.VcpCode.Value);

        if (options.DisplayNumber.HasValue)
            return RunDisplay(options.DisplayNumber.Value, options.VcpCode.Value);

        if (!string.IsNullOrWhiteSpace(options.Serial))
            return RunSerial(options.Serial, options.VcpCode.Value);

        Console.Error.WriteLine("No valid action resolved.");
        return 2;
    }

    private int RunList()
    {
        using var mapper = new MonitorMapper();

        var monitors = mapper.GetDdcCapableMonitors();

        if (monitors.Count == 0)
        {
            Console.WriteLine("No DDC/CI capable external monitors found.");
            return 1;
        }

        Console.WriteLine("DDC/CI capable monitors:");
        Console.WriteLine();

        // Sorts by the number parsed from the device name. Names that do not parse give null,
        // which sorts first.
        foreach (var monitor in monitors.OrderBy(m => ExtractDisplayNumber(m.DisplayDeviceName)))
        {
            var display = ExtractDisplayNumber(monitor.DisplayDeviceName);
            var connection = mapper.GetConnection(monitor, out int? raw);

            string firmware = mapper.GetFirmware(monitor);

            // Brightness is read with code 0x10. A failed read shows "n/a" instead of ending the
            // listing.
            bool hasBrightness = mapper.TryReadVcp(monitor.PhysicalHandle, 0x10, out uint brightness, out uint brightnessMax);
            bool hasContrast = mapper.TryReadVcp(monitor.PhysicalHandle, VcpCodes.Contrast, out uint contrast, out uint contrastMax);

            Console.WriteLine($"Display     : {monitor.DisplayDeviceName}" + (display.HasValue ? $" (#{display.Value})" : ""));
            Console.WriteLine($"Name        : {monitor.Name}");
            Console.WriteLine($"Serial      : {monitor.SerialNumber ?? "-"}");
            Console.WriteLine($"Bounds      : X={monitor.Bounds.X}, Y={monitor.Bounds.Y}, W={monitor.Bounds.Width}, H={monitor.Bounds.Height}");
            Console.WriteLine($"Connection  : {connection}" + (raw.HasValue ? $" (0x{raw.Value:X2})" : ""));
            Console.WriteLine($"Firmware    : {firmware}");
            Console.WriteLine($"Brightness  : {(hasBrightness ? $"{brightness}/{brightnessMax}" : "n/a")}");
            Console.WriteLine($"Contrast    : {(hasContrast ? $"{contrast}/{contrastMax}" : "n/a")}");
            Console.WriteLine();
        }

        Console.WriteLine("Note: internal laptop displays are usually absent from this list because they do not support DDC/CI VCP.");
        return 0;
    }

    private int RunDisplay(int displayNumber, byte code)
    {
        // For example, display 2 becomes \\.\DISPLAY2, which must match one of the active device
        // names ignoring case.
        string displayName = $@"\\.\DISPLAY{displayNumber}";

        using var mapper = new MonitorMapper();

        var actives = mapper.GetActiveDisplayDeviceNames();
        var requested = actives.FirstOrDefault(n =>
            string.Equals(n, displayName, StringComparison.OrdinalIgnoreCase));

        if (requested == null)
        {
            Console.Error.WriteLine("Display not found: " + displayName);
            return 3;
        }

        // Reads through DdcByDisplay by device name rather than through the mapper's physical
        // handle, and returns signed int values.
        if (!DdcByDisplay.TryReadVcp(displayName, code, out int current, out int max))
        {
            Console.Error.WriteLine($"Display {displayName} does not appear to support VCP code 0x{code:X2}.");
            Console.Error.WriteLine("If this is the internal laptop display, that is expected.");
            return 4;
        }

        Console.WriteLine($"{current}/{max}");
        return 0;
    }

    private int RunSerial(string serial, byte code)
    {
        using var mapper = new MonitorMapper();

        var monitors = mapper.GetDdcCapableMonitors();

        // Monitors with no serial are skipped. Matching ignores case and takes the first hit when
        // several monitors share a serial.
        var match = monitors.FirstOrDefault(m =>
            !string.IsNullOrWhiteSpace(m.SerialNumber) &&
            string.Equals(m.SerialNumber, serial, StringComparison.OrdinalIgnoreCase));

        if (match == null)
        {
            Console.Error.WriteLine($"No DDC/CI capable monitor found with serial '{serial}'.");
            return 6;
        }

        if (!mapper.TryReadVcp(match.PhysicalHandle, code, out uint current, out uint max))
        {
            Console.Error.WriteLine($"Monitor '{match.Name}' does not support reading VCP 0x{code:X2}.");
            return 7;
        }

        Console.WriteLine($"{current}/{max}");
        return 0;
    }

    private int RunAll(byte code)
    {
        using var mapper = new MonitorMapper();

        var monitors = mapper.GetDdcCapableMonitors();

        if (monitors.Count == 0)
        {
            Console.Error.WriteLine("No DDC/CI capable external monitors found.");
            return 1;
        }

        int ok = 0;
        int failed = 0;

        // Every monitor is attempted even after a failure, and each gets one line ending in either
        // current/max or n/a.
        foreach (var monitor in monitors.OrderBy(m => ExtractDisplayNumber(m.DisplayDeviceName)))
        {
            if (mapper.TryReadVcp(monitor.PhysicalHandle, code, out uint current, out uint max))
            {
                ok++;
                Console.WriteLine($"{monitor.DisplayDeviceName} {monitor.Name} {monitor.SerialNumber ?? "-"} : {current}/{max}");
            }
            else
            {
                failed++;
                Console.WriteLine($"{monitor.DisplayDeviceName} {monitor.Name} {monitor.SerialNumber ?? "-"} : n/a");
            }
        }

        Console.WriteLine();
        Console.WriteLine($"Completed. Success={ok}, Failed={failed}");

        // Exit code 10 signals that at least one monitor could not be read, even if others
        // succeeded.
        return failed == 0 ? 0 : 10;
    }

    /// <summary>
    /// Returns the trailing integer of a \\.\DISPLAY name, for example 3 for \\.\DISPLAY3. It
    /// returns null for empty names, other prefixes, or a non-numeric suffix.
    /// </summary>
    private static int? ExtractDisplayNumber(string displayDeviceName)
    {
        if (string.IsNullOrWhiteSpace(displayDeviceName))
            return null;

        const string prefix = @"\\.\DISPLAY";

        if (!displayDeviceName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            return null;

        if (int.TryParse(displayDeviceName.Substring(prefix.Length), out int n))
            return n;

        return null;
    }
}
