/*
 * Lists the external DDC/CI monitors for the command-line tools and the main app, each with an
 * open physical-monitor handle for raw VCP reads and writes. Discovery, connection and firmware
 * come from MonitorDiscovery. The handles of a display are opened once and kept until Dispose, so
 * a MonitorInfo handed out earlier stays usable after later refreshes.
 */
using System.Runtime.InteropServices;
using MivoTec.Core.Hardware;
using MivoTec.Core.Hardware.Native;
using CoreMonitorInfo = MivoTec.Core.Hardware.MonitorInfo;

namespace MivoTec;

public sealed class MonitorMapper : IDisposable
{
    private const int DisplayDeviceAttachedToDesktop = 0x1;

    private readonly MonitorDiscovery _discovery = new();
    private readonly Dictionary<string, Dxva2.PHYSICAL_MONITOR[]> _opened = new(StringComparer.OrdinalIgnoreCase);

    public sealed class MonitorInfo
    {
        public required string DisplayDeviceName { get; init; }
        public required string Name { get; init; }
        public string? SerialNumber { get; init; }
        public IntPtr PhysicalHandle { get; init; }
        public DisplayRect Bounds { get; init; }
        public bool ContrastSupported { get; init; }
        internal CoreMonitorInfo Discovered { get; init; } = null!;
    }

    /// <summary>External monitors that answer DDC/CI, left to right.</summary>
    public List<MonitorInfo> GetDdcCapableMonitors()
    {
        var monitors = new List<MonitorInfo>();
        foreach (var found in _discovery.Discover())
        {
            monitors.Add(new MonitorInfo
            {
                DisplayDeviceName = found.GdiDeviceName,
                Name = found.Name,
                SerialNumber = found.SerialNumber,
                PhysicalHandle = PhysicalHandle(found),
                Bounds = found.Bounds,
                ContrastSupported = found.ContrastSupported,
                Discovered = found
            });
        }
        return monitors;
    }

    /// <summary>GDI names of the displays attached to the desktop, with or without DDC/CI.</summary>
    public IEnumerable<string> GetActiveDisplayDeviceNames()
    {
        var names = new List<string>();
        for (uint i = 0; ; i++)
        {
            var device = new User32.DISPLAY_DEVICE { cb = Marshal.SizeOf<User32.DISPLAY_DEVICE>() };
            if (!User32.EnumDisplayDevices(null, i, ref device, 0))
                break;
            if ((device.StateFlags & DisplayDeviceAttachedToDesktop) != 0)
                names.Add(device.DeviceName);
        }
        return names;
    }

    public string GetConnection(MonitorInfo monitor, out int? inputCode) =>
        _discovery.GetConnection(monitor.Discovered, out inputCode) ?? "Unknown";

    public string? GetFirmware(MonitorInfo monitor) => _discovery.GetFirmware(monitor.Discovered);

    public bool TryReadVcp(IntPtr physicalHandle, byte code, out uint current, out uint max)
    {
        current = max = 0;
        return physicalHandle != IntPtr.Zero
               && Dxva2.GetVCPFeatureAndVCPFeatureReply(physicalHandle, code, out _, out current, out max);
    }

    /// <summary>
    /// Writes a 0..100 percent of the monitor's maximum, then reads the value back as a percent.
    /// </summary>
    public bool TrySetVcpPercent(IntPtr physicalHandle, byte code, int percent, out double appliedPercent)
    {
        appliedPercent = 0;
        if (!TryReadVcp(physicalHandle, code, out _, out uint max) || max == 0)
            return false;
        uint raw = (uint)Math.Round(Math.Clamp(percent, 0, 100) * (double)max / 100);
        if (!Dxva2.SetVCPFeature(physicalHandle, code, raw))
            return false;
        appliedPercent = TryReadVcp(physicalHandle, code, out uint current, out max) && max > 0
            ? current * 100.0 / max
            : percent;
        return true;
    }

    private IntPtr PhysicalHandle(CoreMonitorInfo monitor)
    {
        lock (_opened)
        {
            if (!_opened.TryGetValue(monitor.GdiDeviceName, out var physicals))
            {
                physicals = DdcChannel.OpenPhysicalMonitors(monitor.GdiDeviceName);
                _opened[monitor.GdiDeviceName] = physicals;
            }
            return monitor.PhysicalIndex < physicals.Length ? physicals[monitor.PhysicalIndex].hPhysicalMonitor : IntPtr.Zero;
        }
    }

    public void Dispose()
    {
        lock (_opened)
        {
            foreach (var physicals in _opened.Values)
                DdcChannel.ReleasePhysicalMonitors(physicals);
            _opened.Clear();
        }
    }
}
