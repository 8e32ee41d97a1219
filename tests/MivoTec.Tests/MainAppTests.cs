/*
 * The main app's (MivoTec) jobs that need no window, on the display host stand-in: profiles from a
 * model section, telemetry to the stand-in receiver, and firmware upgrades with the stand-in
 * updater (stubs/firmware/updater.py, copied into the firmware folder under the naming rule).
 * No WPF type is touched.
 */
using System.Text.Json;
using MivoTec.Core.Configuration;
using MivoTec.Display;
using MivoTec.Firmware;
using MivoTec.StandIns;
using Serilog;

namespace MivoTec.Tests;

public sealed class MainAppTests : IDisposable
{
    /// <summary>
    /// The two updater paths in the firmware folder are named as model, underscore, level. The Dell
    /// file carries 0x0103 and the LG file 0x0200, and the upgrade test compares these against the
    /// levels the displays report.
    /// </summary>
    private static readonly string[] Updaters =
    [
        Path.Combine(MivoTecPaths.FirmwareFolder, "DELL U2723QE_0x0103.exe"),
        Path.Combine(MivoTecPaths.FirmwareFolder, "LG HDR 4K_0x0200.exe")
    ];

    /// <summary>
    /// Lists the settings files and both updater paths that the tests here write. xUnit builds a
    /// fresh instance for each test and calls Dispose after it, so this snapshot brackets every
    /// single test.
    /// </summary>
    private readonly FileSnapshot _files = new([MivoTecPaths.IniFile, MivoTecPaths.TelemetryIniFile, .. Updaters]);

    public void Dispose() => _files.Dispose();

    [Fact]
    public void MonitorProfileApplier_applies_a_model_section_and_then_verifies_it()
    {
        // The Dell also offers 1920x1080 at 60 and 50 Hz.
        Displays.Write(Displays.Scenario.Replace("Mode=2560x1440@60\n", "Mode=2560x1440@60\nModes=2560x1440@60 1920x1080@60 1920x1080@50\n"));
        // Only a Dell section exists, so the LG must keep its mode. The percentages apply to the
        // Dell maximum of 80, so 25 % becomes 20/80 and 50 % becomes 40/80.
        File.WriteAllText(MivoTecPaths.IniFile, "[DELL U2723QE]\nResolution = 1920x1080\nRefreshRate = 50\nBrightness = 25\nContrast = 50\n");
        using var mapper = new MonitorMapper();
        var monitors = mapper.GetDdcCapableMonitors();
        var applier = new MonitorProfileApplier(MivoTecPaths.IniFile);

        // Before applying, the Dell still runs 2560x1440@60, so verification fails. The same
        // monitor list is reused for the apply and for the second verify.
        Assert.False(applier.VerifyProfiles(monitors));
        Assert.True(applier.ApplyProfiles(monitors));

        Assert.Equal("1920x1080@50", Displays.Get("Dell", "Mode"));
        Assert.Equal(("20/80", "40/80"), (Displays.Get("Dell", "Vcp10"), Displays.Get("Dell", "Vcp12")));
        // The LG has no section in the file, so it keeps its mode.
        Assert.Equal("1920x1080@60", Displays.Get("LG", "Mode"));
        Assert.True(applier.VerifyProfiles(monitors));
    }

    [Fact]
    public void MonitorProfileApplier_leaves_the_control_a_profile_does_not_set()
    {
        // A contrast of 100/255 reads as 39 %, which written back would become 99/255.
        Displays.Write(Displays.Scenario.Replace("Vcp12=60/80", "Vcp12=100/255"));
        // Only brightness is set, so contrast must keep its raw 100/255. Rounding through 39 %
        // would give 99/255, because 100*100/255 is 39.2 and 39*255/100 is 99.45.
        File.WriteAllText(MivoTecPaths.IniFile, "[DELL U2723QE]\nBrightness = 25\n");
        using var mapper = new MonitorMapper();

        new MonitorProfileApplier(MivoTecPaths.IniFile).ApplyProfiles(mapper.GetDdcCapableMonitors());

        Assert.Equal(("20/80", "100/255"), (Displays.Get("Dell", "Vcp10"), Displays.Get("Dell", "Vcp12")));
    }

    [Fact]
    public async Task TelemetrySender_posts_one_body_per_monitor_with_a_serial()
    {
        // The LG reports no serial, so only the Dell is sent.
        Displays.Write(Displays.Scenario.Replace("Serial=208NTKF1A123\n", ""));
        int port = EngineTests.FreePort();
        Directory.CreateDirectory(Path.GetDirectoryName(MivoTecPaths.TelemetryIniFile)!);
        File.WriteAllText(MivoTecPaths.TelemetryIniFile, $"[Telemetry]\nUrl = http://127.0.0.1:{port}/\nTenantId = lab\n");
        TelemetryConfig.Load();
        using var server = new StandInServer(port, Path.GetTempPath());
        using var mapper = new MonitorMapper();
        var monitors = mapper.GetDdcCapableMonitors();

        await TelemetrySender.SendAsync(monitors, mapper, TelemetryConfig.Url!, TelemetryConfig.AcceptAnyCertificate);

        // Two monitors are found but only one body arrives. Brightness 56 and contrast 60 are the
        // raw readings from 56/80 and 60/80, not percentages.
        Assert.Equal(2, monitors.Count);
        JsonElement body = JsonDocument.Parse(Assert.Single(server.TelemetryBodies)).RootElement;
        Assert.Equal(("lab", "7XK2QK3", "DELL U2723QE", "DisplayPort-1", "102", "2560x1440", 60, 56, 60),
            (body.GetProperty("tenantId").GetString(), body.GetProperty("serialNumber").GetString(), body.GetProperty("model").GetString(),
             body.GetProperty("connection").GetString(), body.GetProperty("firmware").GetString(), body.GetProperty("resolution").GetString(),
             body.GetProperty("refreshRate").GetInt32(), body.GetProperty("brightness").GetInt32(), body.GetProperty("contrast").GetInt32()));
    }

    [Fact]
    public async Task FirmwareUpdater_upgrades_only_an_older_monitor_and_raises_its_level()
    {
        // The Dell reports level 0x0102 and the LG 0x0210; the folder holds 0x0103 for the Dell
        // and 0x0200 for the LG.
        Displays.Write(Displays.Scenario.Replace("Serial=208NTKF1A123\n", "Serial=208NTKF1A123\nVcpC9=0x0210/0xFFFF\n"));
        foreach (var updater in Updaters)
        {
            File.Copy(StandInUpdater(), updater, overwrite: true);
            File.SetUnixFileMode(updater, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }
        using var mapper = new MonitorMapper();
        var monitors = mapper.GetDdcCapableMonitors();
        var firmware = new FirmwareUpdater();

        // The Dell at 0x0102 is below the 0x0103 file, and the LG at 0x0210 is above the 0x0200
        // file. Together they yield the flags true, false, false, true.
        Assert.Equal(new FirmwareUpdater.Evaluation(true, false, false, true), await firmware.EvaluateAsync(monitors, mapper, Log.Logger));

        // Index 0 is the Dell, and a successful run raises its VcpC9 to 0x0103.
        Assert.True(await firmware.RunUpgradeAsync(monitors, 0, mapper, Log.Logger, CancellationToken.None));
        Assert.Equal("0x0103/0xFFFF", Displays.Get("Dell", "VcpC9"));
        // The monitors are mapped again so that the firmware read and the second evaluation see
        // the new level.
        var after = mapper.GetDdcCapableMonitors();
        Assert.Equal("0x0103", mapper.GetFirmware(after[0]));
        Assert.Equal(new FirmwareUpdater.Evaluation(false, false, true, true), await firmware.EvaluateAsync(after, mapper, Log.Logger));
        // The LG at index 1 is refused because its folder file, 0x0200, is older than its 0x0210.
        Assert.False(await firmware.RunUpgradeAsync(after, 1, mapper, Log.Logger, CancellationToken.None));
    }

    /// <summary>stubs/firmware/updater.py, found from the test's folder upwards.</summary>
    private static string StandInUpdater()
    {
        // Walks up from the test binaries folder through each parent to the root and returns the
        // first stubs/firmware/updater.py found. Reaching the root without a match throws.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
        {
            var path = Path.Combine(dir.FullName, "stubs", "firmware", "updater.py");
            if (File.Exists(path))
                return path;
        }
        throw new FileNotFoundException("stubs/firmware/updater.py not found above " + AppContext.BaseDirectory);
    }
}
