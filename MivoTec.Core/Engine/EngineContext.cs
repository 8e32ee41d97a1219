/*
 * Holds the state of one run: the INI data, the trigger reason, the cancellation token, a single
 * MonitorDiscovery reused for every refresh, and the monitor and DDC results that engine code sets
 * through internal setters. SettleAndRefreshAsync waits for the topology to settle, then replaces
 * Monitors with a fresh list. It passes ExpectedMonitorCount to discovery, so that count should be
 * set first. Progress reports go to an optional IProgress.
 */
using IniParser.Model;
using Serilog;
using MivoTec.Core.Hardware;

namespace MivoTec.Core.Engine;

/// <summary>
/// Shared state for one pipeline run. The monitor snapshot is rebuilt whenever a phase can
/// change topology, so readers always see the current state.
/// </summary>
public sealed class EngineContext
{
    private static readonly ILogger _log = Log.ForContext<EngineContext>();

    /// <summary>
    /// May be null; reporting is then a no-op.
    /// </summary>
    private readonly IProgress<EngineProgress>? _progress;

    internal EngineContext(IniData ini, string reason,
        IProgress<EngineProgress>? progress, CancellationToken cancellationToken)
    {
        Ini = ini;
        Reason = reason;
        _progress = progress;
        CancellationToken = cancellationToken;
    }

    public IniData Ini { get; }
    public string Reason { get; }
    public CancellationToken CancellationToken { get; }

    public MonitorDiscovery Discovery { get; } = new();

    /// <summary>
    /// Empty until the first refresh; each refresh replaces the whole list, so a caller holding the
    /// old list keeps the old snapshot.
    /// </summary>
    public IReadOnlyList<MonitorInfo> Monitors { get; internal set; } = Array.Empty<MonitorInfo>();

    public IReadOnlyList<DdcApplyResult> DdcResults { get; internal set; } = Array.Empty<DdcApplyResult>();

    /// <summary>Number of monitors the INI expects.</summary>
    public int ExpectedMonitorCount { get; internal set; }

    /// <summary>Set when the run should stop; later phases skip when true.</summary>
    public bool StopRequested { get; internal set; }

    public void ReportProgress(int step, string languageKey) =>
        _progress?.Report(new EngineProgress(step, languageKey));

    /// <summary>
    /// Waits for the display driver to settle after a topology-changing phase, then reads
    /// the monitor list again.
    /// </summary>
    internal async Task SettleAndRefreshAsync(TimeSpan settleTimeout)
    {
        // Windows acknowledges mode changes before the display driver and panel have
        // finished switching.
        await DisplayTopology.WaitForStableAsync(settleTimeout, cancellationToken: CancellationToken)
            .ConfigureAwait(false);

        // Runs only after the settle wait, so a list that is still changing is not captured.
        Monitors = await Discovery.DiscoverAsync(ExpectedMonitorCount, 2,
                TimeSpan.FromSeconds(1), CancellationToken)
            .ConfigureAwait(false);

        // A shortfall is only logged; the run continues with the monitors found, and with an
        // expected count of zero this never fires.
        if (Monitors.Count < ExpectedMonitorCount)
        {
            _log.Warning(
                "Monitor count {Actual} is below the expected {Expected}; per-model settings may not resolve this run.",
                Monitors.Count, ExpectedMonitorCount);
        }
    }
}
