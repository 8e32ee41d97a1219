/*
 * Manages the cards for up to two external DDC monitors. It fills each card from the detected
 * monitor list and reads live brightness (VCP 0x10) and contrast into the sliders. It also writes
 * values resolved from the INI file back to the monitors, and turns user slider moves into
 * debounced pending updates. Every slider change made by code goes through SetSliderSilently, so
 * OnSliderValueChanged only reacts to user input; the _isInitializing and isSyncing flags also
 * block it. The _sliderDirty flag makes INI-driven loads step aside while changes are pending. The
 * rest are INI helpers: per-serial "Monitor#" sections seeded from positional "Monitor N"
 * sections, and force rules read from sections and serial files.
 */
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Formats.Asn1;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.IO.Compression;
using IniParser;
using IniParser.Model;
using Microsoft.Win32;
using Serilog;
using MivoTec.Helpers;
using MivoTec.Core.Hardware;

namespace MivoTec
{
    public partial class MainWindow : Window     
    {
        /// <summary>
        /// Index 0 selects the first monitor's three contrast controls; every other value,
        /// including negative ones, selects the second monitor's controls.
        /// </summary>
        private void SetContrastVisible(int monitorIndex, bool visible)
        {
            // Hidden keeps the controls' layout space, so hiding contrast does not shift the rest
            // of the card the way Collapsed would.
            var vis = visible ? Visibility.Visible : Visibility.Hidden;
            if (monitorIndex == 0)
            {
                Slider1Contrast.Visibility = vis;
                ContrastSlider1.Visibility = vis;
                ContrastPercent1.Visibility = vis;
            }
            else
            {
                Slider2Contrast.Visibility = vis;
                ContrastSlider2.Visibility = vis;
                ContrastPercent2.Visibility = vis;
            }
        }

        /// <summary>
        /// Hides all four firmware indicators first, so a skipped or failed evaluation never leaves
        /// a stale upgrade button or OK image showing. Only a completed evaluation can make them
        /// visible again.
        /// </summary>
        private async Task UpdateFirmwareButtonsAsync()
        {
            try
            {
                btn_mon1upgrade.Visibility = Visibility.Collapsed;
                btn_mon2upgrade.Visibility = Visibility.Collapsed;

                if (img_fwmon1ok != null) img_fwmon1ok.Visibility = Visibility.Collapsed;
                if (img_fwmon2ok != null) img_fwmon2ok.Visibility = Visibility.Collapsed;

                // With no mapper or no monitors, everything stays collapsed and the evaluator is
                // not called.
                if (_monitorMapper == null || externalMonitors == null || externalMonitors.Count == 0)
                    return;

                // The four flags of the result map one-to-one onto the two upgrade buttons and the
                // two OK images.
                var eval = await _fwUpdater.EvaluateAsync(externalMonitors, _monitorMapper, _log);

                btn_mon1upgrade.Visibility = eval.Monitor1UpgradeAvailable ? Visibility.Visible : Visibility.Collapsed;
                btn_mon2upgrade.Visibility = eval.Monitor2UpgradeAvailable ? Visibility.Visible : Visibility.Collapsed;

                if (img_fwmon1ok != null)
                    img_fwmon1ok.Visibility = eval.Monitor1OkVisible ? Visibility.Visible : Visibility.Collapsed;

                if (img_fwmon2ok != null)
                    img_fwmon2ok.Visibility = eval.Monitor2OkVisible ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // Any failure is logged and everything is collapsed again, so the returned task
                // does not fault. This matters because ApplyExternalMonitorsToUi discards the task
                // without awaiting it.
                _log.Error(ex, "[FW] UpdateFirmwareButtonsAsync failed");
                btn_mon1upgrade.Visibility = Visibility.Collapsed;
                btn_mon2upgrade.Visibility = Visibility.Collapsed;
                if (img_fwmon1ok != null) img_fwmon1ok.Visibility = Visibility.Collapsed;
                if (img_fwmon2ok != null) img_fwmon2ok.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Stores the detected list and fills card 1 and card 2 from its first two entries; further
        /// entries get no card. Live VCP values are loaded per card, and firmware evaluation is
        /// started last without waiting for it. Whether the external UI is enabled depends only on
        /// whether at least one monitor exists.
        /// </summary>
        private void ApplyExternalMonitorsToUi(List<MonitorMapper.MonitorInfo> monitors)
        {
            // A null argument becomes an empty list, so the Count checks below and the later
            // indexing by other methods have a list to work on.
            externalMonitors = monitors ?? new List<MonitorMapper.MonitorInfo>();
            _log.Information($"Number of monitors found with DDC: {externalMonitors.Count}");

            if (externalMonitors.Count >= 1)
            {
                cardMon1.Visibility = Visibility.Visible;

                Monitor1Label.Text = externalMonitors[0].Name;
                // A missing serial is shown as "Unknown" instead of an empty field.
                Monitor1Serial.Content = externalMonitors[0].SerialNumber ?? "Unknown";
                Monitor1Display.Content = externalMonitors[0].DisplayDeviceName;

                // Must run after externalMonitors is assigned above, because LoadMonitorIntoUI
                // indexes that list; it does nothing while _sliderDirty is set.
                LoadMonitorIntoUI(0);

                // The out value of GetConnection is discarded; only the returned text is shown.
                Monitor1Connection.Content = _monitorMapper.GetConnection(externalMonitors[0], out _);
                // Only the last three characters of the firmware string are shown, for example
                // "M2T104" becomes "104"; a blank value shows "N/A".
                Monitor1Firmware.Content = Last3(_monitorMapper.GetFirmware(externalMonitors[0]));

                // The external controls are enabled exactly when a first monitor exists and
                // disabled in the else branch.
                SetExternalUiEnabled(true);
            }
            else
            {
                cardMon1.Visibility = Visibility.Collapsed;
                SetExternalUiEnabled(false);
            }

            // ---- MONITOR 2 ----
            if (externalMonitors.Count >= 2)
            {
                cardMon2.Visibility = Visibility.Visible;

                Monitor2Label.Text = externalMonitors[1].Name;
                Monitor2Serial.Content = externalMonitors[1].SerialNumber ?? "Unknown";
                Monitor2Display.Content = externalMonitors[1].DisplayDeviceName;

                LoadMonitorIntoUI(1);

                Monitor2Connection.Content = _monitorMapper.GetConnection(externalMonitors[1], out _);
                Monitor2Firmware.Content = Last3(_monitorMapper.GetFirmware(externalMonitors[1]));
            }
            else
            {
                cardMon2.Visibility = Visibility.Collapsed;
            }

            // === FIRMWARE UPDATE LOGIC ===
            _ = UpdateFirmwareButtonsAsync();
        }

        /// <summary>
        /// Applies the INI values for one monitor. It reads the file fresh on every call and
        /// resolves the desired brightness and contrast. It writes both to the monitor over DDC and
        /// updates a slider and its labels only when that write succeeded. The displayed value is
        /// the one the mapper reports as applied, which can differ from the desired one. The method
        /// reads the file without writing it back.
        /// </summary>
        private async Task ApplyFromIniForMonitorAsync(int monitorIndex)
        {
            // An index outside the detected list does nothing, so callers may pass 0 or 1 without
            // checking how many monitors exist.
            if (monitorIndex < 0 || monitorIndex >= externalMonitors.Count)
                return;

            // Pending user changes have not been sent yet; applying the INI now would overwrite
            // the sliders the user just moved.
            if (_sliderDirty)
            {
                _log.Information("ApplyFromIniForMonitorAsync({Index}) skipped — slider changes pending (sliderDirty=true).", monitorIndex);
                return;
            }

            var parser = new FileIniDataParser();
            IniData data = parser.ReadFile(IniFile);

            var mi = externalMonitors[monitorIndex];
            // Besides the two percentages, the tuple carries the section each value came from;
            // those two names are used only in the log.
            var (desiredB, desiredC, fromB, fromC) = ResolveBrightnessContrast(data, mi, monitorIndex);

            // The log shows the 1-based monitor number, matching the card labels.
            _log.Information(
                "Resolved desired values for monitor {Index}: B={B} (from [{FromB}]), C={C} (from [{FromC}])",
                monitorIndex + 1, desiredB, fromB, desiredC, fromC);

            // -------------------------
            // BRIGHTNESS
            // -------------------------
            if (_monitorMapper.TrySetVcpPercent(mi.PhysicalHandle, 0x10, desiredB, out double appliedB))
            {
                // The slider is set silently so this programmatic value is not queued as a new
                // user change and written to the monitor again.
                if (monitorIndex == 0) SetSliderSilently(BrightnessSlider1, appliedB);
                else SetSliderSilently(BrightnessSlider2, appliedB);

                // Display methods take the 1-based monitor number, hence the +1.
                UpdateBrightnessDisplay(monitorIndex + 1, appliedB);
            }

            // -------------------------
            // CONTRAST
            // -------------------------
            if (_monitorMapper.TrySetVcpPercent(mi.PhysicalHandle, VcpCodes.Contrast, desiredC, out double appliedC))
            {
                // Same pattern as brightness; contrast is written even if the brightness write
                // failed.
                if (monitorIndex == 0) SetSliderSilently(ContrastSlider1, appliedC);
                else SetSliderSilently(ContrastSlider2, appliedC);

                // Shows the applied contrast value for the 1-based monitor number.
                UpdateContrastDisplay(monitorIndex + 1, appliedC);
            }

            // There is nothing real to await; all work above has already run synchronously when
            // the returned task completes.
            await Task.CompletedTask;
        }

        /// <summary>
        /// F0 rounds to a whole number, for example 74.6 shows as "75". Monitor numbers other than
        /// 1 and 2 change nothing.
        /// </summary>
        private void UpdateBrightnessDisplay(int monitorNr, double percent)
        {
            string val = $"{percent:F0}";

            if (monitorNr == 1)
            {
                lbl_mon1bright.Content = val;
                BrightnessPercent1.Text = val;
            }
            else if (monitorNr == 2)
            {
                lbl_mon2bright.Content = val;
                BrightnessPercent2.Text = val;
            }
        }

        /// <summary>
        /// Same as UpdateBrightnessDisplay, for the contrast label and text of monitor 1 or 2.
        /// </summary>
        private void UpdateContrastDisplay(int monitorNr, double percent)
        {
            string val = $"{percent:F0}";

            if (monitorNr == 1)
            {
                lbl_mon1contrast.Content = val;
                ContrastPercent1.Text = val;
            }
            else if (monitorNr == 2)
            {
                lbl_mon2contrast.Content = val;
                ContrastPercent2.Text = val;
            }
        }

        /// <summary>
        /// Returns "N/A" for null or blank input. Otherwise it trims the string and returns it
        /// whole if it has three characters or fewer, or its last three characters: " FW1.02 "
        /// becomes "FW1.02", which becomes ".02".
        /// </summary>
        private static string Last3(string? s)
        {
            if (string.IsNullOrWhiteSpace(s)) return "N/A";
            s = s.Trim();
            return s.Length <= 3 ? s : s.Substring(s.Length - 3);
        }

        /// <summary>
        /// Reads the monitor's current and maximum VCP values and shows them as percentages. A
        /// failed read leaves that slider and its label unchanged. Like
        /// ApplyFromIniForMonitorAsync, it steps aside while slider changes are pending.
        /// </summary>
        private void LoadMonitorIntoUI(int monitorIndex)
        {
            if (monitorIndex < 0 || monitorIndex >= externalMonitors.Count)
                return;

            if (_sliderDirty)
            {
                _log.Information("LoadMonitorIntoUI({Index}) skipped — slider changes pending (sliderDirty=true).", monitorIndex);
                return;
            }

            var mi = externalMonitors[monitorIndex];

            // Brightness
            if (_monitorMapper.TryReadVcp(mi.PhysicalHandle, 0x10, out uint cur, out uint max))
            {
                // Scales the raw value to 0 to 100: cur 40 with max 80 gives 50. A max of 0 yields
                // 0 instead of a division by zero.
                double pct = max > 0 ? (cur * 100.0 / max) : 0;

                if (monitorIndex == 0) SetSliderSilently(BrightnessSlider1, pct);
                else SetSliderSilently(BrightnessSlider2, pct);

                UpdateBrightnessDisplay(monitorIndex + 1, pct);
            }

            // Contrast
            if (_monitorMapper.TryReadVcp(mi.PhysicalHandle, VcpCodes.Contrast, out uint cC, out uint mC))
            {
                // Same scaling for contrast, for example 30 of 60 gives 50.
                double pC = mC > 0 ? (cC * 100.0 / mC) : 0;

                if (monitorIndex == 0) SetSliderSilently(ContrastSlider1, pC);
                else SetSliderSilently(ContrastSlider2, pC);

                UpdateContrastDisplay(monitorIndex + 1, pC);
            }
        }

        /// <summary>
        /// Detaching the handler for the assignment means no pending update is queued for this
        /// change. Other ValueChanged subscribers still run. The handler is attached afterwards
        /// whether or not it was attached before.
        /// </summary>
        private void SetSliderSilently(Slider slider, double value)
        {
            slider.ValueChanged -= OnSliderValueChanged;
            // A WPF Slider coerces Value into its Minimum..Maximum range, so the shown value can
            // differ from the argument.
            slider.Value = value;
            slider.ValueChanged += OnSliderValueChanged;
        }

        /// <summary>
        /// The slider's Tag must hold the 1-based monitor number as text. A name containing
        /// "Brightness" selects VCP 0x10, and any other name selects contrast. Each call replaces
        /// the monitor's pending update and restarts its timer, so only the latest change within
        /// the timer interval survives.
        /// </summary>
        private void QueuePendingForSlider(Slider slider)
        {
            if (slider.Tag == null) return;
            if (!int.TryParse(slider.Tag.ToString(), out int monitorNr1Based)) return;

            int idx = monitorNr1Based - 1;
            // Tags that name no detected monitor are ignored.
            if (idx < 0 || idx >= externalMonitors.Count) return;

            byte vcp = slider.Name.Contains("Brightness", StringComparison.OrdinalIgnoreCase)
                ? (byte)0x10
                : VcpCodes.Contrast;

            var upd = new PendingUpdate
            {
                Slider = slider,
                VcpCode = vcp,
                MonitorIndex = idx
            };

            // Monitor 1 uses the first slot and timer; every other valid number uses the second.
            if (monitorNr1Based == 1)
            {
                pending1 = upd;
                // Stopping and starting again restarts the interval. A drag that raises many
                // changes within the interval therefore leads to one write after the user pauses.
                debounceTimer1.Stop();
                debounceTimer1.Start();
            }
            else
            {
                pending2 = upd;
                debounceTimer2.Stop();
                debounceTimer2.Start();
            }
        }



        /// <summary>
        /// Works out which card shows the primary display by comparing the primary display name
        /// with the display names shown on the two cards, ignoring case. If one matches, that
        /// card's label is shown. Otherwise the fallback text is shown, for example when the
        /// primary display is not on either card.
        /// </summary>
        private void UpdatePrimaryMonitorName()
        {
            // 0) Determine the PRIMARY display snapshot
            var displays = SnapshotDisplays();
            // Without a primary entry in the snapshot, the label keeps its previous content.
            var primary = displays.FirstOrDefault(s => s.IsPrimary);
            if (primary == null) return; // nothing reliable to do

            var primaryName = (primary.DisplayName ?? "").Trim();
            // Reads back what the cards display rather than the monitor list, so the result agrees
            // with what the user sees.
            var m1Mapped = (Monitor1Display?.Content?.ToString() ?? "").Trim(); // what Monitor 1 row ended up being
            var m2Mapped = (Monitor2Display?.Content?.ToString() ?? "").Trim(); // what Monitor 2 row ended up being

            var m1Label = (Monitor1Label?.Text ?? "").Trim();
            var m2Label = (Monitor2Label?.Text ?? "").Trim();

            // 1) If the primary display mapped to Monitor 1 => show Monitor 1 label
            if (!string.IsNullOrWhiteSpace(primaryName) &&
                !string.IsNullOrWhiteSpace(m1Mapped) &&
                string.Equals(primaryName, m1Mapped, StringComparison.OrdinalIgnoreCase))
            {
                // Blank names are excluded above, so two empty strings never count as a match.
                lbl_primaryMonitor.Content = m1Label;
                return;
            }

            // 2) If the primary display mapped to Monitor 2 => show Monitor 2 label
            if (!string.IsNullOrWhiteSpace(primaryName) &&
                !string.IsNullOrWhiteSpace(m2Mapped) &&
                string.Equals(primaryName, m2Mapped, StringComparison.OrdinalIgnoreCase))
            {
                lbl_primaryMonitor.Content = m2Label;
                return;
            }

            // 3) Fallback
            lbl_primaryMonitor.Content = "Generic PnP Monitor";
        }

        /// <summary>
        /// Switches between the one-monitor and two-monitor layouts. With fewer than two monitors,
        /// the sync checkbox is hidden and unchecked, and the reverse button is disabled. The
        /// second card, its border and the second preview column are also removed, and the window
        /// is narrowed.
        /// </summary>
        private void UpdateExternalCheckboxState()
        {
            // A null list counts as zero monitors.
            bool hasTwoExternal = (externalMonitors?.Count ?? 0) >= 2;

            UpdateWindowCompactness(hasTwoExternal);

            chkSyncMonitors.Visibility = hasTwoExternal ? Visibility.Visible : Visibility.Collapsed;
            btn_reverseDisplays.IsEnabled = hasTwoExternal;

            // Show/hide the right-hand monitor card (Monitor 2 UI)
            cardMon2.Visibility = hasTwoExternal ? Visibility.Visible : Visibility.Collapsed;

            // A star width shares the free width with the other star columns, while a width of 0
            // removes the column entirely.
            colMon2.Width = hasTwoExternal ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            brdr_mon2.Visibility = hasTwoExternal ? Visibility.Visible : Visibility.Collapsed;

            colPreview2.Width = hasTwoExternal ? new GridLength(1, GridUnitType.Star) : new GridLength(0);

            if (!hasTwoExternal)
            {
                // Unchecking keeps OnSliderValueChanged from mirroring changes to a second monitor
                // while the box is hidden.
                chkSyncMonitors.IsChecked = false; // reset
            }
        }

        /// <summary>
        /// The window is 1280 wide with two monitors and 880 with one. The 0.5 tolerance skips
        /// reassigning a width that differs only by rounding, and the right panel column is fixed
        /// at 360.
        /// </summary>
        private void UpdateWindowCompactness(bool hasTwoExternal)
        {
            double targetW = hasTwoExternal ? 1280.0 : 880.0;

            if (Math.Abs(Width - targetW) > 0.5)
                Width = targetW;

            // Keep right panel constant-ish
            if (colRightPanel != null)
                colRightPanel.Width = new GridLength(360);
        }

        /// <summary>
        /// Handles user slider moves. It builds the list of sliders to change from the two sync
        /// checkboxes, sets them all to the rounded value silently, updates their labels, then
        /// queues a pending write for each one. With both syncs on, a brightness move on monitor 1
        /// changes all four sliders: (0,B), (0,C), (1,B), (1,C).
        /// </summary>
        void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Changes raised during initialization or while this handler is mirroring values are
            // ignored, so neither triggers a write.
            if (_isInitializing) return;
            if (isSyncing) return;
            if (sender is not Slider slider) return;
            if (slider.Tag == null) return;
            if (!int.TryParse(slider.Tag.ToString(), out int monitorNr1Based)) return;

            int idxSource = monitorNr1Based - 1;
            // This path only handles monitors 1 and 2.
            if (idxSource < 0 || idxSource >= 2) return;

            bool isBrightness = slider.Name.Contains("Brightness", StringComparison.OrdinalIgnoreCase);
            bool isContrast = slider.Name.Contains("Contrast", StringComparison.OrdinalIgnoreCase);
            // A slider whose name contains neither word is not one this handler controls.
            if (!isBrightness && !isContrast) return;

            // Rounding then clamping: 100.6 becomes 101, then 100. Math.Round rounds halves to
            // even, so 62.5 becomes 62.
            int newValue = (int)Math.Round(slider.Value);
            newValue = Math.Clamp(newValue, 0, 100);

            bool syncBC = chkSyncBnC.IsChecked == true;
            bool syncM = chkSyncMonitors.IsChecked == true;

            var targets = new List<(int monitorIdx, bool targetIsBrightness)>
    {
        (idxSource, isBrightness)
    };

            // Syncing brightness and contrast adds the other property on the same monitor.
            if (syncBC)
                targets.Add((idxSource, !isBrightness));

            // Syncing monitors adds the same property on the other monitor; index 0 and index 1
            // swap.
            if (syncM)
                targets.Add((idxSource == 0 ? 1 : 0, isBrightness));

            // With both syncs on, the other monitor's other property is added too, so all four
            // sliders move together.
            if (syncBC && syncM)
                targets.Add((idxSource == 0 ? 1 : 0, !isBrightness));

            try
            {
                // The flag makes this handler return at once if any change raised while mirroring
                // reaches it; it works alongside SetSliderSilently.
                isSyncing = true;

                foreach (var (monitorIdx, targetIsBrightness) in targets.Distinct())
                {
                    Slider? targetSlider =
                        monitorIdx == 0
                            ? (targetIsBrightness ? BrightnessSlider1 : ContrastSlider1)
                            : (targetIsBrightness ? BrightnessSlider2 : ContrastSlider2);

                    if (targetSlider == null) continue;

                    // The source slider is also set, so a fractional drag position such as 63.4
                    // snaps to the 63 that will be written.
                    SetSliderSilently(targetSlider, newValue);

                    if (monitorIdx == 0 && targetIsBrightness) UpdateBrightnessDisplay(1, newValue);
                    if (monitorIdx == 0 && !targetIsBrightness) UpdateContrastDisplay(1, newValue);

                    if (monitorIdx == 1 && targetIsBrightness) UpdateBrightnessDisplay(2, newValue);
                    if (monitorIdx == 1 && !targetIsBrightness) UpdateContrastDisplay(2, newValue);
                }
            }
            finally
            {
                // Cleared in finally so an exception while updating the UI cannot leave every
                // later slider move ignored.
                isSyncing = false;
            }

            // Queuing starts only after all sliders and labels agree; each target gets the same
            // rounded value.
            foreach (var (monitorIdx, targetIsBrightness) in targets.Distinct())
            {
                QueuePendingValue(monitorIdx, targetIsBrightness, newValue);
            }
        }

        /// <summary>
        /// Refreshes monitor information, then runs the UI updates that depend on it on the
        /// dispatcher. Failures are logged and rethrown to the caller, and the elapsed time is
        /// logged either way.
        /// </summary>
        private async Task LoadDisplaysAsync()
        {
            var sw = Stopwatch.StartNew();
            try
            {
                // Shows the refresh status before the slow work starts.
                UpdateStatusKey("Status.RefreshingMonitorInfo");

                // Flush pending layout/visibility changes BEFORE expensive background work.
                await Dispatcher.InvokeAsync(() => { }, System.Windows.Threading.DispatcherPriority.Render);

                // The dispatcher work below runs only after this refresh has finished.
                await RefreshMonitorsAsync();

                // Send is the highest dispatcher priority, so these updates run ahead of other
                // queued dispatcher work. They run in the order listed, with the number labels
                // last.
                await Dispatcher.InvokeAsync(() =>
                {
                    UpdatePrimaryMonitorName();
                    UpdateExternalCheckboxState();
                    UpdateExternalTileColors();
                    // decide which external tile is monitor1 and color it + lock it
                    UpdateExternalNumberColors();

                    ApplyHeuristicExternalNumberLabels(externalMonitors);
                }, System.Windows.Threading.DispatcherPriority.Send);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "LoadDisplaysAsync failed");
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            finally
            {
                // Runs on success and on failure, so every attempt logs its duration.
                sw.Stop();
                _log.Information("LoadDisplaysAsync finished in {ElapsedMs} ms", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Re-reads the displays and re-applies the INI after a power or display change, in the
        /// order of the startup sequence (MainWindow_Loaded): extend, monitors, profiles, layout,
        /// then primary, UI and brightness/contrast. Like startup it runs as initialization, so
        /// the display changes it makes itself start no second run.
        /// </summary>
        private async Task ReinitializeDisplaysAsync()
        {
            // Set before any step, so OnSliderValueChanged ignores every slider change raised
            // while displays are re-read.
            _isInitializing = true;
            try
            {
                // The busy scope is disposed when the try block exits, including on an exception,
                // before the finally below runs.
                await using var busy = EnterBusy();
                await EnsureExtendedDesktopAsync().ConfigureAwait(true);
                await RefreshMonitorsAsync().ConfigureAwait(true);
                // ApplyProfiles reports whether the displays need reconfiguration. The wait is
                // then 2000 ms instead of 500 ms, and the monitor list is refreshed again so later
                // steps see the state after the profiles.
                bool needsReconfiguration = new Display.MonitorProfileApplier(IniFile).ApplyProfiles(externalMonitors);
                await Task.Delay(needsReconfiguration ? 2000 : 500).ConfigureAwait(true);
                await RefreshMonitorsAsync().ConfigureAwait(true);
                // Whether the INI layout changed anything is passed on to the UI refresh.
                bool layoutChanged = await ApplyLayoutFromIniAsync().ConfigureAwait(true);
                await PostApplyUiRefreshAsync(layoutChanged: layoutChanged).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed here, unlike LoadDisplaysAsync, which rethrows.
                _log.Error(ex, "ReinitializeDisplaysAsync failed");
            }
            finally
            {
                // Reset in finally so a failed run does not leave slider input blocked for good.
                _isInitializing = false;
                UpdateSyncMonitorsUiState();
            }
        }

        /// <summary>
        /// Applies the INI values to at most the first two monitors and saves the INI. Each monitor
        /// gets its metadata section ensured, its values resolved and written over DDC, and its
        /// sliders updated on the UI thread. The file is written once at the end, under
        /// _iniSemaphore.
        /// </summary>
        private async Task ApplyAndSaveSettingsAsync()
        {
            // A null or empty monitor list returns before the INI file is opened.
            if (externalMonitors == null || externalMonitors.Count == 0)
            {
                _log.Information("ApplyAndSaveSettingsAsync: no external monitors.");
                return;
            }

            // If user is mid-drag, do NOT overwrite unsaved slider values from INI.
            if (_sliderDirty)
            {
                _log.Information("ApplyAndSaveSettingsAsync skipped — slider changes pending (sliderDirty=true).");
                return;
            }

            // The semaphore covers the whole read-modify-write, so other holders of it cannot
            // change the file between this read and the write below.
            await _iniSemaphore.WaitAsync();
            try
            {
                var parser = new FileIniDataParser();
                IniData data = parser.ReadFile(IniFile);

                int monitorIndex = 0;
                // Capped at two because only two cards and slider pairs exist.
                while (monitorIndex < externalMonitors.Count && monitorIndex < 2)
                {
                    var monitor = externalMonitors[monitorIndex];

                    // Metadata should ALWAYS exist once we've identified a physical monitor.
                    EnsureSerialMetadataSection(data, monitor);

                    // Values are resolved after the metadata section is ensured, so they are read
                    // from the data including that section.
                    var desired = ResolveBrightnessContrast(data, monitor, monitorIndex);

                    int desiredB = desired.Brightness;
                    int desiredC = desired.Contrast;
                    string fromB = desired.BrightnessSource; // for logging
                    string fromC = desired.ContrastSource; // for logging

                    _log.Information(
                        "Resolved desired values for monitor {Index}: B={B} (from [{FromB}]), C={C} (from [{FromC}])",
                        monitorIndex + 1, desiredB, fromB, desiredC, fromC);

                    // Both writes are attempted independently; a failed brightness write does not
                    // stop the contrast write.
                    bool okB = _monitorMapper.TrySetVcpPercent(monitor.PhysicalHandle, 0x10, desiredB, out double appliedB);
                    bool okC = _monitorMapper.TrySetVcpPercent(monitor.PhysicalHandle, VcpCodes.Contrast, desiredC, out double appliedC);

                    // Invoke is synchronous, so the closure still sees the current value of monitorIndex.
                    // If this were made asynchronous, the loop's monitorIndex++ could run before the
                    // lambda and the wrong row would be updated.
                    Dispatcher.Invoke(() =>
                    {
                        if (monitorIndex == 0)
                        {
                            if (okB) SetSliderSilently(BrightnessSlider1, appliedB);
                            if (okC) SetSliderSilently(ContrastSlider1, appliedC);

                            if (okB) UpdateBrightnessDisplay(1, appliedB);
                            if (okC) UpdateContrastDisplay(1, appliedC);
                        }
                        else if (monitorIndex == 1)
                        {
                            if (okB) SetSliderSilently(BrightnessSlider2, appliedB);
                            if (okC) SetSliderSilently(ContrastSlider2, appliedC);

                            if (okB) UpdateBrightnessDisplay(2, appliedB);
                            if (okC) UpdateContrastDisplay(2, appliedC);
                        }
                    });

                    // A failed write is logged as NaN instead of an applied value.
                    _log.Information(
                        "Applied desired state to monitor {Index}: B={DesiredB} (applied {AppliedB}) from [{FromB}], C={DesiredC} (applied {AppliedC}) from [{FromC}]",
                        monitorIndex + 1, desiredB, okB ? appliedB : double.NaN, fromB,
                        desiredC, okC ? appliedC : double.NaN, fromC);

                    monitorIndex++;
                }

                // Written once after the loop, so the metadata added above is saved. If anything
                // throws earlier, the file is not written.
                parser.WriteFile(IniFile, data);
            }
            finally
            {
                // Released in finally so an exception cannot leave the semaphore held and block
                // the next save.
                _iniSemaphore.Release();
            }
        }

        /// <summary>
        /// A serial "X1" gives the section name "Monitor#X1".
        /// </summary>
        private static string SerialSectionName(string serial) => "Monitor#" + serial;

        /// <summary>
        /// Adds the section only if it is missing, so calling it twice is harmless.
        /// </summary>
        private static void EnsureSection(IniData data, string section)
        {
            if (!data.Sections.ContainsSection(section))
                data.Sections.AddSection(section);
        }

        /// <summary>
        /// Returns the INI section to use for a monitor. A blank serial yields the positional name
        /// "Monitor N" (genericIndex + 1) without creating it. An existing serial section gets only
        /// Model and Serial refreshed, so its saved values stay. A new one copies Brightness and
        /// Contrast from the positional section, with 75 as the default for each.
        /// </summary>
        private static string EnsureSerialSectionSeeded(IniData data, MonitorMapper.MonitorInfo monitor, int genericIndex)
        {
            var serial = (monitor.SerialNumber ?? "").Trim();
            if (string.IsNullOrWhiteSpace(serial))
            {
                // If serial is missing, we can't create Monitor#SERIAL reliably.
                // Fall back to generic section.
                return $"Monitor {genericIndex + 1}";
            }

            var serialSection = SerialSectionName(serial);

            // What we want to store in Monitor#SERIAL (prefer a short, user-facing name).
            // If DDC gives "HP Z32 A04EA01K02", we store just "HP Z32" (first two tokens).
            var rawName = (monitor.Name ?? "").Trim();
            if (!string.IsNullOrWhiteSpace(rawName))
            {
                // Splitting drops repeated spaces; a single-word name stays as it is.
                var parts = rawName.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2) rawName = parts[0] + " " + parts[1];
            }

            // If already present, update metadata and return
            if (data.Sections.ContainsSection(serialSection))
            {
                // Model is only overwritten when a name is known, so an earlier model is not
                // erased by a blank name.
                if (!string.IsNullOrWhiteSpace(rawName))
                    data[serialSection]["Model"] = rawName;
                data[serialSection]["Serial"] = serial;
                return serialSection;
            }

            // Create & seed from generic section
            var genericSection = $"Monitor {genericIndex + 1}";
            // The positional section is created if missing, so it exists afterwards even when it
            // only supplies defaults.
            EnsureSection(data, genericSection);

            int defB = 75;
            int defC = 75;

            // Existing positional values carry over, so a monitor seen for the first time by
            // serial keeps the values of its position; with no keys it gets 75 and 75.
            int b = ReadInt(data, genericSection, "Brightness", defB);
            int c = ReadInt(data, genericSection, "Contrast", defC);

            EnsureSection(data, serialSection);

            if (!string.IsNullOrWhiteSpace(rawName))
                data[serialSection]["Model"] = rawName;

            data[serialSection]["Serial"] = serial;
            // InvariantCulture writes the numbers without culture-specific formatting.
            data[serialSection]["Brightness"] = b.ToString(System.Globalization.CultureInfo.InvariantCulture);
            data[serialSection]["Contrast"] = c.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return serialSection;
        }

        /// <summary>
        /// Returns the fallback for a missing section, a missing key, a value that is not an
        /// integer such as "80%", or any exception while reading.
        /// </summary>
        private static int ReadIniInt(IniData data, string section, string key, int fallback)
        {
            try
            {
                if (!data.Sections.ContainsSection(section)) return fallback;
                if (!data[section].ContainsKey(key)) return fallback;
                return (int.TryParse(data[section][key], out var v)) ? v : fallback;
            }
            catch { return fallback; }
        }


        /// <summary>
        /// A [ForceLeft] or [ForceRight] rule: serials and names (compared ignoring case) and the
        /// Connection tokens, normalised like NormalizeConnToken and ranked 0, 1, 2 in the order
        /// listed (lower ranks match more strongly).
        /// </summary>
        private sealed class ForceRule
        {
            public HashSet<string> Serials { get; } = new(StringComparer.OrdinalIgnoreCase);
            public HashSet<string> Names { get; } = new(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, int> ConnectionRank { get; } = new(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// True when none of the three sets has an entry, as for a missing or empty section.
            /// </summary>
            public bool IsEmpty => Serials.Count == 0 && Names.Count == 0 && ConnectionRank.Count == 0;

            /// <summary>A token listed again keeps its first rank.</summary>
            public void AddConnection(string token)
            {
                // Blank tokens normalise to "" and are dropped, so they take no rank. Rank is the
                // count at insertion: "DP, HDMI, DisplayPort" gives DP 0 and HDMI 1, because
                // DisplayPort also normalises to DP.
                var conn = NormalizeConnToken(token);
                if (conn.Length > 0)
                    ConnectionRank.TryAdd(conn, ConnectionRank.Count);
            }
        }

        /// <summary>
        /// Builds a force rule from one INI section, returning an empty rule when the data is null,
        /// the name blank or the section missing. Serials from SerialFile and Serial are merged
        /// into one set. Connection and Name take comma- or semicolon-separated lists.
        /// </summary>
        private ForceRule ReadForceRule(IniData data, string sectionName)
        {
            var r = new ForceRule();
            if (data == null || string.IsNullOrWhiteSpace(sectionName)) return r;
            if (!data.Sections.ContainsSection(sectionName)) return r;

            var kd = data[sectionName];

            // Serial token: "SerialFile" or "Serial" (multiple formats)
            if (kd.ContainsKey("SerialFile"))
            {
                // File names are resolved against the INI file's folder; missing or unreadable
                // files add nothing.
                foreach (var s in ReadSerialsFromFile(IniFile, kd["SerialFile"]))
                    r.Serials.Add(s);
            }
            if (kd.ContainsKey("Serial"))
            {
                foreach (var s in SplitCsv(kd["Serial"]))
                    r.Serials.Add(s);
            }

            // Connection token: "Connection"
            if (kd.ContainsKey("Connection"))
            {
                foreach (var c in SplitCsv(kd["Connection"]))
                    r.AddConnection(c);
            }

            if (kd.ContainsKey("Name"))
            {
                foreach (var c in SplitCsv(kd["Name"]))
                    r.Names.Add(c);
            }

            return r;
        }

        /// <summary>
        /// Lazily splits on commas and semicolons, trims, and skips blanks: "a, ;b" yields "a" and
        /// "b".
        /// </summary>
        private static IEnumerable<string> SplitCsv(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) yield break;

            foreach (var p in raw.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var v = p.Trim();
                if (!string.IsNullOrWhiteSpace(v)) yield return v;
            }
        }

        /// <summary>
        /// Maps connection text to a short token by the first containment check that matches, in
        /// the order below. "USB-C (DP Alt)" becomes "USB-C" because USB-C is tested first.
        /// "Thunderbolt 4" and "TBT" become "TBT", and "DP-1" becomes "DP" by its prefix.
        /// </summary>
        private static string NormalizeConnToken(string? token)
        {
            if (string.IsNullOrWhiteSpace(token)) return "";

            var t = token.Trim();

            // normalize common variants
            if (t.Contains("USB-C", StringComparison.OrdinalIgnoreCase)) return "USB-C";
            if (t.Contains("Thunderbolt", StringComparison.OrdinalIgnoreCase) || t.Equals("TBT", StringComparison.OrdinalIgnoreCase)) return "TBT";
            if (t.Contains("DisplayPort", StringComparison.OrdinalIgnoreCase) || t.StartsWith("DP", StringComparison.OrdinalIgnoreCase)) return "DP";
            if (t.Contains("HDMI", StringComparison.OrdinalIgnoreCase)) return "HDMI";

            if (t.Equals("USB-C", StringComparison.OrdinalIgnoreCase)) return "USB-C";
            if (t.Equals("DP", StringComparison.OrdinalIgnoreCase)) return "DP";
            if (t.Equals("HDMI", StringComparison.OrdinalIgnoreCase)) return "HDMI";
            if (t.Equals("TBT", StringComparison.OrdinalIgnoreCase)) return "TBT";

            // Anything else is upper-cased, so "unknown" becomes "UNKNOWN"; callers still compare
            // against "Unknown" ignoring case.
            return t.ToUpperInvariant();
        }


        /// <summary>
        /// Returns the first detected monitor whose display device name matches ignoring case, or
        /// null when none does or the list is empty.
        /// </summary>
        private MonitorMapper.MonitorInfo? FindMonitorInfoByDisplayName(string gdiDisplayName)
        {
            if (externalMonitors == null || externalMonitors.Count == 0) return null;
            return externalMonitors.FirstOrDefault(m =>
                string.Equals(m.DisplayDeviceName, gdiDisplayName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns an empty string when no monitor matches or its serial is missing.
        /// </summary>
        private string GetSerialHard(string gdiDisplayName)
        {
            var mi = FindMonitorInfoByDisplayName(gdiDisplayName);
            return (mi?.SerialNumber ?? "").Trim();
        }

        /// <summary>
        /// Tries three sources in order: the mapper's connection for the matched monitor, then the
        /// helper's MonitorInput, then its OsConnector. The first two are used only when their
        /// normalised value is neither blank nor "Unknown". Any exception yields an empty string.
        /// </summary>
        private string GetConnectionHard(string gdiDisplayName)
        {
            try
            {
                var mi = FindMonitorInfoByDisplayName(gdiDisplayName);

                if (mi != null && _monitorMapper != null)
                {
                    var conn = _monitorMapper.GetConnection(mi, out _);
                    conn = NormalizeConnToken(conn);

                    if (!string.IsNullOrWhiteSpace(conn) &&
                        !conn.Equals("Unknown", StringComparison.OrdinalIgnoreCase))
                    {
                        return conn;
                    }
                }

                var info = ConnectionHelper.GetFor(gdiDisplayName);

                if (!string.IsNullOrWhiteSpace(info?.MonitorInput))
                {
                    var mapped = NormalizeConnToken(info.MonitorInput);
                    if (!string.IsNullOrWhiteSpace(mapped) &&
                        !mapped.Equals("Unknown", StringComparison.OrdinalIgnoreCase))
                    {
                        return mapped;
                    }
                }

                // The last source is returned even when it is blank or "UNKNOWN".
                return NormalizeConnToken(info?.OsConnector ?? "");
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the trimmed name, or an empty string when no monitor matches.
        /// </summary>
        private string GetMonitorNameHard(string gdiDisplayName)
        {
            var mi = FindMonitorInfoByDisplayName(gdiDisplayName);
            return (mi?.Name ?? "").Trim();
        }

        /// <summary>
        /// Lazily yields serials from one or more files named in the token, separated by semicolons
        /// or commas and optionally quoted. Relative names are resolved against the INI file's
        /// folder, and missing files are skipped.
        /// </summary>
        private static IEnumerable<string> ReadSerialsFromFile(string iniPath, string fileToken)
        {
            if (string.IsNullOrWhiteSpace(fileToken)) yield break;

            foreach (var rawToken in fileToken.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var fname = rawToken.Trim().Trim('"');
                if (fname.Length == 0) continue;

                var path = fname;
                // GetDirectoryName can return null, for example for a root path; the empty string
                // then leaves the name relative to the current directory.
                if (!Path.IsPathRooted(path))
                    path = Path.Combine(Path.GetDirectoryName(iniPath) ?? "", fname);

                if (!File.Exists(path)) continue;

                IEnumerable<string> lines;
                try { lines = File.ReadLines(path); }
                catch { continue; }

                foreach (var line in lines)
                {
                    var t = (line ?? "").Trim();
                    if (t.Length == 0) continue;
                    // Lines starting with # or ; are comments; other lines may hold several
                    // serials separated by commas or semicolons.
                    if (t.StartsWith("#") || t.StartsWith(";")) continue;

                    // allow comma/; -separated serials inside a file line too
                    foreach (var one in SplitCsv(t))
                        yield return one;
                }
            }
        }
    }
}
