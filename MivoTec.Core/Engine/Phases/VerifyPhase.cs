/*
 * Compares the INI display modes with what the monitors report. On any mismatch it re-applies them
 * once, waits six seconds and compares again.
 */
using MivoTec.Core.Configuration;
using MivoTec.Core.Hardware;

namespace MivoTec.Core.Engine.Phases;

/// <summary>Startup step 8: confirm the target display modes stuck and repair drift.</summary>
public sealed class VerifyPhase : IEnginePhase
{
    public string Name => "Verify";

    public int ProgressStep => 8;
    public string ProgressKey => "Startup.Step8";

    public async Task<PhaseOutcome> RunAsync(EngineContext context)
    {
        IReadOnlyList<ProfileMismatch> mismatches = ProfileApplier.VerifyDisplaySettings(context.Ini, context.Monitors);
        if (mismatches.Count == 0) return PhaseOutcome.Unchanged();

        // Re-apply once, then verify again — what remains is the real outcome.
        ProfileApplier.ApplyDisplaySettings(context.Ini, context.Monitors);
        await context.SettleAndRefreshAsync(TimeSpan.FromSeconds(6)).ConfigureAwait(false);

        // The re-apply's own return value is ignored; this second comparison alone decides between
        // Applied and Failed.
        IReadOnlyList<ProfileMismatch> remaining = ProfileApplier.VerifyDisplaySettings(context.Ini, context.Monitors);
        // Each remaining mismatch becomes one "name setting actual (expected value)" entry, and
        // the entries are joined with "; ".
        return remaining.Count == 0
            ? PhaseOutcome.Applied("Corrected display settings.")
            : PhaseOutcome.Failed(string.Join("; ", remaining.Select(m => $"{m.Monitor.Name} {m.Setting} {m.Actual} (expected {m.Expected})")));
    }
}
