/*
 * Shows a modal choice of where to save: all monitors, this model, this monitor, or not at all.
 * The caller fills in the texts, opens the window with ShowDialog and then reads ChosenScope. The
 * three save buttons end with DialogResult true and Disregard ends with false.
 */
using System.Windows;
using MivoTec.Core.Localization;
using MivoTec.Services;

namespace MivoTec;

public partial class MessageBoxSaveScope : Window
{
    /// <summary>
    /// Starts as Disregard, so a window closed without pressing any button reads as not saving.
    /// </summary>
    public SaveScopeResult ChosenScope { get; private set; } = SaveScopeResult.Disregard;

    public MessageBoxSaveScope()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Also overwrites the title and message, so call this before SetTitle or SetMessage when both
    /// are used.
    /// </summary>
    public void ApplyLanguage(Language lang)
    {
        txtb_title.Text = lang.T("UI.SaveScope.Title");
        txtb_message.Text = lang.T("UI.SaveScope.Message");
        btnAllMonitors.Content = lang.T("UI.SaveScope.AllMonitors");
        btnThisModel.Content = lang.T("UI.SaveScope.ThisModel");
        btnThisMonitor.Content = lang.T("UI.SaveScope.ThisMonitor");
        btnDisregard.Content = lang.T("UI.SaveScope.Disregard");
    }

    public void SetTitle(string title)
    {
        txtb_title.Text = title;
    }

    public void SetMessage(string message)
    {
        txtb_message.Text = message;
    }

    private void AllMonitors_Click(object sender, RoutedEventArgs e)
    {
        ChosenScope = SaveScopeResult.AllMonitors;
        DialogResult = true;
        Close();
    }

    private void ThisModel_Click(object sender, RoutedEventArgs e)
    {
        ChosenScope = SaveScopeResult.ThisModel;
        DialogResult = true;
        Close();
    }

    private void ThisMonitor_Click(object sender, RoutedEventArgs e)
    {
        ChosenScope = SaveScopeResult.ThisMonitor;
        DialogResult = true;
        Close();
    }

    private void Disregard_Click(object sender, RoutedEventArgs e)
    {
        ChosenScope = SaveScopeResult.Disregard;
        DialogResult = false;
        Close();
    }
}
