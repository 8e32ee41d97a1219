/*
 * An immutable record describing one DDC-capable monitor as discovery found it. Ddc is rebuilt
 * from GdiDeviceName and PhysicalIndex on each access, and DeviceKey, when present, is the key
 * GetConnection and GetFirmware cache under; otherwise they use the Ddc text.
 */
namespace MivoTec.Core.Hardware;

public sealed record MonitorInfo
{
    public required string GdiDeviceName { get; init; }
    public required int PhysicalIndex { get; init; }
    public required string Name { get; init; }

    /// <summary>EDID/WMI serial number; null when unavailable (matching then falls back to Name).</summary>
    public string? SerialNumber { get; init; }
    public string? MonitorDevicePath { get; init; }

    public DdcTarget Ddc => new(GdiDeviceName, PhysicalIndex);

    /// <summary>Case-insensitive stable adapter key used to join DisplayConfig paths, WMI, and EDID EEPROM.</summary>
    public string? DeviceKey { get; init; }

    public DisplayRect Bounds { get; init; }
    public bool IsPrimary { get; init; }

    /// <summary>Output name the adapter predicts (from Windows' output-technology heuristic) — may be wrong
    /// for e.g. a monitor hanging off a dock.</summary>
    public string? OutputConnection { get; init; }

    public bool ContrastSupported { get; init; }
}
