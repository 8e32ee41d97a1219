namespace MivoTec.Tests;

/// <summary>GetVCP and SetVCP through their entry points on the display stand-in.</summary>
public sealed class VcpToolTests
{
    private static (int Exit, string Out, string Err) Get(params string[] args) => EntryPoint.Run("GetVCP", args);
    private static (int Exit, string Out, string Err) Set(params string[] args) => EntryPoint.Run("SetVCP", args);

    [Fact]
    public void List_prints_both_external_monitors()
    {
        Displays.Write();

        var (exit, output, _) = Get("-list");

        Assert.Equal(0, exit);
        Assert.Contains("""
            Display     : \\.\DISPLAY2 (#2)
            Name        : DELL U2723QE
            Serial      : 7XK2QK3
            Bounds      : X=1920, Y=0, W=2560, H=1440
            Connection  : DisplayPort-1 (0x0F)
            Firmware    : 0x0102
            Brightness  : 56/80
            Contrast    : 60/80
            """, output.ReplaceLineEndings("\n"));
        Assert.Contains("Display     : \\\\.\\DISPLAY3 (#3)\nName        : LG HDR 4K\nSerial      : 208NTKF1A123", output.ReplaceLineEndings("\n"));
        Assert.Contains("Connection  : HDMI-1 (0x11)\nFirmware    : Unknown\nBrightness  : 102/255\nContrast    : n/a", output.ReplaceLineEndings("\n"));
        // DISPLAY1 is left out of the listing. Asking for it by number later gives exit code 4,
        // not the 3 given for a display that does not exist.
        Assert.DoesNotContain("DISPLAY1", output);
    }

    [Fact]
    public void Get_reads_a_code_by_display_serial_or_all()
    {
        // The LG brightness is changed to 300/400 so that the -all line for it shows a value the
        // default scenario does not hold.
        Displays.Write(Displays.Scenario.Replace("Vcp10=102/255", "Vcp10=300/400"));

        var (exit, output, _) = Get("-display", "2", "-code", "0x10");
        Assert.Equal((0, "56/80"), (exit, output.Trim()));
        // Serial matching ignores case. Code 18 is decimal for 0x12, so this reads the Dell
        // contrast of 60/80.
        Assert.Equal("60/80", Get("-serial", "7xk2qk3", "-code", "18").Out.Trim());
        (exit, output, _) = Get("-all", "-code", "0x10");
        Assert.Equal(0, exit);
        Assert.Contains(@"\\.\DISPLAY2 DELL U2723QE 7XK2QK3 : 56/80", output);
        Assert.Contains(@"\\.\DISPLAY3 LG HDR 4K 208NTKF1A123 : 300/400", output);
        Assert.Contains("Completed. Success=2, Failed=0", output);
    }

    [Fact]
    public void Set_writes_the_value_and_reports_it_read_back()
    {
        Displays.Write();

        // Values are raw, not percentages. 40 becomes 40/80 on the Dell, 200 becomes 200/255 on
        // the LG, and 30 under -all gives 30/80 and 30/255.
        var (exit, output, _) = Set("-serial", "7XK2QK3", "-code", "0x10", "-value", "40");
        Assert.Equal(0, exit);
        Assert.Contains("VCP 0x10: 56/80 -> 40/80", output);
        Assert.Equal("40/80", Displays.Get("Dell", "Vcp10"));
        Assert.Equal("40/80", Get("-serial", "7XK2QK3", "-code", "0x10").Out.Trim());

        Assert.Equal(0, Set("-display", "3", "-code", "0x10", "-value", "200").Exit);
        Assert.Equal("200/255", Displays.Get("LG", "Vcp10"));

        (exit, output, _) = Set("-all", "-code", "0x10", "-value", "30");
        Assert.Equal(0, exit);
        Assert.Contains("VCP 0x10: 40/80 -> 30/80", output);
        Assert.Contains("VCP 0x10: 200/255 -> 30/255", output);
    }

    /// <summary>
    /// The exit codes are 3 for a display number with no monitor, 4 for DISPLAY1 and 6 for an
    /// unknown serial. They are 2 for bad arguments, such as -list combined with -code or a missing
    /// -code.
    /// </summary>
    [Theory]
    [InlineData(3, "-display", "9", "-code", "0x10")]
    [InlineData(4, "-display", "1", "-code", "0x10")]
    [InlineData(6, "-serial", "NOPE", "-code", "0x10")]
    [InlineData(2, "-list", "-code", "0x10")]
    [InlineData(2, "-display", "2")]
    public void Get_exit_codes_for_missing_targets_and_bad_arguments(int expected, params string[] args)
    {
        Displays.Write();

        Assert.Equal(expected, Get(args).Exit);
    }

    [Theory]
    [InlineData(3, "-display", "9", "-code", "0x10", "-value", "1")]
    [InlineData(4, "-display", "1", "-code", "0x10", "-value", "1")]
    [InlineData(6, "-serial", "NOPE", "-code", "0x10", "-value", "1")]
    [InlineData(2, "-serial", "7XK2QK3", "-code", "0x10")]
    public void Set_exit_codes_for_missing_targets_and_bad_arguments(int expected, params string[] args)
    {
        Displays.Write();

        Assert.Equal(expected, Set(args).Exit);
        // Every failing case must leave the Dell brightness at its scenario value of 56/80.
        Assert.Equal("56/80", Displays.Get("Dell", "Vcp10"));
    }
}
