using System.Net;
using System.Net.Sockets;
using IniParser.Model;
using MivoTec.Core.Configuration;
using MivoTec.Core.Engine;
using MivoTec.StandIns;

namespace MivoTec.Tests;

public sealed class EngineTests : IDisposable
{
    private readonly FileSnapshot _files = new(
        MivoTecPaths.IniFile, MivoTecPaths.IniBackupFile, MivoTecPaths.LicenseIniFile, IniStore.GetBackupPath(MivoTecPaths.LicenseIniFile),
        MivoTecPaths.ManagementIniFile, IniStore.GetBackupPath(MivoTecPaths.ManagementIniFile),
        MivoTecPaths.LicenseFile, MivoTecPaths.PublicKeyFile, MivoTecPaths.LastRunFile);

    public void Dispose() => _files.Dispose();

    internal static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void Engine_registers_syncs_and_ends_at_the_refused_activation()
    {
        int port = FreePort();
        string root = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(root, "lab"));
        File.WriteAllText(Path.Combine(root, "lab", "mivotec.ini"), "[Layout]\nPreset = MLM\n");
        File.WriteAllText(Path.Combine(root, "lab", "license.ini"),
            $"[License]\nKey = LAB-KEY\nActivationUrl = http://127.0.0.1:{port}/api/mivotec/license/activate\n");
        File.Delete(MivoTecPaths.LicenseFile);
        using var server = new StandInServer(port, root);

        var (exit, _, _) = EntryPoint.Run("MivoTec.Engine", $"/server:http://127.0.0.1:{port}", "/group:lab", "--reason:Boot");

        Assert.Equal((int)EngineExitCode.LicenseFailed, exit);
        IniData management = IniStore.Read(MivoTecPaths.ManagementIniFile);
        Assert.Equal(($"http://127.0.0.1:{port}", "lab", "No"),
            (management["Management"]["Server"], management["Management"]["Group"], management["Management"]["ManualOverride"]));
        Assert.Equal("MLM", IniStore.Read(MivoTecPaths.IniFile)["Layout"]["Preset"]);
        EngineResult? last = LastRunStore.Read();
        Assert.NotNull(last);
        Assert.Equal((EngineExitCode.LicenseFailed, "boot"), (last.ExitCode, last.Reason));
        Assert.Contains(StandInServer.RefusalMessage, last.Error);
        Assert.Contains("403", last.Error);
    }

    [Fact]
    public async Task Sync_keeps_the_local_ini_when_the_server_answers_with_an_html_page()
    {
        int port = FreePort();
        string root = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(root, "lab"));
        File.WriteAllText(Path.Combine(root, "lab", "mivotec.ini"), "<html><body><a href=\"/login\">Sign in</a></body></html>");
        IniStore.WriteContent(MivoTecPaths.IniFile, "[Layout]\nPreset = MLM\n");
        using var server = new StandInServer(port, root);
        ManagementSync.Register($"http://127.0.0.1:{port}", "lab");

        Assert.False(await ManagementSync.SyncAsync());
        Assert.Equal("MLM", IniStore.Read(MivoTecPaths.IniFile)["Layout"]["Preset"]);
    }

    [Fact]
    public async Task Pipeline_extends_applies_profiles_places_sets_ddc_and_primary()
    {
        Displays.Write(Displays.Scenario.Replace("Position=4480,0", "CloneOf=Dell"));
        IniStore.WriteContent(MivoTecPaths.IniFile, """
            [Layout]
            Preset = MML
            VerticalAlign = Bottom
            [ForceLeft]
            Serial = 208NTKF1A123
            [DELL U2723QE]
            Resolution = 1920x1080
            Brightness = 50
            Contrast = 25
            [Monitor#7XK2QK3]
            Scaling = 125
            [LG HDR 4K]
            Brightness = 20
            [Monitor 2]
            Primary = yes
            """);
        var steps = new List<int>();

        EngineResult result = await new EnginePipeline().RunAsync(new EngineOptions("manual"), new SyncProgress(p => steps.Add(p.Step)));

        Assert.Equal(EngineExitCode.Success, result.ExitCode);
        Assert.Equal(["Extend", "Discover", "Profiles", "Layout", "BrightnessContrast", "Primary", "Verify"], result.Phases.Select(p => p.Name));
        Assert.Equal([1, 2, 3, 4, 7, 8, 8, EngineProgress.LastStep], steps.Where(s => s is not (5 or 6)));
        Assert.Null(Displays.Get("LG", "CloneOf"));
        Assert.Equal(("1920x1080@60", "125"), (Displays.Get("Dell", "Mode"), Displays.Get("Dell", "Scale")));
        // MML with the LG forced left, bottom-aligned to the panel, then the Dell made primary.
        Assert.Equal(["-1920,0", "0,0", "1920,-120"], new[] { "LG", "Dell", "Panel" }.Select(s => Displays.Get(s, "Position")));
        Assert.Equal(("40/80", "20/80", "51/255"), (Displays.Get("Dell", "Vcp10"), Displays.Get("Dell", "Vcp12"), Displays.Get("LG", "Vcp10")));
        Assert.Contains(new MonitorResult("7XK2QK3", 50, 25), LastRunStore.Read()!.Monitors);
    }

    [Fact]
    public async Task Without_a_ddc_monitor_the_run_stops_after_discover_with_the_success_like_code()
    {
        Displays.Write(Displays.Scenario.Replace("Ddc=1", "Ddc=0"));
        IniStore.WriteContent(MivoTecPaths.IniFile, "[Layout]\nPreset = LMM\n");

        EngineResult result = await new EnginePipeline().RunAsync(new EngineOptions(), null);

        Assert.Equal(EngineExitCode.NoMonitors, result.ExitCode);
        Assert.Equal(PhaseStatus.Skipped, result.Phases[1].Status);
        Assert.All(result.Phases.Skip(2), p => Assert.Equal((PhaseStatus.Skipped, "Run stopped."), (p.Status, p.Message)));
        Assert.Equal("1920,0", Displays.Get("Dell", "Position"));
    }

    /// <summary>Reports on the caller's thread, unlike Progress, so the steps arrive in order.</summary>
    private sealed class SyncProgress(Action<EngineProgress> report) : IProgress<EngineProgress>
    {
        public void Report(EngineProgress value) => report(value);
    }
}
