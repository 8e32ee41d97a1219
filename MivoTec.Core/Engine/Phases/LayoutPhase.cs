/*
 * Arranges the built-in panel and up to two external displays into the configured preset. It stops
 * early when the INI turns the step off, when the preset is FREE, or when more than one built-in
 * panel is found. RunAsync reads the live sources and lets the ForceLeft/ForceRight rules swap the
 * two externals. It then picks the anchor display, asks LayoutPlanner for target positions and
 * writes them only when the current positions are off. RunAsync and ApplyWithVerificationAsync
 * both check through IsApplied, which re-reads the live sources on every call, so each check sees
 * the positions left by the latest write.
 */
using MivoTec.Core.Configuration;
using MivoTec.Core.Hardware;
using Serilog;

namespace MivoTec.Core.Engine.Phases;

/// <summary>
/// Startup step 4: spatial layout. Places the internal panel and up to two external displays
/// according to the configured preset, honouring ForceLeft/ForceRight rules, then verifies that
/// the positions were applied.
/// </summary>
public sealed class LayoutPhase : IEnginePhase
{
    private static readonly ILogger _log = Log.ForContext<LayoutPhase>();

    /// <summary>Tolerance for accepting an applied position (see comment in <see cref="IsApplied"/>).</summary>
    private const int AlignedTolerance = 4;

    /// <summary>Tolerance for accepting a position after it has been written.</summary>
    private const int VerifyTolerance = 6;

    /// <summary>Number of re-application attempts when the verification reads back a mismatch.</summary>
    private const int MaxRetries = 2;

    public string Name => "Layout";

    public int ProgressStep => 4;
    public string ProgressKey => "Startup.Step4";

    public async Task<PhaseOutcome> RunAsync(EngineContext context)
    {
        // Deduplicate defaults to true, so the layout step runs unless the INI turns it off.
        if (!IniValues.GetBool(context.Ini, "Settings", "Deduplicate", true))
            return PhaseOutcome.Skipped("Deduplicate=No");

        // A FREE preset ends the phase before any display source is read or written.
        LayoutSettings settings = LayoutResolver.Resolve(context.Ini, context.Monitors);
        if (settings.IsFree)
            return PhaseOutcome.Skipped("Preset=FREE");

        IReadOnlyList<DisplaySource> sources = DisplayTopology.GetSources();
        foreach (DisplaySource source in sources)
            _log.Information("Layout source: {Display} {Bounds} internal={Internal} primary={Primary}",
                source.GdiDeviceName, source.Bounds, source.IsInternal, source.IsPrimary);

        List<DisplaySource> internals = sources.Where(s => s.IsInternal).ToList();
        // With two or more built-in panels there is no single laptop slot to plan around, so the
        // phase stops without writing anything.
        if (internals.Count > 1)
            return PhaseOutcome.Skipped($"{internals.Count} internal displays detected; layout not applied.");

        DisplaySource? laptop = internals.FirstOrDefault();
        List<DisplaySource> externals = sources.Where(s => !s.IsInternal).ToList();
        if (externals.Count > 2)
            _log.Warning("{Count} external displays; only the two leftmost are positioned.", externals.Count);

        // Externals keep discovery order: the first becomes left and the second right.
        // A third or later display is never passed to the planner.
        DisplaySource? left = externals.ElementAtOrDefault(0);
        DisplaySource? right = externals.ElementAtOrDefault(1);

        // ForceLeft / ForceRight can override the default placement so a chosen
        // monitor keeps a fixed side of the row regardless of discovery order. Each
        // rule scores both monitors and the lower score wins; full ties keep the
        // original order.
        context.ReportProgress(6, "Startup.Step4b");
        // The rules run only when both externals exist, because with one or none there is no pair
        // to order. Only BLeft changes anything here; ALeft and None both keep discovery order.
        if (left is not null && right is not null)
        {
            ForceRules forceRules = ForceRules.Load(context.Ini);
            // Identity joins each surface to its discovered monitor, and a surface without one
            // scores NoMatch under every rule.
            ForceDecision decision = forceRules.Decide(Identity(context, left), Identity(context, right));
            if (decision == ForceDecision.BLeft)
            {
                _log.Information("ForceLeft/ForceRight: swapping {Left} and {Right}.", left.GdiDeviceName, right.GdiDeviceName);
                (left, right) = (right, left);
            }
        }

        // Prefer the OS primary (the one the user designated inside Windows). Fall back to
        // the laptop, then to whichever external survived discovery.
        DisplaySource? anchor = sources.FirstOrDefault(s => s.IsPrimary)
                                ?? laptop
                                ?? left
                                ?? right;
        // anchor is null only when sources held no display at all, because any laptop or
        // external would have been picked up by the chain above.
        if (anchor is null)
            return PhaseOutcome.Skipped("No active displays.");

        context.ReportProgress(6, "Startup.Step4c");
        // The planner receives the externals after any swap, plus the chosen anchor. The same
        // anchor is the display that ApplyWithVerificationAsync leaves out of its one-at-a-time
        // writes.
        IReadOnlyList<DisplayPosition> desired = LayoutPlanner.Plan(settings, laptop, left, right, anchor);
        foreach (DisplayPosition position in desired)
            _log.Information("Layout target: {Display} -> ({X},{Y})", position.GdiDeviceName, position.X, position.Y);

        // This first check uses the tighter 4-pixel tolerance. If every target already matches,
        // nothing is written and the phase reports Unchanged, so a correct layout is left alone on
        // later startups.
        if (IsApplied(desired, tolerance: AlignedTolerance))
            return PhaseOutcome.Unchanged();

        context.ReportProgress(5, "Startup.Step5");
        context.ReportProgress(6, "Startup.Step4d");
        bool verified = await ApplyWithVerificationAsync(desired, anchor, context.CancellationToken).ConfigureAwait(false);
        // The 4-second settle runs on both the verified and the failed path, before the outcome is
        // returned.
        await context.SettleAndRefreshAsync(TimeSpan.FromSeconds(4)).ConfigureAwait(false);

        return verified
            ? PhaseOutcome.Applied($"Preset={settings.Preset}, VerticalAlign={settings.VerticalAlign}")
            : PhaseOutcome.Failed("Display positions do not match the desired layout after retries.");
    }

    /// <summary>
    /// Writes the desired positions and verifies they stuck. If they did not, the displays other than
    /// the primary are written one at a time, nearest the origin first, and the full set is then
    /// re-applied up to <see cref="MaxRetries"/> times.
    /// </summary>
    private static async Task<bool> ApplyWithVerificationAsync(
        IReadOnlyList<DisplayPosition> desired, DisplaySource primary, CancellationToken ct)
    {
        // The first pass writes all targets in one call, and WaitForStableAsync is given 3 seconds
        // before the first check.
        DisplayTopology.SetPositions(desired);
        await DisplayTopology.WaitForStableAsync(TimeSpan.FromSeconds(3), cancellationToken: ct).ConfigureAwait(false);

        if (IsApplied(desired, tolerance: VerifyTolerance)) return true;

        // In the fallback pass, every display except the anchor is written alone, matched by GDI
        // name ignoring case. They go in order of how far the target X is from 0; for example,
        // targets at X=1920 and X=-2560 are written 1920 first.
        foreach (DisplayPosition step in desired
                     .Where(d => !string.Equals(d.GdiDeviceName, primary.GdiDeviceName, StringComparison.OrdinalIgnoreCase))
                     .OrderBy(d => Math.Abs(d.X)))
        {
            DisplayTopology.SetPositions([step]);
            // There is a 120 ms pause between single writes. Cancelling ct ends the method with an
            // OperationCanceledException rather than a false result.
            await Task.Delay(120, ct).ConfigureAwait(false);
        }

        // Each attempt checks before it rewrites, so with MaxRetries = 2 the full set is written
        // at most three times, plus the single writes.
        for (int attempt = 1; attempt <= MaxRetries; attempt++)
        {
            await DisplayTopology.WaitForStableAsync(TimeSpan.FromSeconds(2), cancellationToken: ct).ConfigureAwait(false);
            if (IsApplied(desired, tolerance: VerifyTolerance)) return true;

            _log.Warning("Layout not yet applied; retry {Attempt}/{Max}.", attempt, MaxRetries);
            DisplayTopology.SetPositions(desired);
        }

        // The last rewrite gets its own wait and check, so the final attempt is verified too
        // before the method reports failure.
        await DisplayTopology.WaitForStableAsync(TimeSpan.FromSeconds(2), cancellationToken: ct).ConfigureAwait(false);
        return IsApplied(desired, tolerance: VerifyTolerance);
    }

    private static bool IsApplied(IReadOnlyList<DisplayPosition> desired, int tolerance)
    {
        // A small tolerance (a few pixels) guards against a display that reports its
        // position a pixel or two off after a mode change without being a real failure.
        IReadOnlyList<DisplaySource> current = DisplayTopology.GetSources();
        // Every target must match, and a target whose GDI name is missing from the live sources
        // fails the whole check. An empty target list passes. Example at tolerance 6: a target of
        // (1920,0) read back as (1916,0) is off by 4 and is accepted, while (1910,0) is off by 10
        // and is rejected.
        return desired.All(d =>
        {
            DisplaySource? source = current.FirstOrDefault(s =>
                string.Equals(s.GdiDeviceName, d.GdiDeviceName, StringComparison.OrdinalIgnoreCase));
            return source is not null
                   && Math.Abs(source.Bounds.X - d.X) <= tolerance
                   && Math.Abs(source.Bounds.Y - d.Y) <= tolerance;
        });
    }

    /// <summary>
    /// Builds a <see cref="MonitorIdentity"/> for a display surface by joining the GDI device
    /// back to its discovered monitor. Unmatched surfaces (no discovered monitor) return empty
    /// identity - they simply cannot be selected by a ForceLeft/ForceRight rule.
    /// </summary>
    private static MonitorIdentity Identity(EngineContext context, DisplaySource source)
    {
        // The first discovered monitor with the same GDI name, ignoring case, supplies the
        // identity.
        MonitorInfo? monitor = context.Monitors.FirstOrDefault(m =>
            string.Equals(m.GdiDeviceName, source.GdiDeviceName, StringComparison.OrdinalIgnoreCase));
        // With all three fields null, Score finds no serial, no name and an empty connection key,
        // so it returns NoMatch under both rules.
        if (monitor is null)
            return new MonitorIdentity(Serial: null, Name: null, Connection: null);

        // Only the connection string feeds the rules; the out value from GetConnection is
        // discarded.
        string connection = context.Discovery.GetConnection(monitor, out _);
        return new MonitorIdentity(monitor.SerialNumber, monitor.Name, connection);
    }
}
