/*
 * Runs as a Windows Forms application context that owns the tray icon, two global hotkeys, the
 * engine runner and a single-instance named pipe. Every trigger (power resume or suspend, display
 * change, hotkey, tray menu, pipe RunEngine) ends up as an EngineRunner request. Most triggers
 * reload AgentSettings from disk first, so the runner's settings delegate sees the latest saved
 * values. Background work, meaning the pipe loop, the maintenance loop and engine completion,
 * sends UI actions to the hidden control's thread through OnUi. The optional telemetry, schedule
 * and remote services are created only when their switches are on at startup, and they are
 * disposed with the host.
 */
using System.Diagnostics;
using System.Globalization;
using Microsoft.Win32;
using MivoTec.Core.Configuration;
using MivoTec.Core.Licensing;
using MivoTec.Core.Localization;
using MivoTec.Core.Engine;
using MivoTec.Core.Ipc;
using MivoTec.Core.Logging;
using MivoTec.Core.Vcp;
using ILogger = Serilog.ILogger;
using Log = Serilog.Log;

namespace MivoTec.Agent;

/// <summary>
/// The agent's tray UI + orchestration: routes power/display events and hotkeys to the engine and hosts
/// the manual-run pipe (so MivoTec.exe can trigger a run via IPC).
/// </summary>
internal sealed class AgentHost : ApplicationContext
{
    private static readonly ILogger _log = Log.ForContext<AgentHost>();
    private const int HotkeyGui = 1;
    private const int HotkeyEngine = 2;
    /// <summary>
    /// Modifier bit flags that are ORed below, so both hotkeys need Ctrl+Win held.
    /// </summary>
    private const uint ModControl = 0x0002;
    private const uint ModWin = 0x0008;
    private static readonly TimeSpan MaintenanceInterval = TimeSpan.FromHours(6);
    private static readonly TimeSpan LicenseNoticeInterval = TimeSpan.FromHours(24);

    /// <summary>
    /// Hidden control created on the constructing thread. OnUi posts to it with BeginInvoke, so its
    /// handle must exist before any background work can call OnUi.
    /// </summary>
    private readonly Control _ui;
    private readonly NotifyIcon _tray;
    private readonly HotkeyWindow _hotkeys;
    private readonly EngineRunner _runner;
    private readonly AgentPipeServer _pipe;
    private readonly TelemetryService? _telemetry;
    private readonly AutoBrightnessService? _autoBrightness;
    private readonly RemoteVcpListener? _remote;
    /// <summary>
    /// Replaced wholesale whenever a trigger reloads from disk. EngineRunner reads it through a
    /// lambda, so it gets whichever instance is current when it reads, not the startup one.
    /// </summary>
    private AgentSettings _settings;
    private readonly Language _language = new();
    private readonly CancellationTokenSource _cts = new();
    /// <summary>
    /// MinValue lets the first license-problem balloon always pass the 24-hour throttle in
    /// ShowLicenseProblem.
    /// </summary>
    private DateTime _lastLicenseNoticeUtc = DateTime.MinValue;

    public AgentHost()
    {
        _settings = AgentSettings.Load();
        _language.SetLanguage(_settings.Language ?? CultureInfo.CurrentUICulture.Name);
        _ui = new Control();
        // Forces the handle to be created now. Without it, IsHandleCreated stays false and OnUi
        // drops every dispatch.
        _ui.CreateControl();
        _tray = new NotifyIcon { Icon = LoadIcon(), Text = "MivoTec Agent", Visible = true, ContextMenuStrip = BuildMenu() };

        _hotkeys = new HotkeyWindow();
        _hotkeys.HotkeyPressed += OnHotkey;
        _hotkeys.Register(HotkeyGui, ModControl | ModWin, Keys.G, "Ctrl+Win+G (open MivoTec)");
        _hotkeys.Register(HotkeyEngine, ModControl | ModWin, Keys.R, "Ctrl+Win+R (run Engine)");

        _runner = new EngineRunner(() => _settings);
        _runner.Completed += OnEngineCompleted;

        // The handler runs on the pipe loop's thread, not the UI thread, and it only touches
        // settings and the runner.
        _pipe = new AgentPipeServer(HandlePipeRequest);
        _pipe.Start();

        // These static events keep a reference to this host until Dispose unsubscribes them.
        SystemEvents.PowerModeChanged += OnPowerModeChanged;
        SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;

        TelemetrySettings telemetrySettings = TelemetrySettings.Load();
        // Telemetry needs both the agent switch and a configured telemetry file. Otherwise
        // _telemetry stays null, and every later use goes through ?.
        if (_settings.TelemetryEnabled && telemetrySettings.IsConfigured)
        {
            _telemetry = new TelemetryService(telemetrySettings, _settings.TelemetryInterval);
            _telemetry.Start();
        }

        if (_settings.ScheduleEnabled)
        {
            _autoBrightness = new AutoBrightnessService(_settings);
            _autoBrightness.Start();
        }

        if (_settings.RemoteEnabled)
        {
            _remote = new RemoteVcpListener(_settings.RemotePort, _settings.RemoteToken);
            _remote.Start();
        }

        // Started without awaiting. It is stopped through _cts in Dispose.
        _ = MaintenanceLoopAsync(_cts.Token);
        _log.Information("Agent ready.");
    }

    private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
        // Reloading first makes the OnPower check use the latest saved settings, not the startup
        // values.
        _settings = AgentSettings.Load();
        if (!_settings.OnPower)
        {
            _log.Debug("Power event {Mode} ignored (OnPower=No).", e.Mode);
            return;
        }
        // Resume uses the urgent immediate request and suspend uses the debounced one. Other
        // modes, such as StatusChange, fall through with no run.
        switch (e.Mode)
        {
            case PowerModes.Resume:
                _runner.Request("power", urgent: true);
                break;
            case PowerModes.Suspend:
                _runner.RequestDebounced("power");
                break;
        }
    }

    private void OnDisplaySettingsChanged(object? sender, EventArgs e)
    {
        _settings = AgentSettings.Load();
        if (!_settings.OnDisplay) { _log.Debug("Display change ignored (OnDisplay=No)."); return; }
        _runner.RequestDebounced("display");
    }

    private void OnHotkey(int id)
    {
        switch (id)
        {
            case HotkeyGui:
                LaunchGui();
                break;
            case HotkeyEngine:
                _settings = AgentSettings.Load();
                _runner.Request("manual");
                break;
        }
    }

    /// <summary>Services requests from MivoTec.exe over the agent pipe (e.g. manual RunEngine).</summary>
    private AgentResponse HandlePipeRequest(AgentRequest request)
    {
        switch (request.Command)
        {
            case "RunEngine":
                _settings = AgentSettings.Load();   // pick up GUI settings changes before this run
                _runner.Request(request.Reason ?? "manual");
                // Reports EngineRunning true as soon as the run is requested, without asking the
                // runner. GetStatus does ask the runner.
                return new AgentResponse(Ok: true, EngineRunning: true);
            case "GetStatus":
                return new AgentResponse(Ok: true, EngineRunning: _runner.IsRunning);
            default:
                // The string switch is ordinal and case-sensitive, so unknown or differently cased
                // commands get a failure response rather than an exception.
                return new AgentResponse(Ok: false, Message: $"Unknown command '{request.Command}'.");
        }
    }

    private void OnEngineCompleted(EngineRunCompleted run)
    {
        // Every completed run resets the brightness baseline, cancelled runs included. Only
        // telemetry is skipped for cancellations.
        _autoBrightness?.ResetBaseline();
        // Completed may be raised on any thread, so the balloon goes through OnUi.
        if (run.ExitCode == (int)EngineExitCode.LicenseFailed)
            OnUi(ShowLicenseProblem);
        if (run.ExitCode != (int)EngineExitCode.Cancelled)
            _telemetry?.SendAsync("after-run:" + run.Reason);
    }

    private async Task MaintenanceLoopAsync(CancellationToken ct)
    {
        // Waits 30 seconds after startup before the first pass. Cancellation during this wait ends
        // the loop quietly.
        try { await Task.Delay(TimeSpan.FromSeconds(30), ct).ConfigureAwait(false); } catch (OperationCanceledException) { return; }
        // The timer starts counting here, so passes run at about 30 s, then about 6 h 30 s, 12 h
        // 30 s and so on.
        using var timer = new PeriodicTimer(MaintenanceInterval);
        while (!ct.IsCancellationRequested)
        {
            // Errors from either step are logged and the loop goes on, so one failed pass does not
            // stop later ones.
            try
            {
                LogRetention.Cleanup(MivoTecPaths.LogFolder, _settings.LogDays);
                CheckLicense();
            }
            catch (Exception ex) { _log.Warning(ex, "Maintenance failed."); }
            // Cancellation from Dispose surfaces here as OperationCanceledException and ends the
            // task. False is returned only if the timer itself is disposed.
            if (!await timer.WaitForNextTickAsync(ct).ConfigureAwait(false)) break;
        }
    }

    private void CheckLicense()
    {
        // An ExpiringSoon licence shows its warning once a day: ShouldShowExpiryWarning and
        // MarkExpiryWarningShown decide that, not anything stored in this class.
        var service = new LicenseService();
        LicenseStatus status = service.Validate();
        if (service.ShouldShowExpiryWarning(status))
        {
            // A missing day count or date falls back to 0 or an empty string. The UTC expiry is
            // converted to local time and shown in the current culture's short date format.
            string message = _language.TF("Agent.LicenseExpiring", status.DaysRemaining ?? 0, status.ExpirationUtc?.ToLocalTime().ToString("d", CultureInfo.CurrentCulture) ?? "");
            OnUi(() => _tray.ShowBalloonTip(15_000, "MivoTec", message, ToolTipIcon.Warning));
            service.MarkExpiryWarningShown();
        }
        else if (!status.IsUsable)
        {
            // This is reached when no expiry warning is due, and it acts only if the status is not
            // usable.
            _log.Warning("License not usable ({State}): {Message}", status.State, status.Message);
            OnUi(ShowLicenseProblem);
        }
    }

    private void ShowLicenseProblem()
    {
        // Limits the problem balloon to one per 24 hours across both callers. For example, errors
        // at 09:00 and 20:00 show one balloon, and the next can appear at 09:00 the following day.
        // Both callers go through OnUi, so this timestamp is only touched on the UI thread.
        if (DateTime.UtcNow - _lastLicenseNoticeUtc < LicenseNoticeInterval) return;
        _lastLicenseNoticeUtc = DateTime.UtcNow;
        _tray.ShowBalloonTip(15_000, "MivoTec", _language.T("Agent.LicenseProblem"), ToolTipIcon.Error);
    }

    private ContextMenuStrip BuildMenu()
    {
        var menu = new ContextMenuStrip();
        // Labels are resolved once, using the language set in the constructor before this menu is
        // built. Later language changes do not relabel the menu.
        menu.Items.Add(_language.T("Agent.OpenMivoTec"), null, (_, _) => LaunchGui());
        menu.Items.Add(_language.T("Agent.RunEngineNow"), null, (_, _) =>
        {
            _settings = AgentSettings.Load();
            _runner.Request("manual");
        });
        menu.Items.Add(new ToolStripSeparator());
        menu.Items.Add(_language.T("Agent.Exit"), null, (_, _) => ExitThread());
        return menu;
    }

    private static Icon LoadIcon()
    {
        // Falls back to the generic application icon when the executable has no icon or extraction
        // throws.
        try { return Icon.ExtractAssociatedIcon(Application.ExecutablePath) ?? SystemIcons.Application; }
        catch { return SystemIcons.Application; }
    }

    private static void LaunchGui()
    {
        // The GUI executable is expected in the app base folder. A missing file is logged and
        // nothing is started.
        string exe = Path.Combine(MivoTecPaths.AppBaseFolder, "MivoTec.exe");
        try
        {
            if (!File.Exists(exe)) { _log.Error("GUI not found: {Exe}", exe); return; }
            ProcessStartInfo psi = new()
            {
                FileName = exe,
                WorkingDirectory = MivoTecPaths.AppBaseFolder,
                UseShellExecute = false
            };
            // Only the Process handle is released here; the started GUI keeps running.
            Process.Start(psi)?.Dispose();
        }
        catch (Exception ex) { _log.Error(ex, "Could not start the GUI."); }
    }

    private void OnUi(Action action)
    {
        try
        {
            // Skips the action when the handle is gone, for example during shutdown. BeginInvoke
            // returns at once, so background callers never wait on the UI thread.
            if (_ui.IsHandleCreated && !_ui.IsDisposed) _ui.BeginInvoke(action);
        }
        catch (Exception ex) { _log.Debug(ex, "UI dispatch failed."); }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unsubscribing first stops new power and display events from reaching a runner that
            // is about to be disposed.
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
            // Cancels the maintenance loop before the services it could touch are disposed.
            _cts.Cancel();
            _pipe.Dispose();
            _runner.Dispose();
            _telemetry?.Dispose();
            _autoBrightness?.Dispose();
            _remote?.Dispose();
            _hotkeys.Dispose();
            // Hiding before disposing removes the tray icon immediately.
            _tray.Visible = false;
            _tray.Dispose();
            _ui.Dispose();
            _cts.Dispose();
        }
        base.Dispose(disposing);
    }
}

/// <summary>Listens on the agent pipe for GUI commands (RunEngine / GetStatus).</summary>
internal sealed class AgentPipeServer : IDisposable
{
    private static readonly ILogger _log = Log.ForContext<AgentPipeServer>();
    private readonly Func<AgentRequest, AgentResponse> _handler;
    private readonly CancellationTokenSource _cts = new();

    public AgentPipeServer(Func<AgentRequest, AgentResponse> handler)
    {
        _handler = handler;
    }

    public void Start()
    {
        _ = ListenLoopAsync(_cts.Token);
        _log.Information("Agent pipe listening on {Name}.", AgentPipe.Name);
    }

    /// <summary>
    /// Serves one client at a time. Each iteration creates a fresh pipe instance, reads one JSON
    /// request line, writes one JSON response line, then disposes the instance and loops.
    /// </summary>
    private async Task ListenLoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                await using var pipe = CreatePipe();
                await pipe.WaitForConnectionAsync(ct).ConfigureAwait(false);
                // leaveOpen leaves ownership of the pipe with the await-using above. The writer
                // flushes every write and uses UTF-8 without a BOM, so the client reads plain
                // JSON.
                using var reader = new StreamReader(pipe, System.Text.Encoding.UTF8, true, leaveOpen: true);
                using var writer = new StreamWriter(pipe, new System.Text.UTF8Encoding(false), leaveOpen: true) { AutoFlush = true };

                string? line = await reader.ReadLineAsync(ct).ConfigureAwait(false);
                // If the client closes without sending a line, or sends a JSON null, it gets the
                // "Empty request." failure. Malformed JSON throws and is caught below, so that
                // client gets no response.
                AgentRequest? request = line is null
                    ? null : System.Text.Json.JsonSerializer.Deserialize<AgentRequest>(line, AgentPipe.JsonOptions);
                AgentResponse response = request is null
                    ? new AgentResponse(Ok: false, Message: "Empty request.")
                    : _handler(request);
                await writer.WriteLineAsync(System.Text.Json.JsonSerializer.Serialize(response, AgentPipe.JsonOptions)).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested) { break; }
            catch (Exception ex)
            {
                _log.Warning(ex, "Agent pipe request failed.");
                // The short delay keeps a repeating failure, such as failed pipe creation, from
                // spinning the loop. It ignores the token, so it always runs to completion.
                await Task.Delay(250, CancellationToken.None).ConfigureAwait(false);
            }
        }
    }

    private static System.IO.Pipes.NamedPipeServerStream CreatePipe()
    {
        var sec = new System.IO.Pipes.PipeSecurity();
        // Only the current user's SID gets an Allow rule in this ACL. CreateNewInstance lets this
        // process create a new instance on each loop.
        var sid = System.Security.Principal.WindowsIdentity.GetCurrent().User!;
        sec.AddAccessRule(new System.IO.Pipes.PipeAccessRule(sid,
            System.IO.Pipes.PipeAccessRights.ReadData
            | System.IO.Pipes.PipeAccessRights.WriteData
            | System.IO.Pipes.PipeAccessRights.CreateNewInstance
            | System.IO.Pipes.PipeAccessRights.ReadExtendedAttributes
            | System.IO.Pipes.PipeAccessRights.WriteExtendedAttributes
            | System.IO.Pipes.PipeAccessRights.ReadAttributes
            | System.IO.Pipes.PipeAccessRights.WriteAttributes
            | System.IO.Pipes.PipeAccessRights.ReadPermissions,
            System.Security.AccessControl.AccessControlType.Allow));

        // With one instance allowed, creation fails while another server holds the name, and the
        // loop retries every 250 ms.
        return System.IO.Pipes.NamedPipeServerStreamAcl.Create(
            AgentPipe.Name,
            System.IO.Pipes.PipeDirection.InOut,
            maxNumberOfServerInstances: 1,
            System.IO.Pipes.PipeTransmissionMode.Byte,
            System.IO.Pipes.PipeOptions.Asynchronous,
            inBufferSize: 0,
            outBufferSize: 0,
            sec);
    }

    public void Dispose()
    {
        // Cancelling ends a pending WaitForConnectionAsync or ReadLineAsync, which the loop treats
        // as a clean stop.
        _cts.Cancel();
        _cts.Dispose();
    }
}
