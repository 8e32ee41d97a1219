/*
 * Fills the shared context with the monitors found at startup, waiting a bounded time for at least
 * one, and stops the run when none appear.
 */
using MivoTec.Core.Hardware;

namespace MivoTec.Core.Engine.Phases;

/// <summary>
/// Step 2 (ProgressKey Startup.Step2): discover
/// DDC-capable monitors, waiting up to three seconds for at least one.
/// </summary>
public sealed class DiscoverPhase : IEnginePhase
{
    public string Name => "Discover";
    public int ProgressStep => 2;
    public string ProgressKey => "Startup.Step2";

    public async Task<PhaseOutcome> RunAsync(EngineContext context)
    {
        // Asks for one monitor with a three-second limit (two retries 1.5 s apart), honouring the
        // run's cancellation token.
        context.Monitors = await context.Discovery.DiscoverAsync(
            expectedCount: 1,
            maxRetries: 2,
            retryDelay: MonitorDiscovery.DefaultRetryDelay,
            cancellationToken: context.CancellationToken)
            .ConfigureAwait(false);

        // The expected count is set to the number actually found, not to the target of 1 passed
        // above.
        context.ExpectedMonitorCount = context.Monitors.Count;

        if (context.Monitors.Count == 0)
        {
            // An empty result sets StopRequested and reports Skipped, not Failed.
            context.StopRequested = true;

            return PhaseOutcome.Skipped("No DDC-capable external monitors found.");
        }

        return PhaseOutcome.Unchanged($"{context.Monitors.Count} monitor(s) found.");
    }
}
