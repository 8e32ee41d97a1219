/*
 * The choice made in the save-scope dialog (MessageBoxSaveScope): where slider values are saved as
 * defaults, or nothing saved (Disregard, also when the dialog is closed another way).
 */
namespace MivoTec;

public enum SaveScopeResult
{
    Disregard,
    /// <summary>[Monitor 1] and [Monitor 2].</summary>
    AllMonitors,
    /// <summary>The section named after the monitor's model.</summary>
    ThisModel,
    /// <summary>[Monitor#serial].</summary>
    ThisMonitor
}
