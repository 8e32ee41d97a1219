/*
 * Reads and writes monitor control codes over DDC/CI through DXVA2. Each public entry point goes
 * through WithPhysicalMonitor, which fetches the monitor's gate from a process-wide registry,
 * locks it, opens the physical-monitor handles for the GDI name and runs a core routine on the
 * handle at PhysicalIndex. It then destroys every handle. The core routines call Throttle before
 * each native command and MarkCommand after it, so the gate's timestamp keeps consecutive commands
 * to one monitor MinCommandInterval apart. Replies are normalized against a byte-sized maximum.
 * Percentage writes first read the maximum and then scale to it.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using MivoTec.Core.Hardware.Native;
using Dxva2 = MivoTec.Core.Hardware.Native.Dxva2;
using Serilog;

namespace MivoTec.Core.Hardware;

/// <summary>
/// A successfully read VCP feature value, normalized so the current value fits the reported maximum.
/// </summary>
public readonly record struct VcpValue(int Current, int Maximum, int RawCurrent)
{
    /// <summary>The current value as a 0..100 percentage (maximum-relative).</summary>
    public int Percent => Maximum > 0
        ? (int)Math.Round(Current * 100.0 / Maximum)
        : Math.Clamp(Current, 0, 100);
}

/// <summary>
/// Brightness (code <c>0x10</c>) and contrast (<c>0x12</c>) as percentages. Either value is <c>null</c>
/// when the monitor ignores the read.
/// </summary>
public readonly record struct BrightnessContrast(int? Brightness, int? Contrast);

/// <summary>
/// A monitor's DDC/CI command channel: reads and writes of MCCS Virtual Control Panel codes over
/// DXVA2 (<c>GetVCPFeatureAndVCPFeatureReply</c> / <c>SetVCPFeature</c>).
///
/// <para>Each call resolves the target's GDI name to its <c>HMONITOR</c> and uses index
/// <see cref="DdcTarget.PhysicalIndex"/> of <c>GetPhysicalMonitorsFromHMONITOR</c>. Every handle is
/// destroyed before the call returns; a monitor that cannot be reached simply yields <c>false</c>.</para>
///
/// <para>Calls for the same monitor are serialized, and each command waits until at least
/// <see cref="MinCommandInterval"/> has elapsed since that monitor's previous DDC command. The pacing
/// is per monitor, so commands to different monitors never stall one another.</para>
/// </summary>
public static class DdcChannel
{
    private static readonly Serilog.ILogger _log = Log.ForContext(typeof(DdcChannel));

    /// <summary>
    /// Minimum gap a monitor's command channel gets to settle between DDC commands (reads and writes).
    /// The wait is only enforced when a command lands sooner than this after the previous one to the
    /// same monitor.
    /// </summary>
    public static TimeSpan MinCommandInterval { get; set; } = TimeSpan.FromMilliseconds(50);

    /// <summary>
    /// Per-monitor pacing state that outlives any single DDC call. Kept in a registry keyed by GDI
    /// name rather than on the monitor itself, because <see cref="DdcTarget"/> may be rebuilt between
    /// calls. Entries live for the process.
    /// </summary>
    private sealed class DisplayGate
    {
        /// <summary><see cref="Stopwatch.GetTimestamp"/> of the most recent DDC command to this monitor, or 0 if none yet.</summary>
        public long LastCommandTimestamp;

        /// <summary>
        /// Held for the whole of one WithPhysicalMonitor call, so a compound sequence such as
        /// read-then-write in WritePercentCore cannot interleave with another caller's commands to
        /// the same monitor. It also guards LastCommandTimestamp.
        /// </summary>
        public readonly object Sync = new();
    }

    /// <summary>
    /// Keys compare case-insensitively, so GDI names that differ only in case share one gate and
    /// one pacing history.
    /// </summary>
    private static readonly Dictionary<string, DisplayGate> _gates =
        new(StringComparer.OrdinalIgnoreCase);
    // Guards _gates.
    private static readonly object _gatesSync = new();

    /// <summary>
    /// Read one VCP code. Returns false when the monitor does not honour the read.
    ///
    /// <para>Every call is bus traffic. The per-monitor serialization keeps simultaneous readers
    /// correct, but it is serialization, not rate limiting: a caller still must pace itself.</para>
    /// </summary>
    public static bool TryRead(DdcTarget target, byte vcpCode, out VcpValue value)
    {
        // A lambda cannot assign an out parameter, so the reply goes into a captured local and is
        // copied out afterwards. If the monitor cannot be reached, the action never runs and value
        // stays default with all fields zero.
        var result = default(VcpValue);
        var ok = WithPhysicalMonitor(target, (handle, gate) => ReadCore(handle, gate, vcpCode, out result));
        value = result;
        return ok;
    }

    /// <summary>
    /// Write a raw VCP value in the code's native scale. Writes are paced per monitor like reads.
    /// </summary>
    public static bool TryWriteRaw(DdcTarget target, byte vcpCode, int rawValue)
        => WithPhysicalMonitor(target, (handle, gate) => WriteCore(handle, gate, vcpCode, rawValue));

    /// <summary>
    /// Write a 0..100 percentage, interpreted against the monitor's reported maximum, which is read
    /// fresh from the monitor on each call.
    /// </summary>
    public static bool TryWritePercent(DdcTarget target, byte vcpCode, int percent)
        => WithPhysicalMonitor(target, (handle, gate) => WritePercentCore(handle, gate, vcpCode, percent));

    /// <summary>
    /// Brightness (code <c>0x10</c>) and contrast (<c>0x12</c>) as percentages of each monitor's own
    /// maximum. Both reads use ONE physical-monitor handle. Either value is <c>null</c> when the
    /// monitor ignores the read.
    /// </summary>
    public static BrightnessContrast ReadBrightnessContrast(DdcTarget target)
    {
        // If the monitor cannot be reached, the action never runs and both values stay null, the
        // same as a monitor that ignores both reads. The bool from WithPhysicalMonitor is
        // discarded.
        var result = default(BrightnessContrast);
        WithPhysicalMonitor(target, (handle, gate) =>
        {
            // Each read is paced separately, so the contrast read waits at least
            // MinCommandInterval after the brightness read finishes. The same out variable is
            // reused for both reads.
            int? brightness = ReadCore(handle, gate, 0x10, out var raw) ? raw.Percent : null;
            int? contrast = ReadCore(handle, gate, VcpCodes.Contrast, out raw) ? raw.Percent : null;
            result = new BrightnessContrast(brightness, contrast);
            return brightness is not null || contrast is not null;
        });
        return result;
    }

    /// <summary>
    /// Write brightness and/or contrast percentages (each monitor's own maximum). Pass <c>null</c> to
    /// leave a control untouched.
    /// </summary>
    public static bool TrySetBrightnessContrast(DdcTarget target, int? brightnessPercent, int? contrastPercent)
    {
        // Asking to change nothing succeeds immediately, without opening a handle or sending
        // anything to the monitor.
        if (brightnessPercent is null && contrastPercent is null)
            return true;
        return WithPhysicalMonitor(target, (handle, gate) =>
        {
            // `&=` always evaluates its right side, so the contrast write is still attempted after
            // a failed brightness write. The result is true only if every requested write
            // succeeded.
            var ok = true;
            if (brightnessPercent is int brightness)
                ok &= WritePercentCore(handle, gate, 0x10, brightness);
            if (contrastPercent is int contrast)
                ok &= WritePercentCore(handle, gate, VcpCodes.Contrast, contrast);
            return ok;
        });
    }

    private static bool ReadCore(nint handle, DisplayGate gate, byte vcpCode, out VcpValue value)
    {
        value = default;
        // Throttle and MarkCommand bracket the native call. The timestamp is recorded even when
        // the read fails, so a failed command still counts toward pacing.
        Throttle(gate);
        var ok = Dxva2.GetVCPFeatureAndVCPFeatureReply(handle, vcpCode, out _, out var current, out var maximum);
        MarkCommand(gate);
        if (!ok)
            return false;
        value = Normalize(vcpCode, current, maximum);
        return true;
    }

    private static bool WriteCore(nint handle, DisplayGate gate, byte vcpCode, int rawValue)
    {
        Throttle(gate);
        // Negative values are raised to 0 before the unsigned cast. A direct cast would wrap a
        // negative number to a very large unsigned value.
        var ok = Dxva2.SetVCPFeature(handle, vcpCode, (uint)Math.Max(0, rawValue));
        MarkCommand(gate);
        if (!ok)
            _log.Debug("DDC write failed: VCP 0x{Code:X2} = {Value}", vcpCode, rawValue);
        return ok;
    }

    private static bool WritePercentCore(nint handle, DisplayGate gate, byte vcpCode, int percent)
    {
        // A percentage costs two paced commands, a read for the maximum and then the write. It
        // therefore takes at least one MinCommandInterval.
        percent = Math.Clamp(percent, 0, 100);
        // Some monitors do not report a usable maximum; fall back to the common 100-step range.
        var maximum = ReadCore(handle, gate, vcpCode, out var reply) && reply.Maximum > 0 ? reply.Maximum : 100;
        // Example: 37% with maximum 255 gives 94.35, which becomes 94. 50% of 255 is 127.5, which
        // Math.Round's default to-even rule makes 128.
        var raw = (int)Math.Round(percent * (double)maximum / 100);
        return WriteCore(handle, gate, vcpCode, raw);
    }

    /// <summary>
    /// Some panels report a current value whose low byte holds the real reading while the high byte
    /// carries noise; where the reported maximum fits in one byte, keep the low byte.
    /// <see cref="VcpValue.RawCurrent"/> retains the wire value.
    /// </summary>
    private static VcpValue Normalize(byte vcpCode, uint current, uint maximum)
    {
        // Only the low 16 bits of the current and maximum reply words are used.
        var low = current & 0xFFFF;
        var max = maximum & 0xFFFF;
        // Example: maximum 100 and current 0x0132 (306) give 306 > 100, so the low byte 0x32 = 50
        // is kept. When the maximum is above 255, the value is left as read.
        if (max > 0 && max <= 0xFF && low > max)
        {
            _log.Debug("DDC VCP 0x{Code:X2}: current {Current} exceeds max {Max}; using low byte.",
                vcpCode, low, max);
            low &= 0xFF;
        }
        // RawCurrent is the full unmasked 32-bit reply cast to int.
        return new VcpValue((int)low, (int)max, (int)current);
    }

    /// <summary>
    /// Resolve a target's physical monitor handle and run the command against it. All physical
    /// monitor handles are destroyed on the way out.
    /// </summary>
    private static bool WithPhysicalMonitor(DdcTarget target, Func<nint, DisplayGate, bool> action)
    {
        // Invalid targets are rejected before GetGate, so they never create a registry entry.
        if (string.IsNullOrWhiteSpace(target.GdiDeviceName) || target.PhysicalIndex < 0)
            return false;
        var gate = GetGate(target);
        // One lock both for pacing and to guarantee commands to one monitor never interleave.
        lock (gate.Sync)
        {
            // Starting from an empty array lets the finally block run cleanup even when
            // OpenPhysicalMonitors throws.
            var physicals = Array.Empty<Dxva2.PHYSICAL_MONITOR>();
            try
            {
                physicals = OpenPhysicalMonitors(target.GdiDeviceName);
                // An index past the returned count, including an empty array from a failed lookup,
                // yields false. Handles are still released in finally.
                if (target.PhysicalIndex >= physicals.Length)
                    return false;
                // The action runs inside the gate's lock with a single handle, so every command it
                // issues is serialized and paced together.
                return action(physicals[target.PhysicalIndex].hPhysicalMonitor, gate);
            }
            catch (Exception ex)
            {
                // Exceptions from the native calls or the action are logged and turned into false,
                // so callers of the public methods never see them from this path.
                _log.Warning(ex, "DDC operation failed for {Target}.", target);
                return false;
            }
            finally
            {
                ReleasePhysicalMonitors(physicals);
            }
        }
    }

    /// <summary>This monitor's pacing state, created on first contact. Monitors keep their entry forever.</summary>
    private static DisplayGate GetGate(DdcTarget target)
    {
        // The registry lock covers only lookup and insert, never bus traffic, so a slow monitor
        // cannot block commands to other monitors.
        lock (_gatesSync)
        {
            if (!_gates.TryGetValue(target.GdiDeviceName, out var gate))
            {
                gate = new DisplayGate();
                _gates[target.GdiDeviceName] = gate;
            }
            return gate;
        }
    }

    /// <summary>
    /// Wait out whatever remains of <see cref="MinCommandInterval"/> since this monitor's previous
    /// DDC command. Call under the gate's lock, immediately before the command itself.
    /// </summary>
    private static void Throttle(DisplayGate gate)
    {
        // A timestamp of 0 means this monitor has not been contacted, so the first command runs at
        // once.
        if (gate.LastCommandTimestamp == 0)
            return; // no command to this monitor yet — nothing to pace against
        // The interval is measured from the end of the previous command. Example: at 50 ms, a
        // command finished 20 ms ago gives a 30 ms wait, and one finished 60 ms ago gives a
        // negative value and no wait.
        var wait = MinCommandInterval - Stopwatch.GetElapsedTime(gate.LastCommandTimestamp);
        // The sleep holds the gate's lock, so other callers for this monitor wait behind it.
        if (wait > TimeSpan.Zero)
            Thread.Sleep(wait);
    }

    /// <summary>
    /// Record that a command to this monitor has just finished. Call under the gate's lock, right
    /// after the command, success or not.
    /// </summary>
    private static void MarkCommand(DisplayGate gate)
        => gate.LastCommandTimestamp = Stopwatch.GetTimestamp();

    internal static Dxva2.PHYSICAL_MONITOR[] OpenPhysicalMonitors(string gdiDisplayName)
    {
        // An unknown GDI name, a zero count or a failed fetch all give an empty array.
        // WithPhysicalMonitor's index check then returns false.
        var hMonitor = FindHMonitor(gdiDisplayName);
        if (hMonitor == IntPtr.Zero)
            return Array.Empty<Dxva2.PHYSICAL_MONITOR>();
        if (!Dxva2.GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, out var count) || count == 0)
            return Array.Empty<Dxva2.PHYSICAL_MONITOR>();
        var monitors = new Dxva2.PHYSICAL_MONITOR[(int)count];
        return Dxva2.GetPhysicalMonitorsFromHMONITOR(hMonitor, count, monitors)
            ? monitors
            : Array.Empty<Dxva2.PHYSICAL_MONITOR>();
    }

    internal static void ReleasePhysicalMonitors(Dxva2.PHYSICAL_MONITOR[] monitors)
    {
        if (monitors.Length == 0)
            return;
        try
        {
            // Destroys every handle obtained, not only the one the action used.
            Dxva2.DestroyPhysicalMonitors((uint)monitors.Length, monitors);
        }
        catch (Exception ex)
        {
            // Cleanup failures are only logged, so they never replace the command's result.
            _log.Debug(ex, "DestroyPhysicalMonitors failed (ignored).");
        }
    }

    private static IntPtr FindHMonitor(string gdiDisplayName)
    {
        var found = IntPtr.Zero;
        User32.MonitorEnumProc proc = (IntPtr hMonitor, IntPtr hdc, ref User32.RECT rect, IntPtr data) =>
        {
            // cbSize must be set to the extended structure's size for GetMonitorInfo to fill
            // szDevice.
            var info = new User32.MONITORINFOEX { cbSize = Marshal.SizeOf<User32.MONITORINFOEX>() };
            if (User32.GetMonitorInfo(hMonitor, ref info)
                && string.Equals(info.szDevice, gdiDisplayName, StringComparison.OrdinalIgnoreCase))
            {
                found = hMonitor;
                // The first monitor whose device name matches wins.
                return false; // stop enumerating
            }
            return true;
        };
        // The return value is not checked. When no monitor matches, found stays IntPtr.Zero.
        User32.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, proc, IntPtr.Zero);
        GC.KeepAlive(proc); // the native enumeration is synchronous, but keep the delegate explicitly alive
        return found;
    }
}
