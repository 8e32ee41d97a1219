/*
 * Reports each managed monitor's current state to a configured server as one JSON POST per
 * monitor. Start launches a background loop that sends a "heartbeat" right away and again on every
 * tick of the given interval. Callers may also invoke SendAsync directly, and a one-slot semaphore
 * makes such sends wait for each other. Each send re-discovers monitors, reads the ini file and
 * the last engine result, builds a payload per whitelisted monitor that has a serial number, and
 * logs how many posts succeeded. Dispose cancels the heartbeat loop and releases the HTTP client.
 */
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using MivoTec.Core.Configuration;
using MivoTec.Core.Engine;
using MivoTec.Core.Hardware;
using Serilog;

namespace MivoTec.Agent;

/// <summary>
/// Sends per-monitor state to MivoTec Enterprise: a heartbeat on a fixed interval, and an immediate
/// send when requested. This only reports back state.
/// </summary>
internal sealed class TelemetryService : IDisposable
{
    private static readonly ILogger _log = Log.ForContext<TelemetryService>();

    private readonly TelemetrySettings _settings;
    private readonly TimeSpan _interval;
    private readonly HttpClient _http;
    /// <summary>
    /// One slot, so at most one SendAsync runs its discovery and posts at a time.
    /// </summary>
    private readonly SemaphoreSlim _sendGate = new(1, 1);
    /// <summary>
    /// Its token drives only the heartbeat loop; direct SendAsync callers pass their own token.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();

    public TelemetryService(TelemetrySettings settings, TimeSpan interval)
    {
        _settings = settings;
        _interval = interval;
        var handler = new HttpClientHandler();
        if (settings.AcceptAnyCertificate)
            handler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
        // The 10-second limit applies to each request, not to a whole send across several
        // monitors.
        _http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
    }

    public void Start()
    {
        // Fire-and-forget: the loop swallows its own cancellation, and per-send failures are
        // logged inside SendAsync.
        _ = HeartbeatLoopAsync(_cts.Token);
        _log.Information("Telemetry heartbeat started: every {Minutes} min.", _interval.TotalMinutes);
    }

    private async Task HeartbeatLoopAsync(CancellationToken ct)
    {
        using var timer = new PeriodicTimer(_interval);
        try
        {
            // Sends once before waiting, so the first report does not lag a full interval behind
            // Start.
            await SendAsync("heartbeat", ct).ConfigureAwait(false);
            while (await timer.WaitForNextTickAsync(ct).ConfigureAwait(false))
                await SendAsync("heartbeat", ct).ConfigureAwait(false);
        }
        catch (OperationCanceledException) { }
    }

    /// <param name="trigger">What caused this send — for the log line only.</param>
    public async Task SendAsync(string trigger, CancellationToken ct = default)
    {
        // An unconfigured service returns before taking the gate, so nothing is enumerated or
        // logged.
        if (!_settings.IsConfigured) return;

        // Serialize sends: heartbeat, settings-change trigger and boot trigger can overlap, and the
        // enumeration is cheap enough that two at once only wastes DDC traffic on the bus.
        await _sendGate.WaitAsync(ct).ConfigureAwait(false);
        // The gate is awaited before this try, so a wait cancelled before entry never reaches the
        // finally and never releases a slot it did not take.
        try
        {
            var discovery = new MonitorDiscovery();
            var monitors = await discovery.DiscoverAsync(maxRetries: 3, cancellationToken: ct).ConfigureAwait(false);   // a heartbeat isn't startup
            if (monitors.Count == 0)
            {
                _log.Information("Telemetry ({Trigger}): no DDC-capable monitors; nothing sent.", trigger);
                return;
            }

            // The ini and last-run state are read once per send and shared by every monitor's
            // payload.
            var ini = IniStore.Read(MivoTecPaths.IniFile);
            bool engineEnabled = IniValues.GetBool(ini, "Settings", "Engine", true);
            var last = LastRunStore.Read();

            // TrimEnd avoids a double slash when the configured URL already ends with one.
            var endpoint = _settings.Url.TrimEnd('/') + "/api/telemetry";
            int sent = 0;

            foreach (var monitor in monitors)
            {
                // Only monitors that will actually be managed; reporting an unconfigured display
                // would make the console lie.
                if (string.IsNullOrWhiteSpace(monitor.SerialNumber) || !ProfileResolver.IsWhitelisted(ini, monitor.Name))
                    continue;

                var payload = BuildPayload(monitor, discovery, last, engineEnabled);
                try
                {
                    using var request = new HttpRequestMessage(HttpMethod.Post, endpoint)
                    {
                        Content = JsonContent.Create(payload)
                    };
                    if (_settings.ApiKey.Length > 0) request.Headers.Add("X-Api-Key", _settings.ApiKey);

                    // An HttpClient timeout surfaces as a cancellation exception while ct is not
                    // cancelled, so the filter below logs it and the loop moves on to the next
                    // monitor.
                    using var response = await _http.SendAsync(request, ct).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode) sent++;
                    else _log.Warning("Telemetry: server returned {Code} for {Serial}.", (int)response.StatusCode, monitor.SerialNumber);
                }
                catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
                {
                    _log.Warning(ex, "Telemetry: send failed for {Serial}.", monitor.SerialNumber);
                }
            }

            // Count includes monitors skipped by the serial or whitelist check, so sent can be
            // lower with no failure logged.
            _log.Information("Telemetry ({Trigger}): {Sent} of {Count} monitor(s) sent.", trigger, sent, monitors.Count);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            // The same filter lets a real cancellation of ct escape to the caller, which ends the
            // heartbeat loop quietly.
            _log.Warning(ex, "Telemetry ({Trigger}) failed.", trigger);
        }
        finally
        {
            // Released on every path past the wait, including the early return when no monitors
            // are found.
            _sendGate.Release();
        }
    }

    private TelemetryPayload BuildPayload(MonitorInfo monitor, MonitorDiscovery discovery, EngineResult? last, bool engineEnabled)
    {
        // Prefer the live panel value; fall back to what the engine last applied when the live
        // value is missing or not positive.
        var (brightness, contrast) = DdcChannel.ReadBrightnessContrast(monitor.Ddc);
        // Serial numbers are matched case-insensitively, and the first match wins.
        var reported = last?.Monitors.FirstOrDefault(m => string.Equals(m.Serial, monitor.SerialNumber, StringComparison.OrdinalIgnoreCase));
        // Example: a live reading of 0 with a last-run record of 70 sends 70; with no record the 0
        // is kept.
        if (brightness is not > 0) brightness = reported?.Brightness ?? brightness;
        if (contrast is not > 0) contrast = reported?.Contrast ?? contrast;

        // The return value is ignored, so the width and refresh-rate checks below turn an unread
        // mode into null fields.
        DisplayTopology.TryGetMode(monitor.GdiDeviceName, out var mode);

        return new TelemetryPayload
        {
            TenantId       = _settings.TenantId,
            SerialNumber   = monitor.SerialNumber,
            Hostname       = Environment.MachineName,
            Model          = monitor.Name,
            Connection     = discovery.GetConnection(monitor, out _),
            Firmware       = LastThreeDigits(discovery.GetFirmware(monitor)),
            Resolution     = mode.Width > 0 ? mode.Resolution : null,
            RefreshRate    = mode.RefreshRate > 0 ? mode.RefreshRate : null,
            Brightness     = brightness,
            Contrast       = contrast,
            ScalePercentage = DisplayTopology.TryGetScaling(monitor.MonitorDevicePath, out var scale) ? scale : null,
            EngineEnabled  = engineEnabled,
        };
    }

    /// <summary>The trailing three digits of a firmware version, without carrying the whole
    /// version string around.</summary>
    private static string? LastThreeDigits(string firmware)
    {
        // Empty input and the literal Unknown both give null, so the payload omits firmware rather
        // than sending an empty string.
        if (string.IsNullOrWhiteSpace(firmware) || firmware.Equals("Unknown", StringComparison.OrdinalIgnoreCase))
            return null;
        // Example: "0x1A2B3" drops the prefix to "1A2B3", then strips non-digits to "123";
        // "v10.204" becomes "10204".
        var digits = Regex.Replace(firmware.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? firmware[2..] : firmware, "[^0-9]", "");
        // Continuing the example, "10204" yields "204"; strings with three or fewer digits,
        // including none, pass through unchanged.
        return digits.Length <= 3 ? digits : digits[^3..];
    }

    public void Dispose()
    {
        // Cancelling ends the loop's pending tick wait; an in-flight direct send is not waited
        // for.
        _cts.Cancel();
        _cts.Dispose();
        _http.Dispose();
    }

    private sealed class TelemetryPayload
    {
        /// <summary>
        /// Used only when settings supply no tenant, since BuildPayload always assigns TenantId.
        /// </summary>
        public string TenantId { get; set; } = "default";
        public string SerialNumber { get; set; } = "";
        public string Hostname { get; set; } = "";
        public string? Model { get; set; }
        public string? Connection { get; set; }
        public string? Firmware { get; set; }
        public string? Resolution { get; set; }
        public int? RefreshRate { get; set; }
        public int? Brightness { get; set; }
        public int? Contrast { get; set; }
        public int? ScalePercentage { get; set; }
        public bool? EngineEnabled { get; set; }
    }
}
