/*
 * Applies the INI display modes to the discovered monitors. The six-second settle and the Applied
 * outcome follow only when ProfileApplier reports that it changed something.
 */
using MivoTec.Core.Configuration;
using MivoTec.Core.Hardware;

namespace MivoTec.Core.Engine.Phases;

/// <summary>Startup step 3: apply display modes and refresh rates from the INI.</summary>
public sealed class ProfilesPhase : IEnginePhase
{
    public string Name => "Profiles";

    public int ProgressStep => 3;
    public string ProgressKey => "Startup.Step3";

    public async Task<PhaseOutcome> RunAsync(EngineContext context)
    {
        if (!ProfileApplier.ApplyDisplaySettings(context.Ini, context.Monitors))
            return PhaseOutcome.Unchanged();

        await context.SettleAndRefreshAsync(TimeSpan.FromSeconds(6)).ConfigureAwait(false);
        return PhaseOutcome.Applied();
    }
}
