using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IniParser;
using Microsoft.Win32;

namespace MivoTec
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The displays as the layout sees them, left to right (SnapshotDisplays).
        /// </summary>
        private List<DispSnap> GetScreensSnapshot() => SnapshotDisplays();

        /// <summary>
        /// The display the layout places at (0,0): the flagged primary, else the internal display,
        /// else the leftmost external. Null when the list holds no display.
        /// </summary>
        private static DispSnap? GetPrimarySnap(List<DispSnap> snaps)
        {
            return snaps.FirstOrDefault(s => s.IsPrimary)
                   ?? snaps.FirstOrDefault(s => !s.IsExternal)
                   ?? snaps.Where(s => s.IsExternal).OrderBy(s => s.X).ThenBy(s => s.Y).FirstOrDefault();
        }

        /// <summary>
        /// True when the snapshot gives no layout to build: no display at all, or two or more
        /// displays classified as internal, which makes the internal/external split unreliable.
        /// </summary>
        private static bool NoDisplaysToApply(List<DispSnap> snaps)
        {
            int internalCount = snaps.Count(s => !s.IsExternal);
            if (internalCount > 1)
            {
                _log.Warning("Multiple displays classified as internal ({Count}). Connector detection may have been unstable. Aborting layout apply.", internalCount);
                return true;
            }
            return snaps.Count == 0;
        }

        private async void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_sliderDirty && !_engineMode)
            {
                // Cancel must be set before the first await, because the close decision is read
                // when the handler yields.
                e.Cancel = true;
                // Detached so the shutdown below does not prompt again.
                Closing -= MainWindow_Closing;
                await PromptSaveOnCloseAsync();
                _log.Information("Closing after on-close save prompt.");
                try
                {
                    SystemEvents.PowerModeChanged -= OnPowerModeChanged;
                }
                catch
                {
                }
                try
                {
                    SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
                }
                catch
                {
                }
                try
                {
                    Program.ReleaseAppMutex();
                }
                catch
                {
                }
                try
                {
                    Serilog.Log.CloseAndFlush();
                }
                catch
                {
                }
                // The close was cancelled, so the app has to be shut down explicitly.
                Application.Current.Shutdown();
                return;
            }

            _log.Information("Main application closing: unregistering system events and releasing single instance lock");
            try
            {
                SystemEvents.PowerModeChanged -= OnPowerModeChanged;
                SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error while unregistering system events");
            }
            try
            {
                Program.ReleaseAppMutex();
                _log.Debug("Release application called");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Release application threw exception");
            }
            // Flushed last, so the log entries above are written.
            try
            {
                Serilog.Log.CloseAndFlush();
            }
            catch
            {
            }
        }
    }
}
