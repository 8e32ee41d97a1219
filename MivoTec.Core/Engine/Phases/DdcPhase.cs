/*
 * Runs the brightness and contrast write as an engine phase, stores the per-monitor results on the
 * shared context, and turns them into a single phase outcome.
 */
namespace MivoTec.Core.Engine.Phases;

/// <summary>
/// Step 7 (ProgressKey Startup.Step7): DDC/CI brightness and
/// contrast. Best-effort per monitor; counts as overall success when at least
/// one monitor accepted the writes.
/// </summary>
public sealed class DdcPhase : IEnginePhase
{
    public string Name => "BrightnessContrast";
    public int ProgressStep => 7;
    public string ProgressKey => "Startup.Step7";

    public Task<PhaseOutcome> RunAsync(EngineContext context)
    {
        var results = ProfileApplier.ApplyBrightnessContrast(context.Ini, context.Monitors);
        // Results are stored even when the list is empty.
        context.DdcResults = results;

        if (results.Count == 0)
        {
            return Task.FromResult(PhaseOutcome.Skipped("No whitelisted monitors."));
        }

        // With 3 results and 1 failure the phase is Applied with "1 of 3 monitor(s)..."; 3
        // failures give Failed; 0 failures give Applied with no message.
        var failed = results.Count(static r => !r.Success);

        return Task.FromResult(
            failed == results.Count
                ? PhaseOutcome.Failed("DDC write failed for every monitor.")
                : PhaseOutcome.Applied(failed > 0 ? $"{failed} of {results.Count} monitor(s) did not accept all values." : null));
    }
}
