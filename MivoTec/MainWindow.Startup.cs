/*
 * Runs the main window's startup sequence and the brightness and contrast handling that follows
 * it. On load it applies the INI language, then steps through extended-desktop setup, monitor
 * discovery, monitor profiles, layout and primary display, reporting numbered progress, and
 * finally applies stored brightness and contrast to each external monitor and starts periodic
 * telemetry when configured. Slider moves are queued per monitor and applied by debounce timers as
 * DDC/CI writes, optionally mirrored to the second monitor. Saved defaults go to INI sections
 * chosen by scope, and reads resolve a generic "Monitor N" section, then a model section, then a
 * "Monitor#<serial>" section, with the later one winning. The flags _isInitializing,
 * _savingDefaults and _sliderDirty gate which of these paths may run at a given moment.
 */
using IniParser;
using IniParser.Model;
using IniParser.Parser;
using MivoTec.Core.Configuration;
using MivoTec.Core.Hardware;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using MivoTec.Display;
using MivoTec.Services;
using WindowsDisplayAPI;
using WpfScreenHelper;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Screen = WpfScreenHelper.Screen;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;

namespace MivoTec;

public partial class MainWindow : Window
{
    /// <summary>
    /// Async void Loaded handler. Every step after the language switch runs in a fixed order
    /// because each one relies on the monitor list or layout left by the one before it.
    /// ConfigureAwait(true) keeps each continuation on the UI thread, because the steps touch
    /// controls. A failure is logged and rethrown, so it surfaces on the dispatcher rather than
    /// being swallowed.
    /// </summary>
    private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // The translator is not loaded yet, so the first status line comes from this hard-coded
        // table keyed by the INI language code. For example "DE" gives the German text, and an
        // unknown or missing code falls back to English.
        var langCode = ReadLanguageFromIniOrDefault("EN");
        var start = langCode switch
        {
            "NL" => "Taal toepassen...",
            "DE" => "Sprache wird angewendet...",
            "FR" => "Application de la langue...",
            "ES" => "Aplicando el idioma...",
            "IT" => "Applicazione della lingua...",
            "DK" => "Anvender sprog...",
            "SE" => "Tillämpar språk...",
            "NO" => "Bruker språk...",
            _ => "Applying language..."
        };
        ReportStartup(0, start);
        // Must complete before any _lang.T call below; otherwise the tooltips and step texts would
        // come out in the previous language.
        await ApplyLanguageFromIniAsync()
            .ConfigureAwait(true);

        txtb_status.Visibility = Visibility.Visible;

        btn_mon1upgrade.ToolTip = _lang.T("UI.FirmwareUpgradeAvailable");
        btn_mon2upgrade.ToolTip = _lang.T("UI.FirmwareUpgradeAvailable");
        img_fwmon1ok.ToolTip = _lang.T("UI.FirmwareUpToDate");
        img_fwmon2ok.ToolTip = _lang.T("UI.FirmwareUpToDate");
        btn_mon1upgrade.Content = _lang.T("UI.FirmwareUpdate");
        btn_mon2upgrade.Content = _lang.T("UI.FirmwareUpdate");

        // The busy scope is disposed when the handler exits, after the finally block below,
        // whether startup succeeds or throws.
        await using var busy = EnterBusy();

        // Give XAML layout / rendering a moment.
        await Dispatcher.InvokeAsync(() => { }, System.Windows.Threading.DispatcherPriority.Render);
        await Task.Delay(50); // tiny delay so status text is visible during real work
        // Yields once more so the status text set above can paint before the long-running steps
        // begin.
        await Task.Yield();

        var sw = Stopwatch.StartNew();

        _log.Information("Main application Loaded: initializing...");

        // While this is true, SaveDefaultSectionFromUiAsync refuses to write defaults. The finally
        // block clears it again on both success and failure.
        _isInitializing = true;
        try
        {
            ReportStartup(1, _lang.T("Startup.Step1"));
            await EnsureExtendedDesktopAsync().ConfigureAwait(true);

            ReportStartup(2, _lang.T("Startup.Step2"));
            await RefreshMonitorsAsync().ConfigureAwait(true);

            ReportStartup(3, _lang.T("Startup.Step3"));
            _log.Information("MonitorProfileApplier: starting, monitors={Count}", externalMonitors?.Count ?? -1);
            // ApplyProfiles reports whether monitors need reconfiguring. That result picks a 2000
            // ms or 500 ms settle time before the monitor list is read again, so later steps see
            // the post-profile state.
            bool needsReconfiguration = new Display.MonitorProfileApplier(IniFile).ApplyProfiles(externalMonitors);
            _log.Information("MonitorProfileApplier: done");
            await Task.Delay(needsReconfiguration ? 2000 : 500).ConfigureAwait(true);
            await RefreshMonitorsAsync().ConfigureAwait(true);

            ReportStartup(4, _lang.T("Startup.Step4"));
            var layout = await ReadLayoutFromIniAsync().ConfigureAwait(true);

            // Checks the layout radio buttons from the INI values while the layout-UI flag is
            // raised, so their change handlers can tell this is not a user edit.
            ApplyLayoutPresetToUi(layout);

            ReportStartup(5, _lang.T("Startup.Step5"));

            // ApplyLayoutFromIniAsync supplies its own translation keys through this callback, all
            // reported as step 6. Its boolean result sets how long PostApplyUiRefreshAsync waits
            // for the layout to settle.
            bool layoutChanged = await ApplyLayoutFromIniAsync((key) => ReportStartup(6, _lang.T(key))).ConfigureAwait(true);

            ReportStartup(7, _lang.T("Startup.Step7"));

            // The callback reports step 8 just before the primary display is applied, inside
            // PostApplyUiRefreshAsync.
            await PostApplyUiRefreshAsync(() => ReportStartup(8, _lang.T("Startup.Step8")), layoutChanged: layoutChanged).ConfigureAwait(true);

            ReportStartup(9, _lang.T("Startup.Step9"));
            UpdateStatusKey("Status.Ready");
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Main application loading failed");
            throw;
        }
        finally
        {
            // Runs on success and failure alike. TrySetResult does not throw if _uiReadyTcs has
            // already been completed.
            _isInitializing = false;
            UpdateSyncMonitorsUiState();
            _uiReadyTcs.TrySetResult();

            if (TelemetryConfig.IsConfigured)
            {
                // The first telemetry send is started without being awaited, so startup does not
                // wait on the network.
                TelemetrySender.SendAsync(externalMonitors, _monitorMapper,
                    TelemetryConfig.Url, TelemetryConfig.AcceptAnyCertificate);

                int intervalMin = TelemetryConfig.IntervalMinutes;
                // The callback runs on a thread-pool thread. The first send happens one interval
                // after startup and then repeats every interval; with 15 minutes, sends occur at
                // 15, 30, 45 and so on. The lambda is async void, so the try/catch is the only
                // thing stopping a send failure from escaping the timer.
                _telemetryTimer = new Timer(async _ =>
                {
                    try
                    {
                        await TelemetrySender.SendAsync(externalMonitors, _monitorMapper,
                            TelemetryConfig.Url, TelemetryConfig.AcceptAnyCertificate);
                    }
                    catch (Exception ex)
                    {
                        _log.Warning(ex, "Telemetry timer: failed to send.");
                    }
                }, null,
                    TimeSpan.FromMinutes(intervalMin),
                    TimeSpan.FromMinutes(intervalMin));

                _log.Information("Telemetry timer started: interval={Min}min", intervalMin);
            }

            // Cleared last, after telemetry setup, so layout change handlers stay suppressed for
            // the whole startup.
            _isInitializingLayoutUi = false;
        }
    }


    /// <summary>
    /// Waits for the display configuration to settle, then re-reads monitors before anything
    /// depends on them. The delay is 1500 ms after a layout change and 200 ms otherwise, followed
    /// by a wait for the dispatcher to go idle. The steps then run in order: negative-bounds check,
    /// primary display, display reload, colour, label and checkbox refresh, and finally stored
    /// brightness and contrast. That last step comes after every refresh so it targets the final
    /// monitor list.
    /// </summary>
    private async Task PostApplyUiRefreshAsync(Action onPrimary = null, bool layoutChanged = true)
    {
        await Task.Delay(layoutChanged ? 1500 : 200).ConfigureAwait(true);
        await Dispatcher.InvokeAsync(() => { }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);

        await RefreshMonitorsAsync().ConfigureAwait(true);
        // Records how many external monitors are present once layout is applied.
        _expectedExternalMonitorCount = externalMonitors.Count;

        // Guard rail: if layout was just applied, check bounds are sane
        bool badBounds = SnapshotDisplays().Any(s => s.IsExternal && (s.X < 0 || s.Y < 0));
        if (badBounds)
        {
            _log.Warning("Layout not settled (negative bounds), waiting extra 2000ms...");
            await Task.Delay(2000).ConfigureAwait(true);
            await RefreshMonitorsAsync().ConfigureAwait(true);
        }

        onPrimary?.Invoke();

        // Returns true only when the primary display was actually changed, which then costs a
        // further 2500 ms settle and a refresh.
        bool primaryChanged = ApplyPrimaryFromIni(null);
        if (primaryChanged)
        {
            await Task.Delay(2500).ConfigureAwait(true);
            await RefreshMonitorsAsync().ConfigureAwait(true);
        }
        await LoadDisplaysAsync().ConfigureAwait(true);
        UpdateExternalTileColors();
        UpdateExternalNumberColors();
        UpdatePrimaryMonitorName();
        UpdateExternalCheckboxState();
        await ApplyFromIniAllAsync().ConfigureAwait(true);
    }

    /// <summary>
    /// The native window handle exists by this point, so the Windows theme-change hook and the
    /// initial theme are set up here rather than in the constructor.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        HookWindowsThemeChange();
        ApplyThemeFromEffectiveMode();
        SetDarkModeUiStateByWindowsOverride();
    }

    #region ########## engine mode ##########

    /// <summary>
    /// True when any argument equals "/engine", ignoring case, in any position. Null or empty
    /// arguments give false.
    /// </summary>
    private static bool IsEngineMode(string[] args)
    {
        if (args == null) return false;
        for (int i = 0; i < args.Length; i++)
            if (string.Equals(args[i], "/engine", StringComparison.OrdinalIgnoreCase))
                return true;
        return false;
    }

    #endregion

    /// <summary>
    /// Removing each handler before adding it means repeated calls leave exactly one subscription
    /// per timer, not duplicates.
    /// </summary>
    private void InitSliderDebounce()
    {
        debounceTimer1.Tick -= DebounceTimer1_Tick;
        debounceTimer2.Tick -= DebounceTimer2_Tick;
        debounceTimer1.Tick += DebounceTimer1_Tick;
        debounceTimer2.Tick += DebounceTimer2_Tick;
    }

    /// <summary>
    /// Stopping first makes each timer fire once per burst of slider moves; QueuePendingValue
    /// restarts it on every new value.
    /// </summary>
    private async void DebounceTimer1_Tick(object sender, EventArgs e)
    {
        debounceTimer1.Stop();
        await ApplyPendingForMonitorAsync(0);
    }

    private async void DebounceTimer2_Tick(object sender, EventArgs e)
    {
        debounceTimer2.Stop();
        await ApplyPendingForMonitorAsync(1);
    }

    /// <summary>
    /// Monitor 1 is saved as the left side; the side only affects the status message text.
    /// </summary>
    private async void btn_defaultm1_Click(object sender, RoutedEventArgs e)
    {
        var friendly = GetMonitorFriendlyName(Monitor1Label, "Monitor 1");
        await SaveDefaultSectionFromUiAsync(
            section: "Monitor 1",
            targetSide: "left",
            brightSlider: BrightnessSlider1,
            contrastSlider: ContrastSlider1,
            button: btn_defaultm1,
            friendlyName: friendly,
            monitorIndex: 0);
    }

    /// <summary>
    /// Monitor 2 is saved as the right side, with slider set 2 and index 1.
    /// </summary>
    private async void btn_defaultm2_Click(object sender, RoutedEventArgs e)
    {
        var friendly = GetMonitorFriendlyName(Monitor2Label, "Monitor 2");
        await SaveDefaultSectionFromUiAsync(
            section: "Monitor 2",
            targetSide: "right",
            brightSlider: BrightnessSlider2,
            contrastSlider: ContrastSlider2,
            button: btn_defaultm2,
            friendlyName: friendly,
            monitorIndex: 1);
    }

    /// <summary>
    /// Falls back when the label is null, empty or whitespace. Otherwise it returns the trimmed
    /// label text.
    /// </summary>
    private string GetMonitorFriendlyName(TextBlock tb, string fallback)
    {
        var name = tb?.Text?.Trim();
        return string.IsNullOrWhiteSpace(name) ? fallback : name;
    }

    /// <summary>
    /// Writes the clicked monitor's slider values to an INI section picked by the scope the user
    /// chooses in a dialog. _savingDefaults blocks re-entry while a save is in progress. The button
    /// is disabled for the duration, and every early return still passes through finally, which
    /// re-enables it and clears the flag.
    /// </summary>
    private async Task SaveDefaultSectionFromUiAsync(
     string section,
     string targetSide,
     Slider brightSlider,
     Slider contrastSlider,
     Button button,
     string friendlyName,
     int monitorIndex = 0)
    {
        if (_savingDefaults) return;

        try
        {
            _savingDefaults = true;

            // Small UI feedback
            button.IsEnabled = false;

            if (_engineMode)
            {
                _log.Information("Default-values write ignored in engine mode.");
                return;
            }

            if (_isInitializing)
            {
                _log.Information("Default-values write skipped during initialization ({Monitor}).", friendlyName);
                UpdateStatusKey("Status.BusyInitializing");
                return;
            }

            if (string.IsNullOrWhiteSpace(IniFile))
            {
                _log.Warning("IniPath is empty; cannot save defaults.");
                UpdateStatusKey("Status.IniPathNotSet");
                return;
            }

            // Read values from UI
            int brightness = Clamp0To100((int)Math.Round(brightSlider.Value));
            int contrast = Clamp0To100((int)Math.Round(contrastSlider.Value));

            // Modal dialog; the method pauses here until the user picks a scope.
            MessageBoxSaveScope dlg = new();
            dlg.ApplyLanguage(_lang);
            dlg.ShowDialog();
            var scope = dlg.ChosenScope;
            if (scope == SaveScopeResult.Disregard)
            {
                _log.Information("User chose Disregard in save-scope dialog for {Monitor}.", friendlyName);
                return;
            }

            // Null when the index has no matching external monitor; every section choice below
            // then falls back to the generic section name.
            var mon = (monitorIndex >= 0 && monitorIndex < externalMonitors.Count) ? externalMonitors[monitorIndex] : null;

            // ThisMonitor writes to "Monitor#<serial>" when a serial exists; ThisModel writes to
            // the trimmed monitor name when it is non-empty. Both fall back to the generic section
            // passed in. Any other scope yields "Monitor 1", which is used only in the log line,
            // because AllMonitors writes both generic sections directly.
            string writeSection = scope switch
            {
                SaveScopeResult.ThisMonitor =>
                    !string.IsNullOrWhiteSpace(mon?.SerialNumber?.Trim())
                        ? "Monitor#" + mon.SerialNumber.Trim()
                        : section,

                SaveScopeResult.ThisModel =>
                    mon != null
                        ? GetModelSectionName(mon) is { Length: > 0 } m ? m : section
                        : section,

                _ =>
                    "Monitor 1"
            };
            _log.Information(
                "Saving defaults (scope={Scope}) -> [{Section}] Brightness={B} Contrast={C} ({Ini})",
                scope, writeSection, brightness, contrast, IniFile);
            // With two or more monitors, each generic slot keeps its own slider values. With one
            // monitor, the clicked values go into both "Monitor 1" and "Monitor 2".
            if (scope == SaveScopeResult.AllMonitors)
            {
                int b1slot, c1slot, b2slot, c2slot;
                if (externalMonitors.Count > 1)
                {
                    b1slot = Clamp0To100((int)Math.Round(BrightnessSlider1.Value));
                    c1slot = Clamp0To100((int)Math.Round(ContrastSlider1.Value));
                    b2slot = Clamp0To100((int)Math.Round(BrightnessSlider2.Value));
                    c2slot = Clamp0To100((int)Math.Round(ContrastSlider2.Value));
                }
                else
                {
                    b1slot = brightness;
                    c1slot = contrast;
                    b2slot = brightness;
                    c2slot = contrast;
                }

                await IniStore.UpdateAsync(IniFile, data =>
                {
                    if (!data.Sections.ContainsSection("Monitor 1")) data.Sections.AddSection("Monitor 1");
                    if (!data.Sections.ContainsSection("Monitor 2")) data.Sections.AddSection("Monitor 2");

                    data["Monitor 1"]["Brightness"] = b1slot.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    data["Monitor 1"]["Contrast"] = c1slot.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    data["Monitor 2"]["Brightness"] = b2slot.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    data["Monitor 2"]["Contrast"] = c2slot.ToString(System.Globalization.CultureInfo.InvariantCulture);

                    EnsureLayoutDefaults(data);
                    EnsureChangeDefaults(data);
                }).ConfigureAwait(true);
            }
            else
            {
                await IniStore.UpdateAsync(IniFile, data =>
                {
                    // Only the per-monitor scope records the serial and model metadata, in the
                    // same update as the values.
                    if (scope == SaveScopeResult.ThisMonitor && mon != null)
                    {
                        EnsureSerialMetadataSection(data, mon);
                    }

                    if (!data.Sections.ContainsSection(writeSection)) data.Sections.AddSection(writeSection);
                    data[writeSection]["Brightness"] = brightness.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    data[writeSection]["Contrast"] = contrast.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }).ConfigureAwait(true);

                // When sync is on, the other monitor's own slider values are also saved, to the
                // section the same scope rules pick for it. The fallback there is the generic name
                // for its index. This is a separate INI update after the first one.
                bool syncChecked = chkSyncMonitors.IsChecked == true;
                if (syncChecked && externalMonitors.Count > 1)
                {
                    // Only indices 0 and 1 exist here, so the other side is always the opposite
                    // one.
                    int otherIdx = (monitorIndex == 0) ? 1 : 0;
                    var other = externalMonitors[otherIdx];
                    string otherWriteSection = scope switch
                    {
                        SaveScopeResult.ThisModel =>
                            other != null
                                ? GetModelSectionName(other) is { Length: > 0 } m2 ? m2 : (otherIdx == 0 ? "Monitor 1" : "Monitor 2")
                                : (otherIdx == 0 ? "Monitor 1" : "Monitor 2"),
                        SaveScopeResult.ThisMonitor =>
                            !string.IsNullOrWhiteSpace(other?.SerialNumber?.Trim())
                                ? "Monitor#" + other.SerialNumber.Trim()
                                : (otherIdx == 0 ? "Monitor 1" : "Monitor 2"),
                        _ => (otherIdx == 0 ? "Monitor 1" : "Monitor 2")
                    };
                    int otherBrightness = Clamp0To100((int)Math.Round(otherIdx == 0 ? BrightnessSlider1.Value : BrightnessSlider2.Value));
                    int otherContrast = Clamp0To100((int)Math.Round(otherIdx == 0 ? ContrastSlider1.Value : ContrastSlider2.Value));
                    await IniStore.UpdateAsync(IniFile, data =>
                    {
                        if (!data.Sections.ContainsSection(otherWriteSection)) data.Sections.AddSection(otherWriteSection);
                        data[otherWriteSection]["Brightness"] = otherBrightness.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        data[otherWriteSection]["Contrast"] = otherContrast.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }).ConfigureAwait(true);
                }
            }

            // Clearing the dirty flag lets ApplyFromIniAllAsync push stored values to the monitors
            // again.
            _sliderDirty = false;
            if (chkSyncMonitors.IsChecked == true)
            {
                // With sync on, both monitors were affected, so the side name is dropped and the
                // message without a side is shown.
                targetSide = "";
            }
            string sideText = null;
            if (!string.IsNullOrWhiteSpace(targetSide))
            {
                if (targetSide.Equals("left", StringComparison.OrdinalIgnoreCase))
                    sideText = _lang.T("Side.Left");
                else if (targetSide.Equals("right", StringComparison.OrdinalIgnoreCase))
                    sideText = _lang.T("Side.Right");
                else
                    sideText = targetSide;
            }

            if (string.IsNullOrWhiteSpace(sideText))
                UpdateStatusKey("Status.DefaultsSavedNoSide", friendlyName);
            else
                UpdateStatusKey("Status.DefaultsSaved", sideText, friendlyName);
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Failed saving default values (target={Side}) for {Monitor}.", targetSide, friendlyName);
            UpdateStatusKey("Status.DefaultsSaveFailed");
        }
        finally
        {
            button.IsEnabled = true;
            _savingDefaults = false;
        }
    }

    /// <summary>
    /// Limits to the DDC/CI percentage range, for example -5 becomes 0, 130 becomes 100 and 42
    /// stays 42.
    /// </summary>
    private static int Clamp0To100(int v) => v < 0 ? 0 : (v > 100 ? 100 : v);

    /// <summary>
    /// Stores the latest value for one monitor and restarts that monitor's debounce timer, so only
    /// the value left when the timer finally fires is sent. Out-of-range indices are ignored, and
    /// only indices 0 and 1 have a timer.
    /// </summary>
    private void QueuePendingValue(int monitorIndex, bool isBrightness, int value)
    {
        if (monitorIndex < 0 || monitorIndex >= externalMonitors.Count) return;

        // DDC/CI: 0..100
        value = Math.Clamp(value, 0, 100);

        if (isBrightness)
            _pending[monitorIndex].Brightness = value;
        else
            _pending[monitorIndex].Contrast = value;

        if (monitorIndex == 0)
        {
            debounceTimer1.Stop();
            debounceTimer1.Start();
        }
        else if (monitorIndex == 1)
        {
            debounceTimer2.Stop();
            debounceTimer2.Start();
        }
    }

    /// <summary>
    /// Sends the queued brightness and/or contrast to one monitor over DDC/CI and moves its sliders
    /// to the values the monitor reports back.
    /// </summary>
    private async Task ApplyPendingForMonitorAsync(int monitorIndex)
    {
        if (monitorIndex < 0 || monitorIndex >= externalMonitors.Count) return;

        var brightness = _pending[monitorIndex].Brightness;
        var contrast = _pending[monitorIndex].Contrast;

        // Pending values are taken and cleared before any device call, so a value queued while
        // this runs waits for the next tick instead of being lost or resent.
        _pending[monitorIndex].Brightness = null;
        _pending[monitorIndex].Contrast = null;

        // Nothing to send when neither value was queued, for example after a second tick with no
        // slider movement in between.
        if (!brightness.HasValue && !contrast.HasValue) return;

        var mon = externalMonitors[monitorIndex];

        // Marks the live values as unsaved so ApplyFromIniAllAsync will not overwrite them with
        // stored defaults.
        _sliderDirty = true;
        double? bApplied = null;
        double? cApplied = null;

        // Brightness and contrast are written independently; a failed write leaves that value
        // unconfirmed (null).
        if (brightness.HasValue && _monitorMapper.TrySetVcpPercent(mon.PhysicalHandle, 0x10, brightness.Value, out var bOut))
            bApplied = bOut;  // actual value from monitor
        if (contrast.HasValue && _monitorMapper.TrySetVcpPercent(mon.PhysicalHandle, VcpCodes.Contrast, contrast.Value, out var cOut))
            cApplied = cOut;

        // Sync: if enabled, mirror result to the other monitor
        if (chkSyncMonitors.IsChecked == true && monitorIndex == 0 && externalMonitors.Count > 1)
        {
            var primary = externalMonitors[0];  // Monitor 1 (slider 1)
            var other = externalMonitors[1];    // Monitor 2 (slider 2)

            if (brightness.HasValue)
                _monitorMapper.TrySetVcpPercent(other.PhysicalHandle, 0x10, brightness.Value, out _);

            if (contrast.HasValue &&
                primary.ContrastSupported &&
                other.ContrastSupported)
            {
                _monitorMapper.TrySetVcpPercent(other.PhysicalHandle, VcpCodes.Contrast, contrast.Value, out _);
            }
        }

        // Slider updates go through the dispatcher. Brightness falls back to the sent value when
        // the monitor did not confirm, but contrast is shown only when the monitor confirmed it.
        await Dispatcher.InvokeAsync(() =>
        {
            // Update sliders to actual monitor values (not what we sent — some monitors round)
            if (brightness.HasValue)
            {
                // Use actual from monitor if available, else fall back to what we sent
                double actual = (bApplied.HasValue ? bApplied.Value : brightness.Value);
                if (monitorIndex == 0) SetSliderSilently(BrightnessSlider1, actual);
                else SetSliderSilently(BrightnessSlider2, actual);
                UpdateBrightnessDisplay(monitorIndex + 1, actual);   // monitorIndex 0 → slot 1, 1 → slot 2
            }

            if (cApplied.HasValue)
            {
                double actual = cApplied.Value;
                if (monitorIndex == 0) SetSliderSilently(ContrastSlider1, actual);
                else SetSliderSilently(ContrastSlider2, actual);
                UpdateContrastDisplay(monitorIndex + 1, actual);
            }
        });

        // Send telemetry silently after DDC/CI value is saved
        if (TelemetryConfig.IsConfigured)
        {
            // URL, certificate setting and a copy of the monitor list are captured before
            // Task.Run. The background send therefore uses the state at this moment, not whatever
            // externalMonitors holds two seconds later.
            var url = TelemetryConfig.Url;
            var acceptAnyCertificate = TelemetryConfig.AcceptAnyCertificate;
            var snap = externalMonitors.ToList();
            _ = Task.Run(async () =>
            {
                await Task.Delay(2000);
                await TelemetrySender.SendAsync(snap, _monitorMapper, url, acceptAnyCertificate);
            });
        }
    }

    /// <summary>
    /// Applies stored brightness and contrast to the first one or two external monitors; any beyond
    /// two are not touched. It does nothing when no monitors are present or when unsaved slider
    /// values exist, so it cannot overwrite a user's live adjustments.
    /// </summary>
    private async Task ApplyFromIniAllAsync()
    {
        if (externalMonitors == null || externalMonitors.Count == 0) return;

        if (_sliderDirty)
        {
            _log.Information("ApplyFromIniAllAsync skipped — slider changes pending (sliderDirty=true).");
            return;
        }

        await ApplyFromIniForMonitorAsync(0);

        if (externalMonitors.Count > 1)
            await ApplyFromIniForMonitorAsync(1);
    }

    /// <summary>
    /// The previous flag value is restored rather than set to false, so a call made during startup
    /// leaves the flag raised. A preset or alignment that matches no option leaves that whole group
    /// unchecked.
    /// </summary>
    private void ApplyLayoutPresetToUi(MainWindow.LayoutSettings ls)
    {
        bool prev = _isInitializingLayoutUi;
        _isInitializingLayoutUi = true;
        rbLayout_LMM.IsChecked = ls.Preset == MainWindow.LayoutPreset.LMM;
        rbLayout_MLM.IsChecked = ls.Preset == MainWindow.LayoutPreset.MLM;
        rbLayout_MML.IsChecked = ls.Preset == MainWindow.LayoutPreset.MML;
        rbLayout_Free.IsChecked = ls.Preset == MainWindow.LayoutPreset.FREE;
        rbtn_alignTop.IsChecked = ls.VerticalAlign == MainWindow.VerticalAlignMode.Top;
        rbtn_alignCenter.IsChecked = ls.VerticalAlign == MainWindow.VerticalAlignMode.Center;
        rbtn_alignBottom.IsChecked = ls.VerticalAlign == MainWindow.VerticalAlignMode.Bottom;
        _isInitializingLayoutUi = prev;
    }

    /// <summary>
    /// Returns the fallback for a missing section or key, a non-numeric value, or any exception. It
    /// parses with the current culture and does not clamp.
    /// </summary>
    private static int ReadInt(IniData data, string section, string key, int fallback)
    {
        try
        {
            if (!data.Sections.ContainsSection(section)) return fallback;
            if (!data[section].ContainsKey(key)) return fallback;
            return int.TryParse(data[section][key], out var v) ? v : fallback;
        }
        catch { return fallback; }
    }

    /// <summary>
    /// Stricter variant: it trims, treats blank as absent, and parses with the invariant culture.
    /// On false, value is 0 and the caller keeps its own value.
    /// </summary>
    private static bool TryReadInt(IniData data, string section, string key, out int value)
    {
        value = 0;
        if (!data.Sections.ContainsSection(section)) return false;
        if (!data[section].ContainsKey(key)) return false;
        string raw = (data[section][key] ?? "").Trim();
        if (string.IsNullOrWhiteSpace(raw)) return false;
        return int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// The model section is named by the trimmed monitor name; a null name gives an empty string,
    /// which callers treat as "no model section".
    /// </summary>
    private static string GetModelSectionName(MonitorMapper.MonitorInfo monitor)
    {
        return (monitor.Name ?? "").Trim();
    }

    /// <summary>
    /// Starts at 75 for both values, then lets each later source override each key on its own:
    /// generic "Monitor N", then the model section, then "Monitor#&lt;serial&gt;". For example,
    /// Monitor 1 Brightness=60, model Contrast=40 and serial Brightness=90 give brightness 90 from
    /// the serial section and contrast 40 from the model section. Values from the generic section
    /// are not clamped; model and serial values are.
    /// </summary>
    private static (int Brightness, int Contrast, string BrightnessSource, string ContrastSource) ResolveBrightnessContrast(
        IniData data,
        MonitorMapper.MonitorInfo monitor,
        int genericIndex)
    {
        int brightness = 75;
        int contrast = 75;
        string brightnessSource = $"Monitor {genericIndex + 1}";
        string contrastSource = $"Monitor {genericIndex + 1}";

        string genericSection = $"Monitor {genericIndex + 1}";
        // Adds the generic section to the data if it is absent, so this read also changes the INI
        // data.
        EnsureSection(data, genericSection);
        brightness = ReadInt(data, genericSection, "Brightness", brightness);
        contrast = ReadInt(data, genericSection, "Contrast", contrast);

        string modelName = GetModelSectionName(monitor);
        if (!string.IsNullOrWhiteSpace(modelName) && data.Sections.ContainsSection(modelName))
        {
            if (TryReadInt(data, modelName, "Brightness", out int modelBrightness))
            {
                brightness = Math.Clamp(modelBrightness, 0, 100);
                brightnessSource = modelName;
            }
            if (TryReadInt(data, modelName, "Contrast", out int modelContrast))
            {
                contrast = Math.Clamp(modelContrast, 0, 100);
                contrastSource = modelName;
            }
        }

        string serial = (monitor.SerialNumber ?? "").Trim();
        if (!string.IsNullOrWhiteSpace(serial))
        {
            string serialSection = "Monitor#" + serial;
            if (data.Sections.ContainsSection(serialSection))
            {
                if (TryReadInt(data, serialSection, "Brightness", out int serialBrightness))
                {
                    brightness = Math.Clamp(serialBrightness, 0, 100);
                    brightnessSource = serialSection;
                }
                if (TryReadInt(data, serialSection, "Contrast", out int serialContrast))
                {
                    contrast = Math.Clamp(serialContrast, 0, 100);
                    contrastSource = serialSection;
                }
            }
        }

        return (brightness, contrast, brightnessSource, contrastSource);
    }

    // If this monitor has a serial number, "Monitor#<Serial>" will supersede the "Monitor X" section.
    // Also stores the serial and the model name in that section.
    private static void EnsureSerialMetadataSection(IniData data, MonitorMapper.MonitorInfo monitor)
    {
        // A monitor without a serial gets no per-serial section at all.
        string s = (monitor.SerialNumber ?? "").Trim();
        if (string.IsNullOrWhiteSpace(s)) return;

        string sec = "Monitor#" + s;
        EnsureSection(data, sec);

        data[sec]["Serial"] = s;

        string model = GetModelSectionName(monitor);
        if (!string.IsNullOrWhiteSpace(model)) data[sec]["Model"] = model;
    }

    /// <summary>
    /// Takes the digits after the first "DISPLAY" match, ignoring case, so "DISPLAY3" gives 3. A
    /// missing name, no match, or a number too large for int gives int.MaxValue.
    /// </summary>
    private static int ExtractDisplayNumberSafe(string displayName)
    {
        if (string.IsNullOrWhiteSpace(displayName)) return int.MaxValue;

        var m = Regex.Match(displayName, @"DISPLAY(\d+)", RegexOptions.IgnoreCase);
        if (!m.Success) return int.MaxValue;

        return int.TryParse(m.Groups[1].Value, out var n) ? n : int.MaxValue;
    }

    /// <summary>
    /// Sets the on-screen numbers of the external monitors from whether an internal display is
    /// present and from their device-name order. With one external, its label is "2" when any
    /// non-external display exists and "1" otherwise. Any failure is logged and the labels are left
    /// as they were.
    /// </summary>
    private void ApplyHeuristicExternalNumberLabels(List<MonitorMapper.MonitorInfo> externalMonitors)
    {
        try
        {
            if (externalMonitors == null || externalMonitors.Count == 0) return;

            bool laptopPresent;
            int activeDisplays = -1;

            if (externalMonitors.Count == 1)
            {
                // 1 external? Then the other is laptop => Monitor 1 is external.
                laptopPresent = SnapshotDisplays().Any(s => !s.IsExternal);
                txtb_mon1number.Text = laptopPresent ? "2" : "1";
                txtb_mon2number.Text = "";
                return;
            }

            // 2 externals -> assume 2..3 (if laptop present) or 1..2 (no laptop present)
            try
            {
                laptopPresent = SnapshotDisplays().Any(s => !s.IsExternal);
            }
            catch
            {
                // When the display snapshot throws, three or more screens are taken to mean an
                // internal display is present. activeDisplays stays -1 on the normal path and is
                // only meaningful in this log case.
                activeDisplays = Screen.AllScreens.Count();
                laptopPresent = activeDisplays >= 3;
            }

            // numbers are based on external list order
            var extA = externalMonitors[0];
            var extB = externalMonitors[1];

            int numA = ExtractDisplayNumberSafe(extA?.DisplayDeviceName);
            int numB = ExtractDisplayNumberSafe(extB?.DisplayDeviceName);

            // Swaps only when B's number is known and smaller than A's. For example, A=DISPLAY3
            // and B=DISPLAY2 with an internal display present give base 2, labels 2/3, and after
            // the swap 3/2.
            bool swap = numB != int.MaxValue && numA > numB;

            int baseNum = laptopPresent ? 2 : 1;

            int n1 = baseNum;
            int n2 = baseNum + 1;

            txtb_mon1number.Text = n1.ToString();
            txtb_mon2number.Text = n2.ToString();

            if (swap)
            {
                // flip if numbering suggests the list order is inverted
                (txtb_mon1number.Text, txtb_mon2number.Text) = (txtb_mon2number.Text, txtb_mon1number.Text);
            }

            _log.Debug("Heuristic numbering applied: laptopPresent={LaptopPresent}, activeDisplays={Count}, extA={A}, extB={B}, labels={L1}/{L2}",
                laptopPresent, activeDisplays, extA?.DisplayDeviceName, extB?.DisplayDeviceName,
                txtb_mon1number.Text, txtb_mon2number.Text);
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "ApplyHeuristicExternalNumberLabels failed");
        }

    }

    #region Layout Settings

    /// <summary>
    /// Checks Bottom before Center; Top is the result when neither is checked or the buttons are
    /// null.
    /// </summary>
    private MainWindow.VerticalAlignMode GetVerticalAlignModeFromUi()
    {
        if (rbtn_alignBottom?.IsChecked == true) return VerticalAlignMode.Bottom;
        if (rbtn_alignCenter?.IsChecked == true) return VerticalAlignMode.Center;
        return VerticalAlignMode.Top;
    }

    #endregion
}
