/*
 * Holds one monitor's resolved settings. A null value means no section set it, and the three
 * source strings name the section each group came from.
 */
using MivoTec.Core.Hardware;

namespace MivoTec.Core.Configuration;

public sealed record MonitorProfile
{
    public int? Brightness { get; init; }
    public bool BrightnessIsAuto { get; init; }

    public int? Contrast { get; init; }

    public int? Width { get; init; }
    public int? Height { get; init; }
    public int? RefreshRate { get; init; }
    public int? Scaling { get; init; }
    public DisplayOrientation? Orientation { get; init; }

    public string BrightnessSource { get; init; } = "";
    public string ContrastSource { get; init; } = "";
    public string DisplaySource { get; init; } = "";

    /// <summary>
    /// True when width and height are both set, or any other display value is; a lone width or
    /// height does not count.
    /// </summary>
    public bool HasDisplaySettings =>
        (Width.HasValue && Height.HasValue) || RefreshRate.HasValue || Scaling.HasValue || Orientation.HasValue;
}
