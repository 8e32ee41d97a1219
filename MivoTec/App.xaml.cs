/*
 * The WPF application that Program.Main runs. On startup it shows MivoTec.Wpf's splash, passes the
 * licence gate through Core's LicenseService, then shows the main window with its startup steps fed
 * to the splash, and closes the splash once the window reports UiReady. With ShutdownMode
 * OnMainWindowClose (App.xaml) closing the main window ends the app, and so do the window's own
 * Application.Current.Shutdown() calls.
 */
using System.Windows;
using MivoTec.Core.Engine;
using MivoTec.Core.Licensing;
using MivoTec.Wpf;
using Serilog;

namespace MivoTec;

public partial class App : Application
{
    private async void App_Startup(object sender, StartupEventArgs e)
    {
        // The main window reports steps 0 to 9.
        var splash = new SplashWindow();
        splash.InitSteps(10);
        splash.Show();

        // Nothing runs without a usable licence: its message is shown and the app ends with the
        // engine's licence exit code. Shutdown closes the splash too.
        var license = new LicenseService();
        var status = await license.EnsureActivatedAsync();
        if (!status.IsUsable)
        {
            Log.Warning("Licence not usable ({State}): {Message}", status.State, status.Message);
            MessageBoxOK.Show(status.Message ?? status.State.ToString());
            Shutdown((int)EngineExitCode.LicenseFailed);
            return;
        }

        // An expiring licence is announced at most once a day.
        if (license.ShouldShowExpiryWarning(status))
        {
            MessageBoxOK.Show(status.Message ?? status.State.ToString());
            license.MarkExpiryWarningShown();
        }

        var window = new MainWindow { StartupReporter = splash.ReportStep };
        // Set before the splash closes, so closing the splash does not end the app.
        MainWindow = window;
        window.Show();
        await window.UiReady;
        splash.Close();
    }
}
