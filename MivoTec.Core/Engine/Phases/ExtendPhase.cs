/*
 * Extends a cloned desktop at startup unless the INI turns deduplication off or asks for the FREE
 * layout preset, and reports the topology change as the phase outcome.
 */
using MivoTec.Core.Configuration;
using MivoTec.Core.Hardware;

namespace MivoTec.Core.Engine.Phases;

/// <summary>
/// Step 1 (ProgressKey Startup.Step1): break accidental Windows
/// cloning by extending the desktop when [Settings] Deduplicate is enabled
/// (default Yes) and no fixed manual layout was requested.
/// </summary>
public sealed class ExtendPhase : IEnginePhase
{
    public string Name => "Extend";
    public int ProgressStep => 1;
    public string ProgressKey => "Startup.Step1";

    public async Task<PhaseOutcome> RunAsync(EngineContext context)
    {
        // A missing Deduplicate key reads as true, so extending is the default.
        if (!IniValues.GetBool(context.Ini, "Settings", "Deduplicate", fallback: true))
        {
            return PhaseOutcome.Skipped("Deduplicate=No");
        }

        // Only a preset that parses as FREE skips the step; a missing or unparseable preset falls
        // through to extending.
        if (LayoutResolver.TryParsePreset(IniValues.Get(context.Ini, "Layout", "Preset"), out var preset)
            && preset == LayoutPreset.FREE)
        {
            return PhaseOutcome.Skipped("Preset=FREE (duplicate mode may be intentional)");
        }

        var result = await DisplayTopology.ExtendAsync(cancellationToken: context.CancellationToken)
            .ConfigureAwait(false);

        // A failure message is attached only when the result is Failed; other results carry none.
        return PhaseOutcome.From(
            result,
            result == ChangeResult.Failed ? "Clone mode still active after Extend." : null);
    }
}
