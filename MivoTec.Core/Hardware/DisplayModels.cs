/*
 * Immutable records describe the display layout: each source is keyed by a DisplaySourceId taken
 * from a native path's adapter LUID and source id, and holds its GDI name, bounds and attached
 * target paths, while the other records hold per-screen modes, scaling levels and positions.
 */
using MivoTec.Core.Hardware.Native;

namespace MivoTec.Core.Hardware;

/// <summary>
/// Storing the adapter LUID as two halves lets the key compare and hash by value together with the
/// source id.
/// </summary>
public readonly record struct DisplaySourceId(uint AdapterLow, int AdapterHigh, uint SourceId)
{
    /// <summary>
    /// Rebuilds the native LUID from the stored halves, reversing From.
    /// </summary>
    internal DisplayConfig.LUID Adapter => new() { LowPart = AdapterLow, HighPart = AdapterHigh };

    internal static DisplaySourceId From(DisplayConfig.PATH_SOURCE_INFO source)
        => new(source.adapterId.LowPart, source.adapterId.HighPart, source.id);
}

public sealed record DisplaySource(
    DisplaySourceId Id,
    string GdiDeviceName,
    DisplayRect Bounds,
    IReadOnlyList<string> TargetDevicePaths,
    bool IsInternal)
{
    /// <summary>True if this source sits at the virtual-desktop origin (0, 0), i.e. is the primary monitor.</summary>
    public bool IsPrimary => Bounds.X == 0 && Bounds.Y == 0;

    /// <summary>True if more than one physical monitor is bound to this source (cloned output).</summary>
    public bool IsClone => TargetDevicePaths.Count > 1;
}

/// <summary>A single display mode (resolution + refresh rate) plus the monitor's orientation.</summary>
public readonly record struct DisplayMode(
    int Width,
    int Height,
    int RefreshRate,
    int X,
    int Y,
    DisplayOrientation Orientation = DisplayOrientation.Landscape)
{
    /// <summary>
    /// Uses the dimensions as stored, so 1920 and 1080 give "1920x1080".
    /// </summary>
    public string Resolution => $"{Width}x{Height}";

    /// <summary>True when the monitor is rotated (portrait or portrait-flipped).</summary>
    public bool IsPortrait
        => Orientation is DisplayOrientation.Portrait or DisplayOrientation.PortraitFlipped;

    /// <summary>
    /// Ignores rotation, so a 1080x1920 portrait mode gives LandscapeWidth 1920, LandscapeHeight
    /// 1080 and "1920x1080".
    /// </summary>
    public int LandscapeWidth => Math.Max(Width, Height);
    public int LandscapeHeight => Math.Min(Width, Height);
    public string LandscapeResolution => $"{LandscapeWidth}x{LandscapeHeight}";
}

/// <summary>The discrete resolution-scaling levels offered for a display.</summary>
public sealed record ScalingOptions(
    IReadOnlyList<int> Steps,
    int Current,
    int Recommended);

/// <summary>A mode the monitor supports.</summary>
public readonly record struct SupportedMode(int Width, int Height, int RefreshRate);

/// <summary>Desired-position entry for a display.</summary>
public readonly record struct DisplayPosition(string GdiDeviceName, int X, int Y);
