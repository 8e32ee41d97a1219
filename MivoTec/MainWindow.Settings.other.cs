/*
 * Kept out of the build (README): two blocks of MainWindow.Settings.cs from other versions of the
 * window. Nothing calls the serial-keyed layout verification chain, and it needs ActualMonitor,
 * ExpectedLayout, SerialNumberHelper and DisplayConfigInterop, which no file holds. The close
 * handler belongs to a token-based shutdown design whose members no file holds either; the build
 * uses MainWindow.Closing.cs's MainWindow_Closing.
 */
namespace MivoTec
{
    public partial class MainWindow
    {
        private void LogInfo(string message) => _log.Information("[MivoTec] " + message);

        private IReadOnlyList<ActualMonitor> GetActualMonitorsFromOs()
        {
            // The serial is derived from the device path, and IsLayoutApplied matches monitors by
            // that serial.
            var topo = DisplayConfigInterop.GetActiveTopology(detailed: true);

            return topo
                .Select(m => new ActualMonitor
                {
                    SerialNumber = SerialNumberHelper(m.DevicePath),
                    X = m.X,
                    Y = m.Y,
                    Width = m.Width,
                    Height = m.Height,
                    IsPrimary = m.IsPrimary
                })
                .ToList();
        }

        private string TryGetSerialFromCache(string devicePath)
        {
            return null;
        }

        private bool IsLayoutApplied(ExpectedLayout expected, int epsilonPx = 4)
        {
            // Serials are the key, matched ignoring case. ToDictionary throws if two monitors
            // report the same serial or a serial is null, and that exception reaches the caller.
            var actual = GetActualMonitorsFromOs()
                .ToDictionary(m => m.SerialNumber, m => m, StringComparer.OrdinalIgnoreCase);

            // Monitors the OS reports but the expectation omits are ignored, so an empty
            // expectation always verifies.
            foreach (var exp in expected.Monitors)
            {
                if (!actual.TryGetValue(exp.SerialNumber, out var act))
                {
                    LogInfo($"Monitor with serial number '{exp.SerialNumber}' was not found.");
                    return false;
                }

                if (!NearlyEqual(exp.ExpectedX, act.X, epsilonPx))
                {
                    LogInfo($"X position mismatch for {exp.SerialNumber}: expected={exp.ExpectedX}, actual={act.X}");
                    return false;
                }

                if (!NearlyEqual(exp.ExpectedY, act.Y, epsilonPx))
                {
                    LogInfo($"Y position mismatch for {exp.SerialNumber}: expected={exp.ExpectedY}, actual={act.Y}");
                    return false;
                }

                // Primary is checked one way only: an expected secondary that is actually primary
                // still passes.
                if (exp.IsPrimary && !act.IsPrimary)
                {
                    LogInfo($"Primary flag mismatch for {exp.SerialNumber} (expected primary).");
                    return false;
                }

                // A Width or Height of 0 or less in the expectation skips that size check.
                if (exp.Width > 0 && !NearlyEqual(exp.Width, act.Width, epsilonPx))
                {
                    LogInfo($"Width mismatch for {exp.SerialNumber}: expected={exp.Width}, actual={act.Width}");
                    return false;
                }

                if (exp.Height > 0 && !NearlyEqual(exp.Height, act.Height, epsilonPx))
                {
                    LogInfo($"Height mismatch for {exp.SerialNumber}: expected={exp.Height}, actual={act.Height}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Applies and verifies up to maxAttempts times. Returns false only after every attempt
        /// failed verification.
        /// </summary>
        private async Task<bool> ApplyPresetWithVerificationAsync(
            Func<Task> applyPresetAsync,
            ExpectedLayout expected,
            int maxAttempts = 2,
            int settleMs = 600,
            int epsilonPx = 4,
            CancellationToken ct = default)
        {
            // Each attempt reapplies and waits settleMs before checking. With the defaults the
            // settle waits alone cost 2 × 600 ms = 1.2 s before giving up. Exceptions from
            // applyPresetAsync are not caught and end the loop, and ct reaches only the settle
            // wait.
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                LogInfo($"Preset attempt {attempt}/{maxAttempts}...");
                await applyPresetAsync();

                await WaitForDisplaySettleAsync(settleMs, ct);

                if (IsLayoutApplied(expected, epsilonPx))
                {
                    LogInfo("Preset verified OK.");
                    return true;
                }

                LogInfo("Verification failed, retrying...");
            }

            LogInfo("Preset did not verify after retries.");
            return false;
        }

        // ================= Closing =================
        private async void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // settle first (HUD needs deterministic OS state)
                await WaitForDisplaySettleAsync(1200);

                // The loop shows the save prompt at most once. After a save, _closePromptShown is
                // set and the loop runs again only to reread the INI before breaking.
                while (true)
                {
                    // always read fresh
                    await IniStore.ReloadAsync(IniFile);

                    // force-know external monitors
                    if (externalMonitors == null || externalMonitors.Count == 0)
                    {
                        // Errors from the shutdown check are swallowed. A 250 ms pause follows
                        // before externalMonitors is read again.
                        try { await networkMonitor.PerformShutdownCheck(); } catch { }

                        await System.Threading.Tasks.Task.Delay(250);
                    }

                    if (chkDisplaySettings.IsChecked == true && !_closePromptShown && externalMonitors?.Count > 0)
                    {
                        bool savedOrDisregarded = await PromptSaveOnCloseAsync();
                        // Disregard and a failed save both return false here, and both cancel the
                        // close.
                        if (!savedOrDisregarded)
                        {
                            e.Cancel = true;
                            return;
                        }

                        _closePromptShown = true;
                        continue;
                    }

                    break;
                }


                // nothing more to do
                if (!_sliderDirty)
                {
                    // No slider change is pending, so nothing is written; the INI is only reread
                    // before the state is saved.
                    await IniStore.ReloadAsync(IniFile);
                    MapViaDisplayDeviceNameZeroBased();

                    if (chkDisplaySettings.IsChecked == true && _lastHandledPrimaryDeviceName != _lastKnownOsPrimaryDeviceName)
                    {
                        _log.Debug($"DDC: last saved primary: '{_lastHandledPrimaryDeviceName ?? "null"}', current primary: '{_lastKnownOsPrimaryDeviceName ?? "null"}'");
                        _sliderDirty = true;
                    }

                    UpdateExternalTileColors();

                    // Tokens are cancelled in order: shutdownToken before SaveApplicationState,
                    // then cleanup, then the lifetime tasks. The bounded waits cap this path at
                    // 1.2 + 1.5 = 2.7 s after the 1.2 s settle.
                    shutdownToken.Cancel();
                    SaveApplicationState();
                    

                    _killAllToken?.Cancel();
                    if (CleanupTask != null)
                        await AwaitWithTimeout(CleanupTask, TimeSpan.FromSeconds(1.2));

                    _monitorLifetimeCts?.Cancel();
                    if (ShutdownTask != null )
                        await AwaitWithTimeout(ShutdownTask, TimeSpan.FromSeconds(1.5));

                    return;
                }


                // A repeated Closing after _isClosing is set only cancels the tokens and returns,
                // so the save sequence below runs once.
                if (_isClosing)
                {
                    shutdownToken.Cancel();
                    _killAllToken?.Cancel();
                    return;
                }

                _isClosing = true;
                e.Cancel = true;

                // The exit save always covers all monitors; no scope prompt appears on this path.
                _dirtyScopeChosen = SaveScopeResult.AllMonitors;
                await ShowSettingPersistenceOverlayAsync(_lang.T("Saving.Title"), _dirtyScopeChosen);

                // The write happens between showing and hiding the overlay, so the overlay stays
                // up for the whole write.
                await WriteCurrentSlidersToIniAsync(_dirtyScopeChosen);

                await IniStore.ReloadAsync(IniFile);

                EnsureStatus();
                UpdateExternalTileColors();

                _sliderDirty = false;

                await HideSettingPersistenceOverlayAsync();

                // shutdown something before we SaveApplicationState()
                shutdownToken.Cancel();

                SaveApplicationState();

                _killAllToken?.Cancel();
                if (CleanupTask != null)
                    await AwaitWithTimeout(CleanupTask, TimeSpan.FromSeconds(1.5));

                _monitorLifetimeCts?.Cancel();
                if (ShutdownTask != null)
                    await AwaitWithTimeout(ShutdownTask, TimeSpan.FromSeconds(1.5));

                _log.Information("Persisted + applied settings before exit; continuing shutdown.");
                Application.Current.Dispatcher.Invoke(
                    () => Application.Current.Shutdown(),
                    System.Windows.Threading.DispatcherPriority.Normal  // queued, so HUD can close first
                );
            }
            catch (Exception ex)
            {
                // The fallback keeps the same cancel, save and bounded-wait order, with waits up
                // to 1.5 + 1.5 = 3 s. It then shuts down directly instead of queuing.
                _log.Warning(ex, "OnWindowClosing sequence failed; applying fallback and exiting.");

                shutdownToken.Cancel();
                SaveApplicationState();
                
                _killAllToken?.Cancel();
                if (CleanupTask != null)
                    await AwaitWithTimeout(CleanupTask, TimeSpan.FromSeconds(1.5));

                _monitorLifetimeCts?.Cancel();
                if (ShutdownTask != null)
                    await AwaitWithTimeout(ShutdownTask, TimeSpan.FromSeconds(1.5));

                Application.Current.Shutdown();
            }
        }
    }
}
