/*
 * Computes the target origin of the laptop panel and the two externals for a layout preset. The
 * anchor display always sits at (0,0) and the others are placed relative to it:
 * - LMM: laptop, left, right from left to right;
 * - MML: left, right, laptop from left to right;
 * - MLM: the externals side by side, bottom-aligned in their row, with the laptop centred below.
 * In LMM and MML each display is aligned to the one it is placed against by VerticalAlign (Top:
 * same top edge, Center: same centre line, Bottom: same bottom edge).
 */
using MivoTec.Core.Configuration;
using MivoTec.Core.Hardware;

namespace MivoTec.Core.Engine;

public static class LayoutPlanner
{
    public static IReadOnlyList<DisplayPosition> Plan(LayoutSettings settings, DisplaySource? laptop,
        DisplaySource? left, DisplaySource? right, DisplaySource anchor)
    {
        // The row in display order, with each display's origin in the row's own coordinates.
        List<DisplaySource> row = settings.Preset switch
        {
            LayoutPreset.MML => Present(left, right, laptop),
            LayoutPreset.MLM => Present(left, right),
            _ => Present(laptop, left, right)
        };

        var scene = new Dictionary<DisplaySource, (int X, int Y)>();
        if (settings.Preset == LayoutPreset.MLM)
        {
            int rowHeight = row.Count == 0 ? 0 : row.Max(s => s.Bounds.Height);
            int x = 0;
            foreach (DisplaySource source in row)
            {
                scene[source] = (x, rowHeight - source.Bounds.Height);
                x += source.Bounds.Width;
            }

            if (laptop is not null)
                scene[laptop] = ((x - laptop.Bounds.Width) / 2, rowHeight);
        }
        else
        {
            // Each display is aligned to the anchor when the anchor is in the row, else to the
            // first display of the row.
            DisplaySource reference = row.Contains(anchor) ? anchor : row.FirstOrDefault() ?? anchor;
            int x = 0;
            foreach (DisplaySource source in row)
            {
                scene[source] = (x, AlignOffset(settings.VerticalAlign, reference.Bounds.Height, source.Bounds.Height));
                x += source.Bounds.Width;
            }
        }

        // The anchor moves to (0,0) and everything else moves with it.
        (int X, int Y) origin = scene.TryGetValue(anchor, out var at) ? at : (0, 0);
        scene[anchor] = origin;
        return scene
            .Select(kv => new DisplayPosition(kv.Key.GdiDeviceName, kv.Value.X - origin.X, kv.Value.Y - origin.Y))
            .ToList();
    }

    /// <summary>
    /// Example: refHeight 1080 and height 1440 give Center -180 and Bottom -360.
    /// </summary>
    private static int AlignOffset(VerticalAlignMode align, int refHeight, int height) => align switch
    {
        VerticalAlignMode.Center => (refHeight - height) / 2,
        VerticalAlignMode.Bottom => refHeight - height,
        _ => 0
    };

    private static List<DisplaySource> Present(params DisplaySource?[] sources) =>
        sources.Where(s => s is not null).Select(s => s!).ToList();
}
