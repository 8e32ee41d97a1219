using MivoTec.Core.Configuration;
using MivoTec.Core.Engine;
using MivoTec.Core.Hardware;

namespace MivoTec.Tests;

public sealed class LayoutPlannerTests
{
    private static DisplaySource Source(string name, int width, int height, bool isInternal = false) =>
        new(new DisplaySourceId(1, 0, (uint)name[0]), name, new DisplayRect(5000, 5000, width, height), [], isInternal);

    private static readonly DisplaySource Laptop = Source("L", 1920, 1080, isInternal: true);
    private static readonly DisplaySource Left = Source("A", 2560, 1440);
    private static readonly DisplaySource Right = Source("B", 1920, 1080);

    [Theory]
    [InlineData(LayoutPreset.LMM, VerticalAlignMode.Top, "L", "L 0,0 | A 1920,0 | B 4480,0")]
    [InlineData(LayoutPreset.LMM, VerticalAlignMode.Bottom, "L", "L 0,0 | A 1920,-360 | B 4480,0")]
    [InlineData(LayoutPreset.LMM, VerticalAlignMode.Center, "A", "L -1920,180 | A 0,0 | B 2560,180")]
    [InlineData(LayoutPreset.MML, VerticalAlignMode.Top, "L", "A -4480,0 | B -1920,0 | L 0,0")]
    [InlineData(LayoutPreset.MML, VerticalAlignMode.Bottom, "B", "A -2560,-360 | B 0,0 | L 1920,0")]
    [InlineData(LayoutPreset.MLM, VerticalAlignMode.Top, "L", "A -1280,-1440 | B 1280,-1080 | L 0,0")]
    public void Places_each_display_per_preset_and_alignment_with_the_anchor_at_origin(
        LayoutPreset preset, VerticalAlignMode align, string anchor, string expected)
    {
        DisplaySource anchorSource = new[] { Laptop, Left, Right }.Single(s => s.GdiDeviceName == anchor);

        IReadOnlyList<DisplayPosition> plan = LayoutPlanner.Plan(new LayoutSettings(preset, align), Laptop, Left, Right, anchorSource);

        Assert.Equal(expected, string.Join(" | ", plan.Select(p => $"{p.GdiDeviceName} {p.X},{p.Y}")));
    }

}
