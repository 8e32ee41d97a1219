/*
 * Core's display and DDC/CI jobs on the Windows display host stand-in (stubs/native, with WMI
 * from stubs/System.Management): each test writes one scenario to the file MIVOTEC_DISPLAYS names,
 * runs Core's own classes and reads the outcome back from that file.
 */
using MivoTec.Core.Hardware;

namespace MivoTec.Tests;

public class DisplayHostTests
{
    private const string Dell = @"\\?\DISPLAY#DELA1A7#5&1f3d1b5c&0&UID4353#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}";

    // A laptop panel (no DDC/CI) at 0,0, the LG on HDMI at the far right and the Dell on
    // DisplayPort between them; the file lists the LG before the Dell.
    private const string Scenario = $$"""
        [Machine]
        UUID=4C4C4544-0052-3910-8034-B7C04F4D3332

        [Panel]
        Gdi=\\.\DISPLAY1
        DevicePath=\\?\DISPLAY#BOE0A1C#4&2f1b3c5e&0&UID265988#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}
        Adapter=0xC3A1
        SourceId=0
        TargetId=265988
        Connector=Internal
        Position=0,0
        Mode=1920x1200@60
        Scale=150
        Ddc=0

        [LG]
        Gdi=\\.\DISPLAY3
        Name=LG HDR 4K
        DevicePath=\\?\DISPLAY#GSM5B7F#5&1f3d1b5c&0&UID4354#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}
        Adapter=0xC3A1
        SourceId=2
        TargetId=4354
        Connector=Hdmi
        Position=4480,0
        Mode=1920x1080@60
        Modes=2560x1440@60 1920x1080@60
        Ddc=1
        Vcp10=102/255
        Vcp60=0x11/0x12
        Serial=208NTKF1A123

        [Dell]
        Gdi=\\.\DISPLAY2
        Name=DELL U2723QE
        DevicePath={{Dell}}
        Adapter=0xC3A1
        SourceId=1
        TargetId=4353
        Connector=DisplayPortExternal
        Position=1920,0
        Mode=2560x1440@60
        Scale=100
        ScaleRecommended=150
        ScaleMax=300
        Ddc=1
        Vcp10=56/80
        Vcp12=60/80
        Vcp60=0x0F/0x1B
        VcpC9=0x0102/0xFFFF
        Serial=7XK2QK3

        """;

    private static string DisplaysFile => Environment.GetEnvironmentVariable("MIVOTEC_DISPLAYS")
        ?? throw new InvalidOperationException("MIVOTEC_DISPLAYS is not set: run the README's test command.");

    private static void Write(string text = Scenario)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(DisplaysFile)!);
        File.WriteAllText(DisplaysFile, text);
    }

    private static string? Get(string section, string key)
    {
        string? current = null;
        foreach (var line in File.ReadLines(DisplaysFile))
        {
            if (line.StartsWith('['))
                current = line.Trim('[', ']');
            else if (current == section && line.StartsWith(key + "="))
                return line[(key.Length + 1)..];
        }
        return null;
    }

    [Fact]
    public async Task Discovery_lists_the_external_monitors_left_to_right()
    {
        Write();
        var discovery = new MonitorDiscovery();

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
        Write();
        var dell = new DdcTarget(@"\\.\DISPLAY2");

        Assert.Equal(new BrightnessContrast(70, 75), DdcChannel.ReadBrightnessContrast(dell));
        Assert.True(DdcChannel.TrySetBrightnessContrast(dell, 50, 25));

        Assert.Equal("40/80", Get("Dell", "Vcp10"));
        Assert.Equal("20/80", Get("Dell", "Vcp12"));
        Assert.Equal(new BrightnessContrast(50, 25), DdcChannel.ReadBrightnessContrast(dell));
        Assert.False(DdcChannel.TryWritePercent(@"\\.\DISPLAY1", 0x10, 50));
    }

    [Fact]
    public void GetSources_reports_each_source_left_to_right()
    {
        Write();

        var sources = DisplayTopology.GetSources();

        Assert.Equal([@"\\.\DISPLAY1", @"\\.\DISPLAY2", @"\\.\DISPLAY3"], sources.Select(s => s.GdiDeviceName));
        Assert.True(sources[0].IsPrimary && sources[0].IsInternal);
        Assert.Equal(new DisplayRect(1920, 0, 2560, 1440), sources[1].Bounds);
        Assert.Equal(Dell, Assert.Single(sources[1].TargetDevicePaths));
        Assert.DoesNotContain(sources, s => s.IsClone);
    }

    [Fact]
    public async Task ExtendAsync_breaks_a_clone_into_extend()
    {
        Write(Scenario.Replace("Position=4480,0", "CloneOf=Dell"));
        Assert.True(DisplayTopology.IsCloneActive());

        Assert.Equal(ChangeResult.Applied, await DisplayTopology.ExtendAsync(TimeSpan.FromSeconds(3)));

        Assert.Null(Get("LG", "CloneOf"));
        Assert.Equal("4480,0", Get("LG", "Position"));
        Assert.Equal(3, DisplayTopology.GetSources().Count);
    }

    [Fact]
    public void SetPositions_moves_the_displays_in_one_commit()
    {
        Write();

        var result = DisplayTopology.SetPositions(
            [new(@"\\.\DISPLAY2", 3840, 0), new(@"\\.\DISPLAY3", 1920, 0), new(@"\\.\DISPLAY1", 0, 0)]);

        Assert.Equal(ChangeResult.Applied, result);
        Assert.Equal(["0,0", "1920,0", "3840,0"], new[] { "Panel", "LG", "Dell" }.Select(s => Get(s, "Position")));
        Assert.Null(Get("Dell", "Pending"));
    }

    [Fact]
    public void SetMode_changes_resolution_and_orientation_within_the_supported_modes()
    {
        Write();

        Assert.Equal(ChangeResult.Applied, DisplayTopology.SetMode(@"\\.\DISPLAY3", 2560, 1440, null, DisplayOrientation.Portrait));

        Assert.Equal("1440x2560@60", Get("LG", "Mode"));
        Assert.Equal("1", Get("LG", "Orientation"));
        Assert.True(DisplayTopology.TryGetMode(@"\\.\DISPLAY3", out var mode) && mode.IsPortrait);
        Assert.Equal(ChangeResult.Failed, DisplayTopology.SetMode(@"\\.\DISPLAY3", 1280, 720, 60));
        Assert.Equal("1440x2560@60", Get("LG", "Mode"));
    }

    [Fact]
    public void SetPrimary_moves_every_source_so_the_new_primary_sits_at_the_origin()
    {
        Write();

        Assert.Equal(ChangeResult.Applied, DisplayTopology.SetPrimary(@"\\.\DISPLAY2"));

        Assert.Equal(["-1920,0", "0,0", "2560,0"], new[] { "Panel", "Dell", "LG" }.Select(s => Get(s, "Position")));
        Assert.Equal(@"\\.\DISPLAY2", DisplayTopology.GetSources().Single(s => s.IsPrimary).GdiDeviceName);
        Assert.Equal(ChangeResult.Unchanged, DisplayTopology.SetPrimary(@"\\.\DISPLAY2"));
    }

    [Fact]
    public void Scaling_is_read_and_set_in_the_driver_steps()
    {
        Write();

        Assert.True(DisplayTopology.TryGetScaling(Dell, out var percent));
        Assert.Equal(100, percent);
        Assert.Equal(ChangeResult.Applied, DisplayTopology.SetScaling(Dell, 175));

        Assert.Equal("175", Get("Dell", "Scale"));
        Assert.True(DisplayTopology.TryGetScalingOptions(Dell, out var options));
        Assert.Equal((175, 150, 300), (options.Current, options.Recommended, options.Steps[^1]));
        Assert.Equal(ChangeResult.Failed, DisplayTopology.SetScaling(Dell, 350));
    }
}
