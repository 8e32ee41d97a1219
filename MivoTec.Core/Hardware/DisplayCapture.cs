/*
 * Records a monitor's current mode. Read returns null when the mode cannot be read or has no size,
 * and stores null scaling when scaling cannot be read.
 */
namespace MivoTec.Core.Hardware;

public sealed record DisplayCapture(
    int Width,
    int Height,
    int RefreshRate,
    int? Scaling,
    DisplayOrientation Orientation = DisplayOrientation.Landscape)
{
    public static DisplayCapture? Read(MonitorInfo monitor)
    {
        if (!DisplayTopology.TryGetMode(monitor.GdiDeviceName, out DisplayMode mode) ||
            mode.Width <= 0 || mode.Height <= 0)
            return null;

        int? scaling = DisplayTopology.TryGetScaling(monitor.MonitorDevicePath, out int s) ? s : null;

        // Stores the landscape width and height, with rotation kept in Orientation.
        return new DisplayCapture(mode.LandscapeWidth, mode.LandscapeHeight, mode.RefreshRate, scaling, mode.Orientation);
    }
}
