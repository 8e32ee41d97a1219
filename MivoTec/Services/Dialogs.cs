/*
 * Shows in-app dialogs and turns their outcomes into simple results. ShowAsync is the single path
 * all helpers use: it looks for a loaded, visible, non-transparent MainWindow and reuses its
 * dialog host. Without such a window it opens a temporary DialogWindow for the length of one
 * dialog. MessageAsync, ConfirmAsync and AskSaveScopeAsync each build a DialogRequest with
 * localized button text and map the returned outcome.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MivoTec.Controls;
using MivoTec.Core.Configuration;
using MivoTec.Core.Localization;

namespace MivoTec.Services;

/// <summary>
/// Shared helper for showing dialogs from anywhere in the app. Prefers hosting
/// the dialog on a visible, loaded MainWindow and falls back to a standalone
/// DialogWindow when no main window is shown.
/// </summary>
public static class Dialogs
{
    public static async Task<DialogOutcome> ShowAsync(DialogRequest request, Language? language = null)
    {
        // Opacity above zero excludes a main window that exists but is faded out, and the first
        // window that qualifies wins.
        var host = Application.Current?
            .Windows.OfType<MainWindow>().FirstOrDefault(w => w.IsLoaded && w.IsVisible && w.Opacity > 0)?
            .DialogHost;

        if (host is not null)
        {
            // The copy label is set only when a language is passed; otherwise the host keeps the
            // label it already had.
            if (language is not null) host.CopyLabel = language.T("UI.Copy");
            return await host.ShowAsync(request);
        }

        var window = new DialogWindow();
        if (language is not null) window.Dialog.CopyLabel = language.T("UI.Copy");
        window.Show();
        try
        {
            return await window.Dialog.ShowAsync(request);
        }
        finally
        {
            // Closing in finally removes the temporary window even when the dialog throws.
            window.Close();
        }
    }

    /// <summary>
    /// The copy text is the title, a blank line and the message, with the app name standing in for
    /// a missing title: a null title and "Saved" give "MivoTec\n\nSaved".
    /// </summary>
    public static Task MessageAsync(Language language, string message, string? title = null, bool allowCopy = false) =>
        ShowAsync(new DialogRequest(
            title ?? "MivoTec",
            message,
            language.T("UI.OK"))
        {
            CopyText = allowCopy ? (title ?? "MivoTec") + "\n\n" + message : null
        }, language);

    public static async Task<bool> ConfirmAsync(Language language, string title, string message,
        string? yesText = null, string? noText = null)
    {
        var outcome = await ShowAsync(new DialogRequest(title, message, yesText ?? language.T("UI.Yes"))
        {
            SecondaryText = noText ?? language.T("UI.No")
        }, language);
        // Any outcome other than the primary button, including the secondary one, counts as false.
        return outcome.IsPrimary;
    }

    /// <summary>
    /// Asks where to store a change: all monitors, this model, or this monitor
    /// only, with "Disregard" as the cancel option. Returns the chosen scope, or
    /// null if the user disregarded the change.
    /// </summary>
    public static async Task<SaveScope?> AskSaveScopeAsync(Language language, string? title = null, string? message = null)
    {
        var outcome = await ShowAsync(new DialogRequest(
            title ?? language.T("UI.SaveScope.Title"),
            message ?? language.T("UI.SaveScope.Message"),
            language.T("UI.Save"))
        {
            CancelText = language.T("UI.SaveScope.Disregard"),
            Choices = new[]
            {
                language.T("UI.SaveScope.AllMonitors"),
                language.T("UI.SaveScope.ThisModel"),
                language.T("UI.SaveScope.ThisMonitor")
            },
            DefaultChoice = 1
        }, language);

        // Any non-primary outcome, such as Disregard, returns null.
        if (!outcome.IsPrimary) return null;
        // Choice indexes follow the order of the Choices array; index 1 (the default) and any
        // unexpected index map to ThisModel, so a choice of 5 still saves for this model.
        return outcome.Choice switch
        {
            0 => SaveScope.AllMonitors,
            2 => SaveScope.ThisMonitor,
            _ => SaveScope.ThisModel
        };
    }
}
