/*
 * Handles the settings side of the main window: layout presets, forced left/right display order,
 * sync options, language, the INI file and external monitor discovery. Layout radio buttons feed
 * one gated handler that saves the layout to the INI, applies it, waits briefly and reloads the
 * displays. The two external displays are ordered by position and checked against the
 * ForceLeft/ForceRight rules parsed fresh from the INI; a mismatch requests a one-shot reversal
 * through the same apply path. Sync options and on-close brightness and contrast values go through
 * IniStore.UpdateAsync. DDC monitor discovery runs on a worker thread and its result is applied to
 * the UI on the dispatcher.
 */
using IniParser;
using IniParser.Exceptions;
using IniParser.Model;
using Microsoft.Win32;
using MivoTec.Core.Configuration;
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization; // Added for CultureInfo.InvariantCulture and CurrentUICulture
using System.IO;
using System.IO.Compression;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using System.Reflection.Metadata;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Sources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;
using WindowsDisplayAPI;
using WpfScreenHelper;
using DayOfWeek = System.DayOfWeek;
using Image = System.Windows.Controls.Image;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using PowerModeChangedEventArgs = Microsoft.Win32.PowerModeChangedEventArgs;
using TextBox = System.Windows.Controls.TextBox;

namespace MivoTec
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// After the initial startup pass, re-verify the chosen Left/Right assignment against
        /// ForceLeft/ForceRight rules. This catches the case where the first apply uses stale
        /// device identities and a second OS re-enumeration pass changes DisplayConfig metadata.
        /// </summary>
        private async Task PostForceLeftRightCheckAsync()
        {
            // Once the post-check has reached a verdict (already correct or corrected), later
            // calls return at once; a failed INI read returns before the flag is set, so a later
            // call can try again.
            if (_postForceCheckDone) return;

            // Externals sorted by X, then Y, so index 0 is the leftmost; e.g. displays at X=1920
            // and X=0 give left0 at X=0 and right0 at X=1920. A third external display takes no
            // part in the check.
            var ext = SnapshotDisplays().Where(s => s.IsExternal).OrderBy(s => s.X).ThenBy(s => s.Y).ToList();
            var left0 = ext.ElementAtOrDefault(0);
            var right0 = ext.ElementAtOrDefault(1);
            if (left0 == null || right0 == null) return; // single-monitor system: skip forced L/R

            bool reverseByRules = false;
            try
            {
                var parser = new IniParser.FileIniDataParser();
                IniParser.Model.IniData data = parser.ReadFile(IniFile);
                // The rules are evaluated against a freshly parsed INI on every call, so edits
                // made since startup count.
                reverseByRules = ShouldReverseByForceRules(data, left0, right0);
            }
            catch (Exception ex)
            {
                _log.Warning(ex, "Post ForceLeft/ForceRight check failed.");
                return;
            }

            if (!reverseByRules)
            {
                _log.Information("[LAYOUT] Post-check: ForceLeft/Right already correct.");
                _postForceCheckDone = true;
                return;
            }

            _log.Information("[LAYOUT] Post-check: ForceLeft/Right mismatch -> correcting.");
            // The flag is set before the await, so a second call made while the correcting apply
            // is still running returns at the top instead of reversing a second time.
            _postForceCheckDone = true;

            // Apply the reverse in the NEW slot/position map (post-refresh topology from OS).
            _reverseOneShotRequested = true;
            // Awaited so this method finishes only after the corrective apply completes.
            await ApplyLayoutFromIniAsync(null); // hot path incl. sync + DetectPrimaryFromDisplay
        }


        /// <summary>
        /// True if ForceLeft/ForceRight rules say a correction is needed right now.
        /// Used to gate the final CenterWindowOnScreens so it never fights a layout that is
        /// about to be corrected (e.g. Dual Monitor needing ReverseDisplays).
        /// </summary>
        private bool NeedsForceCorrectionNow()
        {
            // Runs the same selection and rule check as PostForceLeftRightCheckAsync but changes
            // no state: it neither marks the check done nor requests a reversal. Any failure reads
            // as "no correction needed", so the caller goes ahead.
            try
            {
                var ext = SnapshotDisplays().Where(s => s.IsExternal)
                                            .OrderBy(s => s.X).ThenBy(s => s.Y).ToList();
                var left0 = ext.ElementAtOrDefault(0);
                var right0 = ext.ElementAtOrDefault(1);
                // Fewer than two external displays means there is no pair to order, so no
                // correction.
                if (left0 == null || right0 == null) return false;

                var parser = new IniParser.FileIniDataParser();
                IniParser.Model.IniData data = parser.ReadFile(IniFile);
                return ShouldReverseByForceRules(data, left0, right0);
            }
            catch (Exception ex)
            {
                _log.Warning(ex, "Post ForceLeft/ForceRight check failed (ignored).");
                return false;
            }
        }


        /// <summary>
        /// Every preset and alignment radio button feeds the same OnLayoutUiChanged handler. Only
        /// Checked is handled, so switching within a radio group raises one event, for the newly
        /// checked button. Each further call to this method adds the handlers again.
        /// </summary>
        private void WireLayoutPresetHandlers()
        {
            // Layout presets
            rbLayout_LMM.Checked += OnLayoutUiChanged;
            rbLayout_MLM.Checked += OnLayoutUiChanged;
            rbLayout_MML.Checked += OnLayoutUiChanged;
            rbLayout_Free.Checked += OnLayoutUiChanged;

            // Align
            rbtn_alignTop.Checked += OnLayoutUiChanged;
            rbtn_alignCenter.Checked += OnLayoutUiChanged;
            rbtn_alignBottom.Checked += OnLayoutUiChanged;

            // Reverse
            btn_reverseDisplays.Click += btn_reverseDisplays_Click;
        }


        // ================= UI =================
        private void UpdateExternalTileColors()
        {
            try
            {
                // Primary mit “oben angepinntem” Resolver bestimmen
                var primarySnap = SnapshotDisplays().FirstOrDefault(s => s.IsPrimary);
                // An empty name here can never mark a tile as primary, because of the whitespace
                // checks below.
                var primaryName = primarySnap?.DisplayName ?? "";

                var shownLeft = Monitor1Display.Content?.ToString() ?? "";
                var shownRight = Monitor2Display.Content?.ToString() ?? "";

                // Rot für den primären, Grün für den sekundären
                bool leftIsPrimary = !string.IsNullOrWhiteSpace(primaryName)
                                     && string.Equals(primaryName, shownLeft, StringComparison.OrdinalIgnoreCase);

                bool rightIsPrimary = !string.IsNullOrWhiteSpace(primaryName)
                                     && string.Equals(primaryName, shownRight, StringComparison.OrdinalIgnoreCase);

                // FindResource throws when a key is missing; that lands in the catch below and
                // leaves the tile backgrounds unchanged.
                var primaryBrush = (Brush)FindResource("ExternalPrimaryFill");
                var secondaryBrush = (Brush)FindResource("ExternalSecondaryFill");

                // Left is tested first, so if both tiles show the same name only the left one gets
                // the primary brush.
                if (leftIsPrimary)
                {
                    brdr_mon1.Background = primaryBrush;
                    brdr_mon2.Background = secondaryBrush;
                }
                else if (rightIsPrimary)
                {
                    brdr_mon1.Background = secondaryBrush;
                    brdr_mon2.Background = primaryBrush;
                }
                else
                {
                    // Fallback wie bisher: alles normal
                    brdr_mon1.Background = secondaryBrush;
                    brdr_mon2.Background = secondaryBrush;
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "UpdateExternalTileColors failed");
            }
        }

        private void UpdateExternalNumberColors()
        {
            try
            {
                // Beide Standardfarben (grün)
                txtb_mon1number.SetResourceReference(TextBlock.ForegroundProperty, "ExternalSecondaryNumberForeground");
                // Both numbers are reset to the secondary colour first, which clears a primary
                // highlight left over from an earlier call. SetResourceReference keeps a live link
                // to the resource, so a later change to that resource updates the colour.
                txtb_mon2number.SetResourceReference(TextBlock.ForegroundProperty, "ExternalSecondaryNumberForeground");

                var primarySnap = SnapshotDisplays().FirstOrDefault(s => s.IsPrimary);
                var primaryName = primarySnap?.DisplayName ?? string.Empty;
                var shownLeft = Monitor1Display.Content?.ToString() ?? string.Empty;
                var shownRight = Monitor2Display.Content?.ToString() ?? string.Empty;

                bool leftIsPrimary = !string.IsNullOrWhiteSpace(primaryName)
                                     && string.Equals(primaryName, shownLeft, StringComparison.OrdinalIgnoreCase);
                bool rightIsPrimary = !string.IsNullOrWhiteSpace(primaryName)
                                      && string.Equals(primaryName, shownRight, StringComparison.OrdinalIgnoreCase);

                // At most one number gets the primary foreground; when neither label matches, both
                // keep the secondary colour.
                if (leftIsPrimary)
                {
                    txtb_mon1number.SetResourceReference(TextBlock.ForegroundProperty, "ExternalPrimaryNumberForeground");
                }
                else if (rightIsPrimary)
                {
                    txtb_mon2number.SetResourceReference(TextBlock.ForegroundProperty, "ExternalPrimaryNumberForeground");
                }
            }
            catch
            {
                // falls Ressourcen fehlen o.ä.
            }
        }



        // ================= Auto-Apply =================
        private async void OnLayoutUiChanged(object sender, RoutedEventArgs e)
        {
            // Checked events raised while the layout controls are filled in by code are ignored,
            // so showing the stored layout does not save or apply it again.
            if (_isInitializingLayoutUi) return;

            // serialize UI-triggered commits (avoid overlapping apply/restart)
            if (!await _layoutUiApplyGate.WaitAsync(0)) return; // if already running, ignore this click
            // Zero-timeout wait: a change arriving while a commit runs is dropped, not queued; the
            // early return happens before the try, so no Release is paired with it.
            try
            {
                // The busy scope is disposed when the try block is left, before the finally below
                // releases the gate.
                await using var busy = EnterBusy();

                UpdateStatusKey("Status.SavingLayout");
                await SaveLayoutToIniAsync();

                // An apply that runs replaces this status at once with its own result (applied,
                // already in place or failed); it stays when the apply is skipped (Deduplicate=No,
                // another apply running). Only a changed layout goes on to the refresh below.
                UpdateStatusKey("Status.LayoutApplyFailed");
                // A false result ends the handler here: the display reload is skipped and
                // _layoutDirty stays set.
                if (!await ApplyLayoutFromIniAsync(null)) return;

                // let window messages settle (proper wait style)
                await Dispatcher.InvokeAsync(() => { }, DispatcherPriority.ApplicationIdle);
                // The ApplicationIdle yield lets the dispatcher process pending messages; the
                // extra 250 ms pause follows before the displays are read again.
                await Task.Delay(250);

                UpdateStatusKey("Status.RefreshingUi");
                await LoadDisplaysAsync();

                // Cleared only after both the apply and the reload succeed; an exception leaves
                // the layout marked dirty.
                _layoutDirty = false;
                UpdateStatusKey("Status.LayoutAppliedSuccessfully");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "[AutoApply] commit/apply failed");
                UpdateStatusKey("Status.FailedToApplyLayout");
            }
            finally
            {
                // Runs on success, on early return after the apply and on exception, so the gate
                // is always freed for the next change.
                _layoutUiApplyGate.Release();
            }
        }


        private void UpdateSyncMonitorsUiState()
        {
            // With sync on, monitor 2's brightness and contrast sliders and its reset button are
            // disabled and its default row is hidden, leaving monitor 1's controls as the only
            // input.
            bool syncOn = chkSyncMonitors.IsChecked == true;

            // Slider/Controls Monitor 2
            BrightnessSlider2.IsEnabled = !syncOn;
            ContrastSlider2.IsEnabled = !syncOn;

            // Zeilen-UI Monitor 2
            stp_default2.Visibility = syncOn ? Visibility.Collapsed : Visibility.Visible;
            btn_defaultm2.IsEnabled = !syncOn;
        }

        // ================= Sync =================
        private async void SyncOptionChanged(object sender, RoutedEventArgs e)
        {
            // Checkbox changes made by code during initialization are not written to the INI.
            if (_isInitializing) return;

            try
            {
                bool syncMonitors = chkSyncMonitors.IsChecked == true;
                bool syncBnC = chkSyncBnC.IsChecked == true;

                // Both flags are written in one update, so whichever box changed, the INI holds
                // the current state of both; the layout and change defaults are filled in during
                // the same pass.
                await IniStore.UpdateAsync(IniFile, data =>
                {
                    if (!data.Sections.ContainsSection("Synchronization"))
                        data.Sections.AddSection("Synchronization");

                    data["Synchronization"]["Monitors"] = syncMonitors ? "Yes" : "No";
                    data["Synchronization"]["BrightnessContrast"] = syncBnC ? "Yes" : "No";

                    EnsureLayoutDefaults(data);
                    EnsureChangeDefaults(data);
                });

                _log.Information("Sync options written to INI: Monitors={Monitors}, BrightnessContrast={BnC}", syncMonitors, syncBnC);

                // The UI is updated only after a successful write; a failed write goes to the
                // catch and shows the failure status instead.
                UpdateSyncMonitorsUiState();

                // sanitize only when user toggles monitors sync
                if (sender == chkSyncMonitors)
                {
                    // Values are copied only when monitor sync has just been turned on; turning it
                    // off, or toggling the brightness/contrast box, leaves monitor 2's sliders as
                    // they are.
                    if (chkSyncMonitors.IsChecked == true)
                    {
                        // Mirroring needs a second external monitor; with fewer, the INI write
                        // above still stands.
                        if (externalMonitors == null || externalMonitors.Count < 2) return;
                        // Zero-based index of the second monitor; the display update calls take a
                        // 1-based number, hence monIndex + 1 = 2.
                        const int monIndex = 1;

                        // Rounded and then clamped, e.g. a slider value of 100.6 rounds to 101 and
                        // is clamped to 100.
                        int b = (int)Math.Round(BrightnessSlider1.Value);
                        int c = (int)Math.Round(ContrastSlider1.Value);
                        b = Math.Clamp(b, 0, 100);
                        c = Math.Clamp(c, 0, 100);

                        try
                        {
                            // isSyncing covers only the silent slider and label updates and is
                            // reset in finally even if one of them throws.
                            isSyncing = true;
                            SetSliderSilently(BrightnessSlider2, b);
                            SetSliderSilently(ContrastSlider2, c);
                            UpdateBrightnessDisplay(monIndex + 1, b);
                            UpdateContrastDisplay(monIndex + 1, c);
                        }
                        finally { isSyncing = false; }

                        // The mirrored values are queued for monitor index 1 after the UI copy, so
                        // the second monitor's hardware gets the same numbers.
                        QueuePendingValue(monIndex, isBrightness: true, b);
                        QueuePendingValue(monIndex, isBrightness: false, c);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "SyncOptionChanged failed");
                UpdateStatusKey("Status.FailedToUpdateIniForSyncOptions");
            }
        }

        // ================= Language / Status =================
        private static string ResolveLanguageCodeFromWindows(){
            // Maps the Windows UI culture's two-letter language onto the app's codes. Three map to
            // different letters: "sv" gives "SE", "da" gives "DK", and "nb", "nn" or "no" give
            // "NO". Any other language gives "EN".
            var ci = System.Globalization.CultureInfo.CurrentUICulture;
            if (ci == null) return "EN";
            // Only the language part counts, e.g. a "de-CH" culture yields "de" and then "DE".
            var two = ci.TwoLetterISOLanguageName?.Trim().ToLowerInvariant() ?? "en";
            return two switch
            {
                "de" => "DE",
                "fr" => "FR",
                "es" => "ES",
                "it" => "IT",
                "nl" => "NL",
                "sv" => "SE",
                "da" => "DK",
                "nb" or "nn" or "no" => "NO",
                _ => "EN"
            };
        }

        /// <summary>
        /// Reads and writes the INI directly with FileIniDataParser and writes only when the value
        /// changes. A missing or blank value, or an unsupported one, is replaced by the
        /// Windows-derived code; a supported value in other casing or with spaces is rewritten in
        /// normalized form.
        /// </summary>
        private void EnsureLanguageInIni(){
            try{
                var parser = new FileIniDataParser();
                var data = parser.ReadFile(IniFile);

                if (!data.Sections.ContainsSection("Settings"))
                    data.Sections.AddSection("Settings");

                var raw = data["Settings"].ContainsKey("Language")
                    ? data["Settings"]["Language"]
                    : null;

                if (string.IsNullOrWhiteSpace(raw))
                {
                    var detected = ResolveLanguageCodeFromWindows();
                    data["Settings"]["Language"] = detected;
                    parser.WriteFile(IniFile, data);
                    _log.Information("Language in ini was empty -> set from Windows UI culture to '{Lang}'", detected);
                    return;
                }

                // The check uses the trimmed upper-case form, e.g. " de " becomes "DE", passes,
                // and is then written back because it differs from the raw text.
                var current = (raw ?? "EN").Trim().ToUpperInvariant();
                string[] supported = { "EN", "DE", "FR", "ES", "IT", "NL", "SE", "DK", "NO" };

                // An unsupported code is replaced by the Windows-derived code, not by a fixed
                // "EN".
                if (!supported.Contains(current))
                {
                    var detected = ResolveLanguageCodeFromWindows();
                    data["Settings"]["Language"] = detected;
                    parser.WriteFile(IniFile, data);
                    _log.Warning("Unknown language '{Cur}' in ini -> normalized to '{Lang}'", raw, detected);
                    return;
                }

                if (current != raw)
                {
                    data["Settings"]["Language"] = current;
                    parser.WriteFile(IniFile, data);
                    _log.Debug("Normalized ini language casing to '{Lang}'", current);
                }
            }
            catch (Exception)
            {
                // The exception is swallowed, so a failure here does not stop the caller; only the
                // message is logged, without the exception.
                _log.Error("EnsureLanguageInIni failed");
            }
        }

        private void UpdateStatus( string message )
        {
            try
            {
                // Returns quietly while the status text block does not exist yet.
                if( txtb_status == null )
				{ 
                    return; 
                }
				
                // On the UI thread the text is set directly; from any other thread Invoke blocks
                // the caller until the dispatcher sets it at Send priority.
                if( Dispatcher.CheckAccess() )
				{ 
                    txtb_status.Text = message;
				}
                else
                {
                    Dispatcher.Invoke( () => txtb_status.Text = message, DispatcherPriority.Send );
                }
            }
            catch( Exception ex )
            {
                _log.Error( ex , "UpdateStatus UI failure" );
            }
        }

        // ================= Display Events =================
		private async void OnPowerModeChanged( object sender , PowerModeChangedEventArgs e )
        {
            // Power events during initialization are logged and dropped; otherwise the displays
            // are reinitialized between the two status updates.
            if( _isInitializing )
            {
                _log.Debug( "Power change ignored: currently initializing" );
                return;
            }

            _log.Information( "Power changed: {Mode}" , e.Mode );
			UpdateStatusKey( "Status.PowerModeChangedReinit" );
			await ReinitializeDisplaysAsync();
			UpdateStatusKey( "Status.Ready" );
        }

        private async void OnDisplaySettingsChanged( object sender , EventArgs e )
        {
            if( _isInitializing )
			{ 
                return; 
            }

            // ignore WM_DISPLAYCHANGE caused by our own reversing
            if (_isReversing || DateTime.UtcNow < _suppressAutoApplyUntilUtc)
            {
                return;
            }

            // Interlocked.Exchange returns the previous value, so 1 means another call is already
            // handling an event and this one returns.
            if( Interlocked.Exchange( ref _displayChangeHandling , 1 ) == 1 )
			{ 
                return; 
            }

            try
            {

                // Stop followed by Start restarts the countdown, so a burst of display-change
                // events leads to one tick after the last of them.
                _restartTimer.Stop();
                _restartTimer.Start();
            }
            // Ensure the guard flag is always reset,
            // even if asynchronous operations throw exceptions
            finally
            {
                Interlocked.Exchange(ref _displayChangeHandling, 0);
            }
        }

        // Returns true if we did a write; false if user disregarded or nothing to write.
        private async Task<bool> PromptSaveOnCloseAsync()
        {
            // The modal dialog blocks until closed. Disregard returns false without writing; every
            // other choice returns true once the INI update finishes and _sliderDirty is cleared.
            try
            {
                var dlg = new MessageBoxSaveScope();
                dlg.ApplyLanguage(_lang);
                dlg.SetTitle(_lang.T("UI.SaveScope.OnClose.Title"));
                dlg.SetMessage(_lang.T("UI.SaveScope.OnClose.Message"));

                dlg.ShowDialog();

                var scope = dlg.ChosenScope;
                if (scope == SaveScopeResult.Disregard)
                {
                    _log.Information("User chose Disregard in on-close save-scope dialog.");
                    return false;
                }

                // Slider values are rounded and clamped to 0-100 before saving.
                int b1 = Clamp0To100((int)Math.Round(BrightnessSlider1.Value));
                int c1 = Clamp0To100((int)Math.Round(ContrastSlider1.Value));

                // With one external monitor, monitor 2's values copy monitor 1's, so AllMonitors
                // writes the same numbers to both sections.
                int b2 = externalMonitors.Count > 1 ? Clamp0To100((int)Math.Round(BrightnessSlider2.Value)) : b1;
                int c2 = externalMonitors.Count > 1 ? Clamp0To100((int)Math.Round(ContrastSlider2.Value)) : c1;

                var mon1 = externalMonitors.Count > 0 ? externalMonitors[0] : null;
                var mon2 = externalMonitors.Count > 1 ? externalMonitors[1] : null;

                await IniStore.UpdateAsync(IniFile, data =>
                {
                    // Skips blank section names, creates the section if needed, and writes both
                    // values with the invariant culture so the stored numbers do not depend on the
                    // user's locale.
                    void Update(string section, int b, int c)
                    {
                        if (string.IsNullOrWhiteSpace(section)) return;
                        EnsureSection(data, section);

                        var s = data[section];
                        s["Brightness"] = b.ToString(CultureInfo.InvariantCulture);
                        s["Contrast"] = c.ToString(CultureInfo.InvariantCulture);
                    }

                    switch (scope)
                    {
                        default:
                            return;

                        // Writes the two slot sections and fills in the layout and change defaults
                        // in the same pass.
                        case SaveScopeResult.AllMonitors:
                            Update("Monitor 1", b1, c1);
                            Update("Monitor 2", b2, c2);

                            EnsureLayoutDefaults(data);
                            EnsureChangeDefaults(data);
                            break;

                        // Keyed by model section name. If both monitors share a model, they use
                        // the same section and monitor 2's values, written second, replace monitor
                        // 1's.
                        case SaveScopeResult.ThisModel:
                            {
                                if (mon1 != null)
                                {
                                    string model = GetModelSectionName(mon1);
                                    if (!string.IsNullOrWhiteSpace(model)) Update(model, b1, c1);
                                }
                                if (mon2 != null)
                                {
                                    string model = GetModelSectionName(mon2);
                                    if (!string.IsNullOrWhiteSpace(model)) Update(model, b2, c2);
                                }
                                break;
                            }

                        case SaveScopeResult.ThisMonitor:
                            {
                                if (mon1 != null)
                                {
                                    // A serial such as " ABC123 " is trimmed to give
                                    // "Monitor#ABC123"; a blank serial falls back to the slot
                                    // section "Monitor 1".
                                    string serial = (mon1.SerialNumber ?? "").Trim();
                                    string sec = !string.IsNullOrWhiteSpace(serial) ? ("Monitor#" + serial) : "Monitor 1";
                                    Update(sec, b1, c1);
                                }
                                if (mon2 != null)
                                {
                                    string serial = (mon2.SerialNumber ?? "").Trim();
                                    string sec = !string.IsNullOrWhiteSpace(serial) ? ("Monitor#" + serial) : "Monitor 2";
                                    Update(sec, b2, c2);
                                }
                                break;
                            }
                    }

                    return;
                }).ConfigureAwait(true);

                // ConfigureAwait(true) resumes on the UI context, so the flag is cleared and the
                // result returned there after the write.
                _sliderDirty = false;

                _log.Information("On-close save completed (scope={Scope}).", scope);
                return true;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "PromptSaveOnCloseAsync failed.");
                return false;
            }
        }

        // In-file defaults (single source so shipped file and recovery file never diverge)
        private static string GetDefaultIniContent() =>
@"[Settings]
Language =
WindowsMode = Yes
Mode = Bright
LogDays = 14

[Telemetry]
Enabled = Yes
Interval = 60

[Schedule]
Enabled = No
NightBrightness = 40
TransitionStep = 2
TransitionInterval = 5
Timezone = Auto
PauseAfterManualMinutes = 120
Deadband = 5

[Show]
DisplaySettings = Yes
Reset = Yes

[Agent]
Delay = 10

[Synchronization]
Monitors = Yes
BrightnessContrast = No

[Monitor 1]
Brightness = 60
Contrast = 75
Primary = Yes

[Monitor 2]
Brightness = 60
Contrast = 75
Primary = No

[ForceLeft]
SerialFile = serials-left.txt
Serial =
Name =
Connection =

[ForceRight]
SerialFile = serials-right.txt
Serial =
Name =
Connection =

[Layout]
Preset = LMM
VerticalAlign = Center

[Change]
OnPower = Yes
OnDisplay = No";

        private void EnsureIniFileExists()
        {
            try
            {

                string iniDirectory = MivoTecPaths.IniFolder;
                string firmwareDir = MivoTecPaths.FirmwareFolder;
                // The default files are created under MivoTecPaths.IniFolder; the firmware folder
                // is created here as well.
                string iniPath = Path.Combine(iniDirectory, "mivotec.ini");

                // Ensure target dirs exist
                if (!Directory.Exists(iniDirectory))
                {
                    Directory.CreateDirectory(iniDirectory);
                    _log.Debug("Created ini directory {Dir}", iniDirectory);
                }
                if (!Directory.Exists(firmwareDir))
                {
                    Directory.CreateDirectory(firmwareDir);
                    _log.Debug("Created firmware directory {Dir}", firmwareDir);
                }

                bool wroteDefaultsNow = false;

                // A missing file is filled with GetDefaultIniContent, so a fresh install starts
                // with every section of the defaults.
                if (!File.Exists(iniPath))
                {
                    wroteDefaultsNow = true;

                    File.WriteAllText(iniPath, GetDefaultIniContent());
                    UpdateStatusKey("Status.NewIniCreatedConfigureCustomerId");
                    _log.Information("INI file created with defaults at {Path}", iniPath);
                }

                var parser = new FileIniDataParser();
                try
                {
                    var data = parser.ReadFile(iniPath);
                    // For an existing file the added section or key stays in memory only, because
                    // the write below happens only when the defaults were just created.
                    if (!data.Sections.ContainsSection("Settings"))
                    {
                        data.Sections.AddSection("Settings");
                        data["Settings"]["Language"] = "EN";
                        _log.Warning("[Settings] section added with defaults");
                    }
                    else
                    {
                        var s = data["Settings"];
                        if (!s.ContainsKey("Language"))
                        {
                        _log.Warning("Missing Settings:Language added as 'EN'");
                        s["Language"] = "EN";
                        }
                    }

                    if (wroteDefaultsNow)
                    {
                        parser.WriteFile(iniPath, data);
                        _log.Debug("INI defaults written to disk");
                    }
                }
                catch (ParsingException)
                {
                    // A parse error is logged and swallowed, so a malformed file does not stop
                    // this method; other failures reach the outer catch.
                    _log.Error("INI parse error");
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "EnsureIniFileExists failed");
                // Rethrown after logging, so directory or file creation failures reach the caller
                // with their original stack trace.
                throw;
            }
        }

        private async void OnRefreshClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors from discovery or from applying the result to the UI are logged here and
                // do not escape the async void handler.
                await RefreshMonitorsAsync();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Monitor refresh failed");
            }
        }

        // ================= External Monitors Discovery =================

        private void SetExternalUiEnabled(bool hasExternal)
        {
            // non DDC-bar UI 
            chkSyncBnC.IsEnabled = hasExternal;
            rbtn_alignBottom.IsEnabled = hasExternal;
        
            btn_reset.IsEnabled = hasExternal;

            // optional: wenn nicht vorhanden, Checkbox hart aus
            if (!hasExternal)
            {
                // Without external monitors both boxes are also unchecked, not only disabled, so
                // no sync or bottom alignment stays selected.
                chkSyncBnC.IsChecked = false;
                rbtn_alignBottom.IsChecked = false;
            }
        }


        private async Task RefreshMonitorsAsync()
        {
            // The mapper is created on the first refresh and reused by later ones.
            _monitorMapper ??= new MonitorMapper();

            // Ergebnis aus dem Worker-Thread holen
            var monitors = await Task.Run(() =>
            {
                // Discovery and the per-monitor connection and firmware queries run inside
                // Task.Run, keeping the DDC calls off the UI thread.
                var m = _monitorMapper.GetDdcCapableMonitors();
                _log.Information("Monitor discovery returned {Count} DDC-capable monitors.", m.Count);

                foreach (var mon in m)
                {
                    var conn = _monitorMapper.GetConnection(mon, out var code);
                    var fw = _monitorMapper.GetFirmware(mon);

                    _log.Information(
                        "DDC monitor: Name={Name}, Display={Display}, Serial={Serial}, Bounds={Bounds}, Connection={Connection}({Code}), Firmware={Firmware}",
                        mon.Name,
                        mon.DisplayDeviceName,
                        mon.SerialNumber ?? "N/A",
                        mon.Bounds,
                        conn,
                        code,
                        fw ?? "N/A");
                }
                // Only the first two monitors in the mapper's order are kept, e.g. three found
                // monitors leave indexes 0 and 1, matching the two monitor columns.
                if (m.Count > 2)
                    m = m.GetRange(0, 2);

                return m; // <- wird von await zurückgegeben
            })
            .ConfigureAwait(true);

            
            // Auf diesem Pfad sind wir garantiert wieder im UI-Thread
            // UI-Schritte bündeln: nutzen wir die existierende Applier-Methode und zeigen die Spalten an.
            await Dispatcher.InvokeAsync(() =>
            {
                // After the monitors are applied, each shown monitor's contrast control is made
                // visible or hidden from its ContrastSupported value, read from externalMonitors.
                ApplyExternalMonitorsToUi(monitors);
                if (externalMonitors.Count > 0)
                    SetContrastVisible(0, externalMonitors[0].ContrastSupported);
                if (externalMonitors.Count > 1)
                    SetContrastVisible(1, externalMonitors[1].ContrastSupported);
            }, DispatcherPriority.Send);
        }


    }
}
