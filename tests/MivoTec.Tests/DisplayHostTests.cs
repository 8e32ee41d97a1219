/*
 * Core's display and DDC/CI jobs on the Windows display host stand-in (stubs/native, with WMI
 * from stubs/System.Management): each test writes one scenario to the file MIVOTEC_DISPLAYS names,
 * runs Core's own classes and reads the outcome back from that file.
 */
using MivoTec.Core.Hardware;

namespace MivoTec.Tests;

/// <summary>
/// Each test begins with Displays.Write, which rewrites the scenario file, so it starts from the
/// written scenario instead of whatever an earlier test changed. The assertions then read the file
/// back with Displays.Get, by section (Panel, Dell, LG) and key.
/// </summary>
public class DisplayHostTests
{
    [Fact]
    public async Task Discovery_lists_the_external_monitors_left_to_right()
    {
        Displays.Write();
        var discovery = new MonitorDiscovery();

        // Only the Dell and LG are expected, ordered by their left edges 1920 and 4480, with the
        // internal panel DISPLAY1 left out. GetConnection also hands back the input code through
        // its out parameter.
        var monitors = await discovery.DiscoverAsync();

        Assert.Equal(["DELL U2723QE", "LG HDR 4K"], monitors.Select(m => m.Name));
        Assert.Equal(["7XK2QK3", "208NTKF1A123"], monitors.Select(m => m.SerialNumber));
        Assert.Equal([new DisplayRect(1920, 0, 2560, 1440), new DisplayRect(4480, 0, 1920, 1080)], monitors.Select(m => m.Bounds));
        Assert.Equal("DisplayPort-1", discovery.GetConnection(monitors[0], out var input));
        Assert.Equal(0x0F, input);
        Assert.Equal("HDMI-1", discovery.GetConnection(monitors[1], out _));
        Assert.Equal("0x0102", discovery.GetFirmware(monitors[0]));
        Assert.Equal("Unknown", discovery.GetFirmware(monitors[1]));
    }

    [Fact]
    public void DdcChannel_writes_and_reads_percentages_of_the_monitor_maximum()
    {
        Displays.Write();
        var dell = new DdcTarget(@"\\.\DISPLAY2");

        // The Dell starts at 70 and 75 percent. Setting 50 and 25 stores raw values against the
        // monitor's maximum of 80, written as current/max: 50% of 80 is 40 and 25% of 80 is 20.
        // VCP 0x10 and 0x12 are the MCCS brightness and contrast codes.
        Assert.Equal(new BrightnessContrast(70, 75), DdcChannel.ReadBrightnessContrast(dell));
        Assert.True(DdcChannel.TrySetBrightnessContrast(dell, 50, 25));

        Assert.Equal("40/80", Displays.Get("Dell", "Vcp10"));
        Assert.Equal("20/80", Displays.Get("Dell", "Vcp12"));
        Assert.Equal(new BrightnessContrast(50, 25), DdcChannel.ReadBrightnessContrast(dell));
        // DISPLAY1 is the internal panel, so a DDC write to it is expected to fail.
        Assert.False(DdcChannel.TryWritePercent(@"\\.\DISPLAY1", 0x10, 50));
    }

    [Fact]
    public void GetSources_reports_each_source_left_to_right()
    {
        Displays.Write();

        var sources = DisplayTopology.GetSources();

        // All three sources are listed, the internal primary panel included, in left-to-right
        // order.
        Assert.Equal([@"\\.\DISPLAY1", @"\\.\DISPLAY2", @"\\.\DISPLAY3"], sources.Select(s => s.GdiDeviceName));
        Assert.True(sources[0].IsPrimary && sources[0].IsInternal);
        Assert.Equal(new DisplayRect(1920, 0, 2560, 1440), sources[1].Bounds);
        Assert.Equal(Displays.Dell, Assert.Single(sources[1].TargetDevicePaths));
        Assert.DoesNotContain(sources, s => s.IsClone);
    }

    [Fact]
    public async Task ExtendAsync_breaks_a_clone_into_extend()
    {
        // Replacing the LG's Position line with CloneOf=Dell makes the LG mirror the Dell. After
        // ExtendAsync, with a 3-second timeout, the clone key is gone, the LG is back at 4480,0
        // and there are three sources again.
        Displays.Write(Displays.Scenario.Replace("Position=4480,0", "CloneOf=Dell"));
        Assert.True(DisplayTopology.IsCloneActive());

        Assert.Equal(ChangeResult.Applied, await DisplayTopology.ExtendAsync(TimeSpan.FromSeconds(3)));

        Assert.Null(Displays.Get("LG", "CloneOf"));
        Assert.Equal("4480,0", Displays.Get("LG", "Position"));
        Assert.Equal(3, DisplayTopology.GetSources().Count);
    }

    [Fact]
    public void SetPositions_moves_the_displays_in_one_commit()
    {
        Displays.Write();

        // The targets are given out of order. The test expects all three positions applied and no
        // Pending key left on the Dell.
        var result = DisplayTopology.SetPositions(
            [new(@"\\.\DISPLAY2", 3840, 0), new(@"\\.\DISPLAY3", 1920, 0), new(@"\\.\DISPLAY1", 0, 0)]);

        Assert.Equal(ChangeResult.Applied, result);
        Assert.Equal(["0,0", "1920,0", "3840,0"], new[] { "Panel", "LG", "Dell" }.Select(s => Displays.Get(s, "Position")));
        Assert.Null(Displays.Get("Dell", "Pending"));
    }

    [Fact]
    public void SetMode_changes_resolution_and_orientation_within_the_supported_modes()
    {
        Displays.Write();

        // With a null refresh rate and Portrait, the LG ends up at 1440x2560@60 with Orientation
        // 1. 1280x720 is not among the LG's supported modes, so that call fails and the mode stays
        // as it was.
        Assert.Equal(ChangeResult.Applied, DisplayTopology.SetMode(@"\\.\DISPLAY3", 2560, 1440, null, DisplayOrientation.Portrait));

        Assert.Equal("1440x2560@60", Displays.Get("LG", "Mode"));
        Assert.Equal("1", Displays.Get("LG", "Orientation"));
        Assert.True(DisplayTopology.TryGetMode(@"\\.\DISPLAY3", out var mode) && mode.IsPortrait);
        Assert.Equal(ChangeResult.Failed, DisplayTopology.SetMode(@"\\.\DISPLAY3", 1280, 720, 60));
        Assert.Equal("1440x2560@60", Displays.Get("LG", "Mode"));
    }

    [Fact]
    public void SetPrimary_moves_every_source_so_the_new_primary_sits_at_the_origin()
    {
        Displays.Write();

        // The primary must sit at origin 0,0. The Dell was at 1920, so every source moves by
        // -1920: the Panel goes from 0 to -1920 and the LG from 4480 to 2560. Repeating the call
        // reports Unchanged.
        Assert.Equal(ChangeResult.Applied, DisplayTopology.SetPrimary(@"\\.\DISPLAY2"));

        Assert.Equal(["-1920,0", "0,0", "2560,0"], new[] { "Panel", "Dell", "LG" }.Select(s => Displays.Get(s, "Position")));
        Assert.Equal(@"\\.\DISPLAY2", DisplayTopology.GetSources().Single(s => s.IsPrimary).GdiDeviceName);
        Assert.Equal(ChangeResult.Unchanged, DisplayTopology.SetPrimary(@"\\.\DISPLAY2"));
    }

    [Fact]
    public void Scaling_is_read_and_set_in_the_driver_steps()
    {
        Displays.Write();

        // The Dell starts at 100 percent. 175 is accepted and written as Scale, and the options
        // then report current 175, recommended 150 and a top step of 300, so 350 is refused.
        Assert.True(DisplayTopology.TryGetScaling(Displays.Dell, out var percent));
        Assert.Equal(100, percent);
        Assert.Equal(ChangeResult.Applied, DisplayTopology.SetScaling(Displays.Dell, 175));

        Assert.Equal("175", Displays.Get("Dell", "Scale"));
        Assert.True(DisplayTopology.TryGetScalingOptions(Displays.Dell, out var options));
        Assert.Equal((175, 150, 300), (options.Current, options.Recommended, options.Steps[^1]));
        Assert.Equal(ChangeResult.Failed, DisplayTopology.SetScaling(Displays.Dell, 350));
    }
}
