/*
 * The tray agent's services without its WinForms host: telemetry to the stand-in receiver,
 * auto-brightness and the remote VCP port on the display stand-in, the engine runner and the
 * settings rules. The engine the runner starts is a small shell script the tests put where
 * EngineLauncher.EngineExe points (the real MivoTec.Engine.exe is a Windows program); it records
 * its arguments and exits with a chosen code.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using MivoTec.Agent;
using MivoTec.Core.Configuration;
using MivoTec.Core.Engine;
using MivoTec.Core.Ipc;
using MivoTec.Core.Vcp;
using MivoTec.StandIns;

namespace MivoTec.Tests;

public sealed class AgentTests : IDisposable
{
    /// <summary>
    /// Snapshots the agent ini, the telemetry ini and the engine path. WriteEngine overwrites the
    /// engine path with a script, so each test touches these files under the snapshot.
    /// </summary>
    private readonly FileSnapshot _files = new(
        MivoTecPaths.IniFile, MivoTecPaths.TelemetryIniFile, EngineLauncher.EngineExe);
    /// <summary>
    /// A fresh temporary folder per test instance means the runs file is absent until the engine
    /// script first appends its arguments.
    /// </summary>
    private readonly string _runs = Path.Combine(Directory.CreateTempSubdirectory().FullName, "runs.txt");

    public void Dispose() => _files.Dispose();

    private static async Task WaitFor(Func<bool> condition)
    {
        // Polls at most 200 times, 25 ms apart, which is about 5 seconds. It returns quietly if
        // the condition never holds, so the asserts that follow report the failure.
        for (int i = 0; i < 200 && !condition(); i++)
            await Task.Delay(25);
    }

    private void WriteEngine(string lastLine)
    {
        // The script appends its arguments ("$@") as one line to the runs file and then runs
        // lastLine. For example, "exit 12" chooses the exit code, and "exec sleep 30" replaces the
        // shell so the process keeps running.
        File.WriteAllText(EngineLauncher.EngineExe, $"#!/bin/sh\necho \"$@\" >> '{_runs}'\n{lastLine}\n");
        // The script needs the execute bit, or it cannot be started as a program.
        File.SetUnixFileMode(EngineLauncher.EngineExe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    }

    private static string? Ask(int port, string line)
    {
        using var client = new TcpClient("127.0.0.1", port);
        NetworkStream stream = client.GetStream();
        // AutoFlush sends the line before the read below. ReadLine returns null if the server
        // closes without answering.
        new StreamWriter(stream) { AutoFlush = true }.WriteLine(line);
        return new StreamReader(stream).ReadLine();
    }

    [Fact]
    public async Task TelemetryService_posts_one_body_per_whitelisted_monitor_with_a_serial()
    {
        Displays.Write();
        // Only the Dell is whitelisted.
        File.WriteAllText(MivoTecPaths.IniFile, "[Monitors]\nWhitelist = DELL U2723QE\n");
        int port = EngineTests.FreePort();
        Directory.CreateDirectory(Path.GetDirectoryName(MivoTecPaths.TelemetryIniFile)!);
        // TenantId lab is expected back as tenantId in the posted body.
        File.WriteAllText(MivoTecPaths.TelemetryIniFile, $"[Telemetry]\nUrl = http://127.0.0.1:{port}/\nTenantId = lab\n");
        using var server = new StandInServer(port, Path.GetTempPath());
        // The interval is 60 minutes, so the single body asserted below comes from the explicit
        // SendAsync call.
        using var service = new TelemetryService(TelemetrySettings.Load(), TimeSpan.FromMinutes(60));

        await service.SendAsync("test");

        JsonElement body = JsonDocument.Parse(Assert.Single(server.TelemetryBodies)).RootElement;
        // All the expected values come from the Dell section of the default display scenario.
        // Brightness 70 is the Dell's Vcp10 reading of 56/80.
        Assert.Equal(("lab", "7XK2QK3", "DELL U2723QE", "DisplayPort-1", "102", "2560x1440", 70, 75, true),
            (body.GetProperty("tenantId").GetString(), body.GetProperty("serialNumber").GetString(), body.GetProperty("model").GetString(),
             body.GetProperty("connection").GetString(), body.GetProperty("firmware").GetString(), body.GetProperty("resolution").GetString(),
             body.GetProperty("brightness").GetInt32(), body.GetProperty("contrast").GetInt32(), body.GetProperty("engineEnabled").GetBoolean()));
    }

    [Fact]
    public async Task TelemetryService_skips_a_monitor_without_a_serial()
    {
        // The scenario is used without the other monitor's serial, and the agent ini is left
        // empty. The single body that remains is the Dell's.
        Displays.Write(Displays.Scenario.Replace("Serial=208NTKF1A123\n", ""));
        File.WriteAllText(MivoTecPaths.IniFile, "");
        int port = EngineTests.FreePort();
        Directory.CreateDirectory(Path.GetDirectoryName(MivoTecPaths.TelemetryIniFile)!);
        File.WriteAllText(MivoTecPaths.TelemetryIniFile, $"[Telemetry]\nUrl = http://127.0.0.1:{port}\n");
        using var server = new StandInServer(port, Path.GetTempPath());
        using var service = new TelemetryService(TelemetrySettings.Load(), TimeSpan.FromMinutes(60));

        await service.SendAsync("test");

        Assert.Contains("\"serialNumber\":\"7XK2QK3\"", Assert.Single(server.TelemetryBodies));
    }

    [Fact]
    public async Task AutoBrightnessService_steps_toward_the_night_target_and_steps_aside_after_a_manual_change()
    {
        Displays.Write();   // the Dell reads 56/80 = 70 %
        File.WriteAllText(MivoTecPaths.IniFile, "[Monitors]\nWhitelist = DELL U2723QE\n[DELL U2723QE]\nBrightness = 80\n");
        // Day 80 %, night 80 % less 25 % = 60 %; a zone whose solar time is now about midnight.
        int hours = -DateTime.UtcNow.Hour;
        TimeZoneInfo midnight = TimeZoneInfo.CreateCustomTimeZone("midnight", TimeSpan.FromHours(hours < -12 ? hours + 24 : hours), "midnight", "midnight");
        // Each one-second tick moves brightness at most 2 percentage points toward the night
        // target.
        var settings = new AgentSettings { NightReductionPercent = 25, TransitionStep = 2, Deadband = 5, TransitionInterval = TimeSpan.FromSeconds(1), Timezone = midnight };
        using var service = new AutoBrightnessService(settings);

        service.Start();
        // Waits for the first tick to change the Dell away from its starting 56/80.
        await WaitFor(() => Displays.Get("Dell", "Vcp10") != "56/80");

        // Starting at 70 %, one step of 2 toward 60 % gives 68 %. 68 % of 80 is 54.4, which is
        // written as 54.
        Assert.Equal("54/80", Displays.Get("Dell", "Vcp10"));   // 68 % of 80
        Assert.Equal("102/255", Displays.Get("LG", "Vcp10"));   // not whitelisted
        // The user turns the Dell up to 90 % on its own buttons; the next ticks leave it there.
        File.WriteAllText(Displays.DisplaysFile, File.ReadAllText(Displays.DisplaysFile).Replace("Vcp10=54/80", "Vcp10=72/80"));
        // 2.5 seconds allows about two more one-second ticks after the manual change.
        await Task.Delay(2500);
        // The manual 90 % is left alone, not stepped back toward 60 %.
        Assert.Equal("72/80", Displays.Get("Dell", "Vcp10"));
    }

    [Fact]
    public async Task EngineRunner_coalesces_debounced_requests_into_one_run_and_reports_its_exit_code_and_reason()
    {
        // The script exits with 12, which the assert below maps to EngineExitCode.LicenseFailed.
        WriteEngine("exit 12");
        // Splash is off, so the only argument expected is the reason. The 300 ms delay is the
        // debounce window the three requests fall into.
        var settings = new AgentSettings { Delay = TimeSpan.FromMilliseconds(300), Splash = false };
        using var runner = new EngineRunner(() => settings);
        var completed = new TaskCompletionSource<EngineRunCompleted>();
        runner.Completed += run => completed.TrySetResult(run);

        runner.RequestDebounced("power");
        runner.RequestDebounced("display");
        // The three requests arrive within the delay and produce one run that carries the last
        // reason, "display".
        runner.RequestDebounced("display");
        EngineRunCompleted result = await completed.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal(new EngineRunCompleted((int)EngineExitCode.LicenseFailed, "display"), result);
        // Waiting another second checks that no second run starts: the runs file keeps a single
        // line.
        await Task.Delay(1000);
        Assert.Equal(["/reason:display"], File.ReadAllLines(_runs));
        Assert.False(runner.IsRunning);
    }

    [Fact]
    public async Task EngineRunner_drops_a_request_while_running_and_reports_a_run_stopped_by_Dispose_as_cancelled()
    {
        // exec makes the sleeping process the engine itself, so the run stays busy until it is
        // stopped.
        WriteEngine("exec sleep 30");
        var runner = new EngineRunner(() => new AgentSettings());   // [Agent] Splash defaults to Yes
        var completed = new TaskCompletionSource<EngineRunCompleted>();
        runner.Completed += run => completed.TrySetResult(run);

        runner.Request("manual");
        // The runs file appears once the script has started, so the run is in progress from here
        // on.
        await WaitFor(() => File.Exists(_runs));
        // This request arrives while the engine is running and is dropped. The runs file later
        // holds only the manual run.
        runner.Request("hotkey");
        Assert.True(runner.IsRunning);
        // Disposing stops the sleeping engine. Completed then reports Cancelled together with the
        // reason of the run that was in progress.
        runner.Dispose();

        Assert.Equal(new EngineRunCompleted((int)EngineExitCode.Cancelled, "manual"), await completed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal(["/splash /reason:manual"], File.ReadAllLines(_runs));
    }

    [Fact]
    public void RemoteVcpListener_reads_and_writes_a_value_with_the_token()
    {
        Displays.Write();
        int port = EngineTests.FreePort();
        using var listener = new RemoteVcpListener(port, "s3cret");
        listener.Start();

        // The reply gives the current and maximum values taken from the Dell's Vcp10=56/80.
        Assert.Equal("OK 56 80", Ask(port, @"s3cret GET \\.\DISPLAY2 0x10"));
        // The VCP code is given in decimal here (16 is 0x10), so both forms address brightness.
        Assert.Equal("OK", Ask(port, @"s3cret SET \\.\DISPLAY2 16 40"));

        Assert.Equal("40/80", Displays.Get("Dell", "Vcp10"));
        // In this scenario, \\.\DISPLAY1 is answered with ERR monitor.
        Assert.Equal("ERR monitor", Ask(port, @"s3cret GET \\.\DISPLAY1 0x10"));
    }

    [Fact]
    public void RemoteVcpListener_refuses_a_request_without_the_token()
    {
        Displays.Write();
        int port = EngineTests.FreePort();
        using var listener = new RemoteVcpListener(port, "s3cret");
        listener.Start();

        // Both a request without a token and one with the wrong token get ERR token.
        Assert.Equal("ERR token", Ask(port, @"SET \\.\DISPLAY2 0x10 40"));
        Assert.Equal("ERR token", Ask(port, @"guess SET \\.\DISPLAY2 0x10 40"));

        // Neither refused SET reached the display.
        Assert.Equal("56/80", Displays.Get("Dell", "Vcp10"));
    }

    [Fact]
    public void AgentSettings_keeps_defaults_for_out_of_range_values()
    {
        // Every value in this ini except PauseAfterManualMinutes is outside its accepted range.
        File.WriteAllText(MivoTecPaths.IniFile, """
            [Agent]
            Delay = 900
            [Telemetry]
            Interval = 0
            [Schedule]
            NightBrightness = 101
            TransitionStep = 0
            Deadband = -1
            PauseAfterManualMinutes = 0
            [Remote]
            Port = 80
            """);
        var defaults = new AgentSettings();

        AgentSettings settings = AgentSettings.Load();

        // Each out-of-range value falls back to the default of a freshly constructed
        // AgentSettings.
        Assert.Equal((defaults.Delay, defaults.TelemetryInterval, defaults.NightReductionPercent, defaults.TransitionStep, defaults.Deadband, defaults.RemotePort),
            (settings.Delay, settings.TelemetryInterval, settings.NightReductionPercent, settings.TransitionStep, settings.Deadband, settings.RemotePort));
        Assert.Equal(TimeSpan.Zero, settings.PauseAfterManual);   // in range: kept
    }
}
