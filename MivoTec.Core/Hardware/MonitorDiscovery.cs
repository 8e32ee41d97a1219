/*
 * Builds the list of external monitors that answer DDC/CI. It walks every GDI display, opens that
 * display's physical monitors, pairs each one with an active display path on the same adapter, and
 * probes it over the DDC channel. The results are sorted by screen position and returned as
 * immutable MonitorInfo records, whose Ddc target later drives GetConnection and GetFirmware. A
 * static semaphore lets only one discovery run at a time across all instances. The per-instance
 * caches for connector and firmware share one lock and are emptied at the start of each discovery
 * run.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using MivoTec.Core.Hardware.Native;
using Serilog;

namespace MivoTec.Core.Hardware;

public sealed class MonitorDiscovery
{
    private static readonly ILogger _log = Log.ForContext<MonitorDiscovery>();
    /// <summary>
    /// Static, so every instance shares it: at most one discovery, sync or async, runs in the
    /// process at a time.
    /// </summary>
    private static readonly SemaphoreSlim _discoveryGate = new(1, 1);
    public static TimeSpan DefaultRetryDelay { get; } = TimeSpan.FromMilliseconds(1500);
    /// <summary>
    /// Keyed by CacheKey, case-insensitive. It holds only input sources that decoded to a known
    /// name, with the raw code kept beside the name.
    /// </summary>
    private readonly Dictionary<string, (string Name, int? InputCode)> _connectionCache =
        new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> _firmwareCache = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Guards both caches, because discovery runs on a pool thread while the getters may run on any
    /// thread.
    /// </summary>
    private readonly object _cacheSync = new();

    /// <summary>
    /// Runs discovery on the thread pool. While fewer than expectedCount monitors appear, it
    /// repeats discovery up to maxRetries more times with retryDelay (default 1.5 s) between runs,
    /// so the defaults allow at most four runs. With expectedCount 0 it never retries. A short
    /// result is logged and still returned, not thrown.
    /// </summary>
    public async Task<IReadOnlyList<MonitorInfo>> DiscoverAsync(
        int expectedCount = 0,
        int maxRetries = 3,
        TimeSpan? retryDelay = null,
        CancellationToken cancellationToken = default)
    {
        // Acquired outside the try: if cancellation throws here the gate was never taken, so it
        // must not be released.
        await _discoveryGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var monitors = await Task.Run(() => DiscoverCore(), cancellationToken)
                .ConfigureAwait(false);

            for (var retry = 1; monitors.Count < expectedCount && retry <= maxRetries; retry++)
            {
                _log.Warning(
                    "Discovery found {Actual} monitors (expected {Expected}); retry {Retry}/{Max}.",
                    monitors.Count, expectedCount, retry, maxRetries);
                await Task.Delay(retryDelay ?? DefaultRetryDelay, cancellationToken).ConfigureAwait(false);
                monitors = await Task.Run(() => DiscoverCore(), cancellationToken)
                    .ConfigureAwait(false);
            }

            if (monitors.Count < expectedCount)
            {
                _log.Warning(
                    "Discovery still found {Actual} monitors (expected {Expected}); continuing.",
                    monitors.Count, expectedCount);
            }

            return monitors;
        }
        finally
        {
            _discoveryGate.Release();
        }
    }

    /// <summary>
    /// Blocking variant on the same gate, so it waits behind any running DiscoverAsync. It makes a
    /// single run with no retries.
    /// </summary>
    public IReadOnlyList<MonitorInfo> Discover()
    {
        _discoveryGate.Wait();
        try
        {
            return DiscoverCore();
        }
        finally
        {
            _discoveryGate.Release();
        }
    }

    private IReadOnlyList<MonitorInfo> DiscoverCore()
    {
        var started = Stopwatch.StartNew();
        // Clearing here means connector and firmware values are read again from the monitor after
        // every discovery.
        lock (_cacheSync)
        {
            _connectionCache.Clear();
            _firmwareCache.Clear();
        }

        // Groups active display paths by GDI device name, so each adapter's paths can be matched
        // only against that adapter's physical monitors.
        var targetsByGdi = DisplayTargets.GetActive()
            .GroupBy(t => t.GdiDeviceName, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.ToList(), StringComparer.OrdinalIgnoreCase);
        var wmi = WmiMonitorIds.Read();

        var monitors = new List<MonitorInfo>();

        foreach (var display in EnumerateDisplays())
        {
            targetsByGdi.TryGetValue(display.GdiDeviceName, out var pathsOnAdapter);
            // A private copy per display: matched paths are removed, so a later physical monitor
            // on the same adapter cannot claim them.
            var remainingPaths = pathsOnAdapter is not null ? new List<DisplayTarget>(pathsOnAdapter) : new List<DisplayTarget>();

            var adapterMonitorNames = GetMonitorDisplayDevices(display.GdiDeviceName);

            for (var physicalIndex = 0; physicalIndex < display.PhysicalDescriptions.Count; physicalIndex++)
            {
                var description = display.PhysicalDescriptions[physicalIndex];
                var target = MatchTarget(remainingPaths, description, display.PhysicalDescriptions.Count);
                if (target is not null)
                {
                    remainingPaths.Remove(target);
                }

                // Checked after the removal, so an internal panel's path is used up and cannot be
                // matched to an external monitor next.
                if (target?.IsInternal == true)
                {
                    _log.Debug("Skipping internal display {Gdi} ({Name}).",
                        display.GdiDeviceName, target.FriendlyName);
                    continue;
                }

                var ddc = new DdcTarget(display.GdiDeviceName, physicalIndex);
                // Monitors that answer neither probe are left out of the result entirely.
                if (!HasDdcCi(ddc))
                {
                    _log.Debug("Skipping {Target} ({Desc}): no DDC/CI response.", ddc, description);
                    continue;
                }

                // Only whether the read succeeded is kept; it becomes ContrastSupported.
                var contrastSupported = DdcChannel.TryRead(ddc, VcpCodes.Contrast, out _);
                // Without a matched path the lookup uses an empty key. When nothing is found,
                // identity keeps its default, so SerialNumber stays null and no WMI name is
                // available to ResolveName.
                wmi.TryGetValue(target?.DeviceKey ?? "", out var identity);
                // Adapter names are taken by position. If the adapter lists fewer devices than
                // there are physical monitors, the name is null and ResolveName moves on to the
                // next source.
                string? adapterName = physicalIndex < adapterMonitorNames.Count ? adapterMonitorNames[physicalIndex] : null;
                var name = ResolveName(target?.FriendlyName, adapterName, description, identity.FriendlyName);

                // Empty device paths and keys are stored as null, so CacheKey falls back to the
                // DDC target text.
                var monitor = new MonitorInfo
                {
                    GdiDeviceName = display.GdiDeviceName,
                    PhysicalIndex = physicalIndex,
                    Name = name,
                    SerialNumber = identity.SerialNumber,
                    MonitorDevicePath = target?.DevicePath is { Length: > 0 } path ? path : null,
                    DeviceKey = target?.DeviceKey?.Length > 0 ? target.DeviceKey : null,
                    Bounds = display.Bounds,
                    IsPrimary = display.IsPrimary,
                    OutputConnection = target?.ConnectionName,
                    ContrastSupported = contrastSupported
                };

                if (target is null)
                {
                    _log.Warning("No display path matched {Target} ({Desc}); serial number unknown.", ddc, description);
                }

                monitors.Add(monitor);
            }
        }

        // Left-to-right, then top-to-bottom.
        monitors.Sort((a, b) => a.Bounds.X == b.Bounds.X
            ? a.Bounds.Y.CompareTo(b.Bounds.Y)
            : a.Bounds.X.CompareTo(b.Bounds.X));

        foreach (var monitor in monitors)
        {
            _log.Information(
                "Monitor: Name={Name}, Target={Target}, Serial={Serial}, Bounds={Bounds}, Primary={Primary}, Output={Output}, Contrast={Contrast}",
                monitor.Name, monitor.Ddc, monitor.SerialNumber ?? "N/A", monitor.Bounds,
                monitor.IsPrimary, monitor.OutputConnection ?? "N/A", monitor.ContrastSupported);
        }

        _log.Information("Discovery found {Count} DDC-capable monitors in {ElapsedMs} ms.",
            monitors.Count, started.ElapsedMilliseconds);
        return monitors;
    }

    /// <summary>
    /// Matches a physical monitor to a discovered display path. Order: single-on-adapter shortcut,
    /// physical description contains the path's friendly name, sole candidate left.
    /// </summary>
    private static DisplayTarget? MatchTarget(
        List<DisplayTarget> candidates,
        string description,
        int physicalCount)
    {
        if (candidates.Count == 0) return null;
        // With two paths but only one physical monitor, this shortcut is skipped and the name test
        // decides.
        if (candidates.Count == 1 && physicalCount == 1) return candidates[0];

        var byName = candidates.FirstOrDefault(t =>
            t.FriendlyName.Length > 0 &&
            description.Contains(t.FriendlyName, StringComparison.OrdinalIgnoreCase));
        if (byName is not null) return byName;
        // Example: paths A and B remain and the description mentions neither, so two candidates
        // give null. Once one path is used up, the last one is returned even without a name match.
        return candidates.Count == 1 ? candidates[0] : null;
    }

    /// <summary>
    /// Prefers the path name, then the adapter's device string, then the physical description,
    /// falling back to "Monitor". A result containing "Generic" is replaced by a non-blank WMI
    /// name. For example, an empty path name, adapter string "Generic PnP Monitor" and WMI name
    /// "Office 27" give "Office 27".
    /// </summary>
    private static string ResolveName(
        string? edidName,
        string? adapterMonitorName,
        string physicalDescription,
        string? wmiName)
    {
        var name = FirstNonEmpty(edidName, adapterMonitorName, physicalDescription) ?? "Monitor";
        if (name.Contains("Generic", StringComparison.OrdinalIgnoreCase) &&
            !string.IsNullOrWhiteSpace(wmiName))
        {
            name = wmiName;
        }
        return name.Trim();
    }

    private static string? FirstNonEmpty(params string?[] values) =>
        values.FirstOrDefault(v => !string.IsNullOrWhiteSpace(v))?.Trim();

    /// <summary>
    /// Counts a monitor as DDC/CI-capable when either read succeeds. The input-source read is tried
    /// only if the first read fails.
    /// </summary>
    private static bool HasDdcCi(DdcTarget ddc) =>
        DdcChannel.TryRead(ddc, 0x10, out _) ||
        DdcChannel.TryRead(ddc, VcpCodes.InputSource, out _);

    /// <summary>
    /// Returns the cached name and code when present; otherwise it reads the input source and
    /// decodes its low byte. Only decoded results are cached. A failed or unknown read is tried
    /// again on the next call, and meanwhile returns OutputConnection (or "Unknown") with inputCode
    /// null.
    /// </summary>
    public string? GetConnection(MonitorInfo monitor, out int? inputCode)
    {
        var cacheKey = CacheKey(monitor);
        lock (_cacheSync)
        {
            if (_connectionCache.TryGetValue(cacheKey, out var cached))
            {
                inputCode = cached.InputCode;
                return cached.Name;
            }
        }

        if (DdcChannel.TryRead(monitor.Ddc, VcpCodes.InputSource, out var value))
        {
            // Only the low byte identifies the input: a raw value of 0x0111 gives 0x11 = 17, which
            // maps to HDMI-1.
            var code = value.RawCurrent & 0xFF;
            var name = InputSourceName(code);
            if (name is not null)
            {
                lock (_cacheSync)
                {
                    _connectionCache[cacheKey] = (name, code);
                }
                inputCode = code;
                return name;
            }
        }

        inputCode = null;
        return monitor.OutputConnection ?? "Unknown";
    }

    /// <summary>
    /// Tries two codes in order and takes the first read whose Maximum is above zero, formatting
    /// RawCurrent as four hex digits (258 becomes 0x0102). "Unknown" is cached too, so a monitor
    /// without this value is not queried again until the next discovery.
    /// </summary>
    public string GetFirmware(MonitorInfo monitor)
    {
        var cacheKey = CacheKey(monitor);
        lock (_cacheSync)
        {
            if (_firmwareCache.TryGetValue(cacheKey, out var cached))
            {
                return cached;
            }
        }

        var result = "Unknown";
        foreach (var code in new byte[] { VcpCodes.FirmwareLevel, 0xC8 })
        {
            if (DdcChannel.TryRead(monitor.Ddc, code, out var value) && value.Maximum > 0)
            {
                result = $"0x{value.RawCurrent:X4}";
                break;
            }
        }

        lock (_cacheSync)
        {
            _firmwareCache[cacheKey] = result;
        }
        return result;
    }

    /// <summary>
    /// DeviceKey when known; otherwise the DDC target text, such as DISPLAY1#1 for the second
    /// physical monitor on DISPLAY1.
    /// </summary>
    private static string CacheKey(MonitorInfo monitor) =>
        monitor.DeviceKey ?? monitor.Ddc.ToString();

    /// <summary>
    /// Unlisted codes give null, which makes GetConnection fall back to OutputConnection without
    /// caching.
    /// </summary>
    private static string? InputSourceName(int code) => code switch
    {
        1 => "VGA-1",
        2 => "VGA-2",
        3 => "DVI-1",
        4 => "DVI-2",
        15 => "DisplayPort-1",
        16 => "DisplayPort-2",
        17 => "HDMI-1",
        18 => "HDMI-2",
        21 or 22 or 23 => "USB-C/TBT (Alt DP)",
        25 => "Thunderbolt (Alt DP)",
        27 => "USB-C (Alt DP)",
        _ => null
    };

    /// <summary>
    /// Holds the per-display data captured during enumeration, so later matching needs no further
    /// native calls per display.
    /// </summary>
    private sealed record DisplaySnapshot(
        string GdiDeviceName,
        DisplayRect Bounds,
        bool IsPrimary,
        IReadOnlyList<string> PhysicalDescriptions);

    private static List<DisplaySnapshot> EnumerateDisplays()
    {
        var hMonitors = new List<nint>();
        // Only collects handles; every query on them happens after the enumeration returns.
        User32.MonitorEnumProc callback = (nint hMonitor, nint hdc, ref User32.RECT rect, nint data) =>
        {
            hMonitors.Add(hMonitor);
            return true;
        };
        User32.EnumDisplayMonitors(nint.Zero, nint.Zero, callback, nint.Zero);
        // Keeps the delegate reachable until the native enumeration has returned, so it cannot be
        // collected while native code may still call it.
        GC.KeepAlive(callback);

        var results = new List<DisplaySnapshot>();
        foreach (var hMonitor in hMonitors)
        {
            var info = new User32.MONITORINFOEX { cbSize = Marshal.SizeOf<User32.MONITORINFOEX>() };
            if (!User32.GetMonitorInfo(hMonitor, ref info))
            {
                continue;
            }
            if (string.IsNullOrWhiteSpace(info.szDevice))
            {
                continue;
            }

            // Win32 rectangles hold edges, so width and height are Right minus Left and Bottom
            // minus Top.
            var r = info.rcMonitor;
            // Bit 0x0001 of dwFlags becomes IsPrimary.
            results.Add(new DisplaySnapshot(
                info.szDevice,
                new DisplayRect(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top),
                (info.dwFlags & 0x0001) != 0, ReadPhysicalDescriptions(hMonitor)));
        }
        return results;
    }

    /// <summary>
    /// Returns one description per physical monitor, and DiscoverCore uses each description's
    /// position as its DDC index. The list is empty when the count or the handles cannot be
    /// obtained.
    /// </summary>
    private static IReadOnlyList<string> ReadPhysicalDescriptions(nint hMonitor)
    {
        if (!Dxva2.GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, out var count) || count == 0)
        {
            return Array.Empty<string>();
        }

        var physical = new Dxva2.PHYSICAL_MONITOR[count];
        if (!Dxva2.GetPhysicalMonitorsFromHMONITOR(hMonitor, count, physical))
        {
            return Array.Empty<string>();
        }

        // The descriptions are copied into strings before the finally releases the handles, so no
        // handle is held past this call.
        try
        {
            return physical.Select(p => p.szPhysicalMonitorDescription ?? "").ToArray();
        }
        finally
        {
            Dxva2.DestroyPhysicalMonitors(count, physical);
        }
    }

    /// <summary>Reads display-device names from one adapter.</summary>
    private static List<string> GetMonitorDisplayDevices(string gdiDeviceName)
    {
        var monitors = new List<string>();
        // Enumerates child devices by index until the call fails. The list order is what
        // DiscoverCore pairs with physicalIndex.
        for (uint i = 0; ; i++)
        {
            var device = new User32.DISPLAY_DEVICE { cb = Marshal.SizeOf<User32.DISPLAY_DEVICE>() };
            if (!User32.EnumDisplayDevices(gdiDeviceName, i, ref device, 0))
            {
                break;
            }
            monitors.Add(device.DeviceString ?? "");
        }
        return monitors;
    }
}
