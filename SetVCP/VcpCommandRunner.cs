/*
 * Carries out a parsed command: listing DDC/CI-capable monitors, or writing one VCP code to all of
 * them, to one display by number, or to one monitor by serial. Each run creates its own
 * MonitorMapper in a using declaration for lookups and reads. Writes go through LowLevelVcpWriter,
 * either by display name or by a physical handle from the mapper. The single-target paths read the
 * value first and stop if that read fails, then write, then read again to report the change. The
 * all-monitors path tries every monitor and counts the results, and each outcome has its own exit
 * code.
 */
using System;
using System.Linq;
using MivoTec.Core.Hardware;

namespace MivoTec.SetVcpCli;

internal sealed class VcpCommandRunner
{
    /// <summary>
    /// Relies on CliOptions validation: outside list mode exactly one target plus a code and a
    /// value are set, which is why null-forgiving accesses are used; the final error path is
    /// reached only if that precondition is broken.
    /// </summary>
    public int Run(CliOptions options)
    {
        if (options.List)
        {
            return RunList();
        }

        if (options.All)
        {
            return RunAll(options.VcpCode!.Value, options.Value!.Value);
        }

        if (options.DisplayNumber.HasValue)
        {
            return RunDisplay(options.DisplayNumber.Value, options.VcpCode!.Value, options.Value!.Value);
        }

        if (!string.IsNullOrWhiteSpace(options.Serial))
        {
            return RunSerial(options.Serial!, options.VcpCode!.Value, options.Value!.Value);
        }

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

        // Sorting by the number after \\.\DISPLAY puts DISPLAY2 before DISPLAY10; names without a
        // number give null, which the default nullable comparer sorts first.
        foreach (var m in monitors.OrderBy(m => ExtractDisplayNumber(m.DisplayDeviceName)))
        {
            var displayNo = ExtractDisplayNumber(m.DisplayDeviceName);
            // The numeric connection type is printed as a two-digit hex suffix only when it has a
            // value.
            var connection = mapper.GetConnection(m, out int? connType);
            var firmware = mapper.GetFirmware(m);
            var hasBrightness = mapper.TryReadVcp(m.PhysicalHandle, 0x10, out var brightCur, out var brightMax);
            var hasContrast = mapper.TryReadVcp(m.PhysicalHandle, VcpCodes.Contrast, out var contCur, out var contMax);

            Console.WriteLine($"Display     : {m.DisplayDeviceName}{(displayNo.HasValue ? $" (#{displayNo.Value})" : "")}");
            Console.WriteLine($"Name        : {m.Name}");
            Console.WriteLine($"Serial      : {m.SerialNumber ?? "-"}");
            Console.WriteLine($"Bounds      : X={m.Bounds.X}, Y={m.Bounds.Y}, W={m.Bounds.Width}, H={m.Bounds.Height}");
            Console.WriteLine($"Connection  : {connection}{(connType.HasValue ? $" (0x{connType.Value:X2})" : "")}");
            Console.WriteLine($"Firmware    : {firmware}");
            Console.WriteLine($"Brightness  : {(hasBrightness ? $"{brightCur}/{brightMax}" : "n/a")}");
            Console.WriteLine($"Contrast    : {(hasContrast ? $"{contCur}/{contMax}" : "n/a")}");
            Console.WriteLine();
        }

        Console.WriteLine("Note: internal laptop displays are usually absent from this list because they do not support DDC/CI VCP.");
        return 0;
    }

    private int RunDisplay(int displayNumber, byte code, uint value)
    {
        // For example, 2 yields \\.\DISPLAY2, which is then compared case-insensitively against
        // the mapper's active device names.
        var targetDisplayName = $@"\\.\DISPLAY{displayNumber}";

        using var mapper = new MonitorMapper();

        if (!mapper.GetActiveDisplayDeviceNames().Contains(targetDisplayName, StringComparer.OrdinalIgnoreCase))
        {
            Console.Error.WriteLine($"Display not found: {targetDisplayName}");
            return 3;
        }

        // The read doubles as a support check: a display that cannot return the code is rejected
        // with exit code 4 before anything is written.
        if (!DdcByDisplay.TryReadVcp(targetDisplayName, code, out var before, out var max))
        {
            Console.Error.WriteLine($"Display {targetDisplayName} does not appear to support VCP code 0x{code:X2}.");
            Console.Error.WriteLine("If this is the internal laptop display, that is expected.");
            return 4;
        }

        // The write resolves the display name again inside LowLevelVcpWriter and targets that
        // display's first physical monitor.
        if (!TrySetSingleVcpByDisplay(targetDisplayName, code, value))
        {
            Console.Error.WriteLine($"Failed to set VCP 0x{code:X2}={value} on {targetDisplayName}.");
            return 5;
        }

        // A failed reread after a successful write still returns 0, and the message notes that the
        // write succeeded.
        var hasAfter = DdcByDisplay.TryReadVcp(targetDisplayName, code, out var after, out var max2);
        Console.WriteLine($"OK: {targetDisplayName} VCP 0x{code:X2} changed from {before}/{max} to {(hasAfter ? $"{after}/{max2}" : "(write ok, reread failed)")}");
        return 0;
    }

    private int RunSerial(string serial, byte code, uint value)
    {
        using var mapper = new MonitorMapper();
        var monitors = mapper.GetDdcCapableMonitors();

        // Monitors without a serial are skipped, and if several share a serial the first
        // case-insensitive match wins.
        var target = monitors.FirstOrDefault(m =>
            !string.IsNullOrWhiteSpace(m.SerialNumber) &&
            string.Equals(m.SerialNumber, serial, StringComparison.OrdinalIgnoreCase));

        if (target == null)
        {
            Console.Error.WriteLine($"No DDC/CI capable monitor found with serial '{serial}'.");
            return 6;
        }

        if (!mapper.TryReadVcp(target.PhysicalHandle, code, out var before, out var max))
        {
            Console.Error.WriteLine($"Monitor '{target.Name}' does not support reading VCP 0x{code:X2}.");
            return 7;
        }

        // Writes through the mapper's own physical handle, so no handles are acquired or destroyed
        // by the writer here.
        if (!TrySetSingleVcpByHandle(target.PhysicalHandle, code, value))
        {
            Console.Error.WriteLine($"Failed to set VCP 0x{code:X2}={value} on serial '{serial}'.");
            return 8;
        }

        var hasAfter = mapper.TryReadVcp(target.PhysicalHandle, code, out var after, out var max2);
        Console.WriteLine($"OK: {target.DisplayDeviceName} / {target.Name} / {target.SerialNumber}");
        Console.WriteLine($"VCP 0x{code:X2}: {before}/{max} -> {(hasAfter ? $"{after}/{max2}" : "(write ok, reread failed)")}");
        return 0;
    }

    private int RunAll(byte code, uint value)
    {
        using var mapper = new MonitorMapper();
        var monitors = mapper.GetDdcCapableMonitors();

        if (monitors.Count == 0)
        {
            Console.Error.WriteLine("No DDC/CI capable external monitors found.");
            return 1;
        }

        var okCount = 0;
        var failCount = 0;

        foreach (var m in monitors.OrderBy(m => ExtractDisplayNumber(m.DisplayDeviceName)))
        {
            // Unlike the single-target modes, a failed read does not skip the monitor; it is still
            // written, and its old value is shown as n/a.
            var readBefore = mapper.TryReadVcp(m.PhysicalHandle, code, out var before, out var max);
            if (TrySetSingleVcpByHandle(m.PhysicalHandle, code, value))
            {
                okCount++;
                var readAfter = mapper.TryReadVcp(m.PhysicalHandle, code, out var after, out var max2);
                Console.WriteLine($"OK   {m.DisplayDeviceName} {m.Name} {m.SerialNumber ?? "-"}");
                Console.WriteLine($"     VCP 0x{code:X2}: {(readBefore ? $"{before}/{max}" : "n/a")} -> {(readAfter ? $"{after}/{max2}" : "(write ok, reread failed)")}");
            }
            else
            {
                failCount++;
                Console.WriteLine($"FAIL {m.DisplayDeviceName} {m.Name} {m.SerialNumber ?? "-"}");
            }
        }

        Console.WriteLine();
        Console.WriteLine($"Completed. Success={okCount}, Failed={failCount}");
        // A single failure gives exit code 10, even when the other monitors succeeded.
        return failCount == 0 ? 0 : 10;
    }

    /// <summary>
    /// Returns the number after the \\.\DISPLAY prefix, for example 12 for \\.\DISPLAY12; returns
    /// null for empty names, other prefixes, or a prefix with no number after it.
    /// </summary>
    private static int? ExtractDisplayNumber(string? displayDeviceName)
    {
        if (string.IsNullOrWhiteSpace(displayDeviceName))
        {
            return null;
        }

        const string prefix = @"\\.\DISPLAY";
        if (!displayDeviceName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var text = displayDeviceName.Substring(prefix.Length);
        if (int.TryParse(text, out var displayNumber))
        {
            return displayNumber;
        }

        return null;
    }

    private static bool TrySetSingleVcpByDisplay(string gdiDisplayName, byte code, uint value)
    {
        return LowLevelVcpWriter.TrySetVcpOnDisplay(gdiDisplayName, code, value);
    }

    private static bool TrySetSingleVcpByHandle(IntPtr physicalHandle, byte code, uint value)
    {
        return LowLevelVcpWriter.TrySetVcpOnPhysicalHandle(physicalHandle, code, value);
    }
}
