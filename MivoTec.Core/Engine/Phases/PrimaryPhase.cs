/*
 * Picks one display and makes it the OS primary. With Primary=Laptop in the Layout section, the
 * target is the live built-in panel; otherwise it is the first discovered monitor whose own INI
 * section sets Primary. The chosen GDI name goes to DisplayTopology.SetPrimary, and the phase
 * waits for the displays to settle only when that call reports a change.
 */
using MivoTec.Core.Configuration;
using MivoTec.Core.Hardware;

namespace MivoTec.Core.Engine.Phases;

/// <summary>Startup step 8: make the configured display the OS primary.</summary>
/// <remarks>
/// The Windows primary display owns the taskbar and the origin of the virtual desktop. Primary=Laptop
/// resolves to whichever display currently hosts the built-in panel.
/// </remarks>
public sealed class PrimaryPhase : IEnginePhase
{
    public string Name => "Primary";

    public int ProgressStep => 8;
    public string ProgressKey => "Startup.Step8";

    public async Task<PhaseOutcome> RunAsync(EngineContext context)
    {
        string? targetGdiName = null;
        string description = "";

        // The value is compared ignoring case, so "laptop" also selects the built-in panel. Any
        // other value, or none, falls through to the per-monitor sections.
        if (string.Equals(IniValues.Get(context.Ini, "Layout", "Primary"), "Laptop", StringComparison.OrdinalIgnoreCase))
        {
            // The panel is taken from the live sources rather than the discovered monitor list, so
            // the target is its current GDI name.
            DisplaySource? internalDisplay = DisplayTopology.GetSources().FirstOrDefault(s => s.IsInternal);
            if (internalDisplay is null)
                return PhaseOutcome.Skipped("Primary=Laptop, but no internal display is active.");
            targetGdiName = internalDisplay.GdiDeviceName;
            description = "Laptop on " + targetGdiName;
        }
        else
        {
            // Each monitor index maps to its own generic INI section. The first section with
            // Primary=true wins and later ones are ignored, so two sections marked primary still
            // give one target.
            for (int index = 0; index < context.Monitors.Count; index++)
            {
                if (!IniValues.GetBool(context.Ini, IniKeys.Sections.Generic(index), "Primary", false)) continue;
                targetGdiName = context.Monitors[index].GdiDeviceName;
                description = context.Monitors[index].Name + " on " + targetGdiName;
                break;
            }
        }

        if (targetGdiName is null) return PhaseOutcome.Skipped("No primary display configured.");

        ChangeResult result = DisplayTopology.SetPrimary(targetGdiName);
        // Only an Applied result waits 6 seconds. Any other result returns at once, mapped by
        // PhaseOutcome.From together with the description.
        if (result == ChangeResult.Applied) await context.SettleAndRefreshAsync(TimeSpan.FromSeconds(6)).ConfigureAwait(false);
        return PhaseOutcome.From(result, description);
    }
}
