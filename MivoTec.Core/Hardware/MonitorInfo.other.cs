/*
 * Immutable record of one display's identity, desktop position and capabilities; GdiDeviceName and
 * Name must be set when it is created. Ddc is not stored: it builds a new DdcTarget from
 * GdiDeviceName and PhysicalIndex on every read. A copy made with a with-expression that changes
 * either value therefore gets a matching DDC target automatically.
 */
namespace MivoTec.Core.Hardware;

/// <summary>
/// Immutable snapshot of one display.
/// </summary>
public sealed record MonitorInfo
{
    /// <summary>GDI device name, e.g. <c>\\.\DISPLAY1</c>.</summary>
    public required string GdiDeviceName { get; init; }

    /// <summary>
    /// Zero-based physical index of the display.
    /// </summary>
    public int PhysicalIndex { get; init; }

    /// <summary>Monitor friendly name.</summary>
    public required string Name { get; init; }

    /// <summary>Serial number decoded from the EDID; <c>null</c> when the display does not report one.</summary>
    public string? SerialNumber { get; init; }

    /// <summary>Device-instance path of the monitor.</summary>
    public string? MonitorDevicePath { get; init; }

    /// <summary>Registry key name of the monitor (DEL40F4, SAM4F63, ...).</summary>
    public string? DeviceKey { get; init; }

    /// <summary>Virtual-desktop bounds in pixels.</summary>
    public DisplayRect Bounds { get; init; }

    public bool IsPrimary { get; init; }

    /// <summary>Connection type, e.g. "HDMI" or "Displayport".</summary>
    public string? OutputConnection { get; init; }

    /// <summary>Whether the panel supports contrast control.</summary>
    public bool ContrastSupported { get; init; }

    /// <summary>The DDC handle pair used to address this monitor.</summary>
    public DdcTarget Ddc => new(GdiDeviceName, PhysicalIndex);
}
