/*
 * Checks how Core reads configuration INI text in four areas: merging a monitor's profile from
 * position, model and serial sections, the model whitelist, the layout preset and alignment, and
 * how ForceLeft and ForceRight rules are ranked. Each test parses INI text with IniDataParser and
 * asserts only on Core's results, so the INI strings are the inputs to read.
 */
using IniParser.Model;
using IniParser.Parser;
using MivoTec.Core.Configuration;
using MivoTec.Core.Hardware;

namespace MivoTec.Tests;

public sealed class ConfigurationRuleTests
{
    private static IniData Parse(string text) => new IniDataParser().Parse(text);

    /// <summary>
    /// All test monitors share the same GDI name and physical index 0, so only the model name and
    /// serial differ between cases.
    /// </summary>
    private static MonitorInfo Monitor(string name, string? serial = null) =>
        new() { GdiDeviceName = @"\\.\DISPLAY2", PhysicalIndex = 0, Name = name, SerialNumber = serial };

    [Fact]
    public void Profile_takes_position_then_model_then_serial_sections()
    {
        IniData ini = Parse("""
            [Monitor 1]
            Brightness = 40
            Contrast = 30
            Resolution = 1280x720
            [DELL U2720Q]
            Brightness = 60
            Resolution = 2160x3840
            RefreshRate = 60
            Scaling = 130
            [Monitor#SN1]
            Brightness = Auto
            Scaling = 150
            Orientation = Portrait
            """);

        // The monitor at index 0 matches [Monitor 1], its model matches [DELL U2720Q] and serial
        // SN1 matches [Monitor#SN1]. Later kinds override earlier ones key by key, so Brightness =
        // Auto from the serial section beats 60 and 40, while Contrast 30 comes only from the
        // position section.
        MonitorProfile profile = ProfileResolver.Resolve(ini, Monitor("DELL U2720Q", "SN1"), 0);

        Assert.Null(profile.Brightness);
        Assert.True(profile.BrightnessIsAuto);
        Assert.Equal("Monitor#SN1", profile.BrightnessSource);
        Assert.Equal((30, "Monitor 1"), (profile.Contrast, profile.ContrastSource));
        // Resolution 2160x3840 from the model section is expected back as Width 3840 and Height
        // 2160 at 60 Hz. Portrait comes separately, from the serial section.
        Assert.Equal((3840, 2160, 60), (profile.Width, profile.Height, profile.RefreshRate));
        Assert.Equal((150, DisplayOrientation.Portrait), (profile.Scaling, profile.Orientation));

        // Index 1, model LG and no serial match no section, so the defaults of 75 apply and no
        // display settings are flagged.
        MonitorProfile other = ProfileResolver.Resolve(ini, Monitor("LG", serial: null), 1);
        Assert.Equal((75, 75, false), (other.Brightness, other.Contrast, other.HasDisplaySettings));
    }

    [Fact]
    public void Whitelist_is_empty_for_all_or_lists_model_names()
    {
        // An empty Whitelist admits any model. A list is split on semicolons and compared ignoring
        // case and surrounding spaces, and a null name is rejected.
        Assert.True(ProfileResolver.IsWhitelisted(Parse("[Monitors]\nWhitelist =\n"), "Any"));
        IniData ini = Parse("[Monitors]\nWhitelist = DELL U2720Q; LG 27UL850\n");
        Assert.True(ProfileResolver.IsWhitelisted(ini, " dell u2720q "));
        Assert.False(ProfileResolver.IsWhitelisted(ini, "Samsung"));
        Assert.False(ProfileResolver.IsWhitelisted(ini, null));
    }

    /// <summary>
    /// Case three shows that an unrecognised VerticalAlign ("sideways") gives Top even with
    /// AlignBottom = yes. Case four shows the monitor's model section overriding [Layout], with
    /// PresetSource naming that section.
    /// </summary>
    [Theory]
    [InlineData("[Layout]\nPreset = mml\nVerticalAlign = middle", LayoutPreset.MML, VerticalAlignMode.Center, "Layout")]
    [InlineData("[Layout]\nAlignBottom = yes", LayoutPreset.LMM, VerticalAlignMode.Bottom, "Layout")]
    [InlineData("[Layout]\nPreset = 1\nVerticalAlign = sideways\nAlignBottom = yes", LayoutPreset.LMM, VerticalAlignMode.Top, "Layout")]
    [InlineData("[Layout]\nPreset = LMM\n[DELL U2720Q]\nPreset = Free\nVerticalAlign = Bottom", LayoutPreset.FREE, VerticalAlignMode.Bottom, "DELL U2720Q")]
    public void Layout_resolves_preset_and_alignment(string text, LayoutPreset preset, VerticalAlignMode align, string source)
    {
        LayoutSettings settings = LayoutResolver.Resolve(Parse(text), [Monitor("DELL U2720Q")]);

        Assert.Equal((preset, align, source), (settings.Preset, settings.VerticalAlign, settings.PresetSource));
    }

    [Theory]
    [InlineData("", ForceDecision.None)]
    [InlineData("[ForceLeft]\nConnection = DP\n[ForceRight]\nConnection = HDMI", ForceDecision.BLeft)]
    [InlineData("[ForceLeft]\nName = Model A\nConnection = DisplayPort", ForceDecision.ALeft)]
    [InlineData("[ForceLeft]\nName = Model A\n[ForceRight]\nSerial = sa", ForceDecision.BLeft)]
    [InlineData("[ForceRight]\nSerialFile = force-test-serials.txt", ForceDecision.BLeft)]
    public void Force_rules_rank_serial_over_name_over_connection(string text, ForceDecision expected)
    {
        // The serial file goes into MivoTecPaths.IniFolder because case five names it only by file
        // name; the finally block deletes it even when an assertion fails.
        string serialFile = Path.Combine(MivoTecPaths.IniFolder, "force-test-serials.txt");
        File.WriteAllLines(serialFile, ["# serials kept right", "X1; SA"]);
        try
        {
            // Monitor a has serial SA, Model A and HDMI-1; b has serial SB, Model B and DP-1. A
            // serial match outranks a name match, so in case four ForceRight Serial = sa puts a on
            // the right despite ForceLeft Name = Model A, and the test expects BLeft.
            ForceRules rules = ForceRules.Load(Parse(text));
            var a = new MonitorIdentity("SA", "Model A", "HDMI-1");
            var b = new MonitorIdentity("SB", "Model B", "DP-1");

            Assert.Equal(expected, rules.Decide(a, b));
        }
        finally
        {
            File.Delete(serialFile);
        }
    }
}
