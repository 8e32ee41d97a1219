/*
 * Handles the main window's user actions and the setup that reads the INI file.
 * ShouldReverseByForceRules scores the two external displays against the ForceLeft and ForceRight
 * INI rules through GetMatchScore, then compares their X positions to decide whether the pair
 * should be swapped. CreateDesign and ApplyLanguageFromIniAsync each wait briefly and read the INI
 * file, then set the title, sync checkboxes, visibility switches and translated text on the
 * controls. VerifyDesiredStateAsync runs after the layout pipeline and corrects the force side and
 * the resolution profiles, refreshing once if either changed. Button and mouse handlers share
 * window state with the rest of the class: the drag fields, the slider and layout dirty flags, the
 * one-shot reverse flag, the INI semaphore and the busy scope.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using IniParser;
using IniParser.Model;
using MivoTec.Core.Configuration;
using Serilog;

namespace MivoTec;

public partial class MainWindow : Window
{
    //////////////////////////////// Window Events /////////////////////////////


    private bool isDragging = false;
    /// <summary>
    /// Pointer position inside the window, taken when a title-area drag starts; each move shifts
    /// the window by how far the pointer has moved away from this point.
    /// </summary>
    private Point offset;

    ///////////////////// ForceLeft/ForceRight evaluation /////////////////////
    private int GetMatchScore(ForceRule rule, string serial, string name, string conn)
    {
        // Highest priority: Serial
        if (!string.IsNullOrWhiteSpace(serial) && rule.Serials.Contains(serial))
            return -2; // best possible match

        // Name next
        if (!string.IsNullOrWhiteSpace(name) && rule.Names.Contains(name))
            return -1;

        // Connection rank (HDMI1/HDMI2 etc.) – lower is better
        if (!string.IsNullOrWhiteSpace(conn) && rule.ConnectionRank.TryGetValue(conn, out var rank))
            return rank;

        // Lower scores are stronger: a serial hit gives -2, a name hit -1, a connection hit the
        // rank stored in the rule, and no hit int.MaxValue. Checks run in that order and the first
        // hit returns, so a display matching both serial and connection scores -2. A blank input
        // skips its own check, so a display with no readable serial can still match by name or
        // connection.
        return int.MaxValue; // no match
    }


    /// <summary>
    /// Returns true if the two external displays should be reversed/swapped,
    /// using ForceLeft/ForceRight rules from INI.
    /// </summary>
    private bool ShouldReverseByForceRules(IniData ini, DispSnap extA, DispSnap extB)
    {
        // Any null argument means no decision, so nothing is reversed.
        if (ini == null || extA == null || extB == null)
            return false;

        // Both rules are read from the INI again on each call; when both are empty, the method
        // returns before any display name is parsed.
        var fLeft = ReadForceRule(ini, "ForceLeft");
        var fRight = ReadForceRule(ini, "ForceRight");

        // If no rules, skip
        if (fLeft.IsEmpty && fRight.IsEmpty)
            return false;

        // Extract serials for both externals
        string serialA = GetSerialHard(extA.DisplayName);
        // Serial, connection and monitor name are each parsed from both externals' display names;
        // any of them may come back blank, and a blank value then fails its check in
        // GetMatchScore.
        string serialB = GetSerialHard(extB.DisplayName);

        // Extract connections
        string connA = GetConnectionHard(extA.DisplayName);
        string connB = GetConnectionHard(extB.DisplayName);

        // Extract monitor names
        string nameA = GetMonitorNameHard(extA.DisplayName);
        string nameB = GetMonitorNameHard(extB.DisplayName);
      
        // Evaluate matches for LEFT and RIGHT rules
        int leftScoreA = GetMatchScore(fLeft, serialA, nameA, connA);
        int leftScoreB = GetMatchScore(fLeft, serialB, nameB, connB);
        int rightScoreA = GetMatchScore(fRight, serialA, nameA, connA);
        // Each display is scored against each rule. Example: A's serial is listed under ForceRight
        // and B matches nothing, so left A=B=MaxValue, right A=-2 and right B=MaxValue.
        int rightScoreB = GetMatchScore(fRight, serialB, nameB, connB);

        // Side info logging
        var infoA = FindMonitorInfoByDisplayName(extA.DisplayName); // via MonitorMapper
        // These lookups only feed the warning below; the scores above do not depend on them.
        var infoB = FindMonitorInfoByDisplayName(extB.DisplayName);

        _log.Information("ForceRules Score | LEFT: A={AL} B={BL} | RIGHT: A={AR} B={BR} | A[Serial='{AS}', Name='{AN}', Conn='{AC}'] | B[Serial='{BS}', Name='{BN}', Conn='{BC}']",
            leftScoreA, leftScoreB, rightScoreA, rightScoreB,
            serialA, nameA, connA, serialB, nameB, connB);

        if (infoA == null || infoB == null)
        {
            _log.Warning(
                "ForceRules: MonitorMapper mapping missing. externalMonitors.Count={Count}. Serial/Name matching may be limited for this run.",
                externalMonitors?.Count ?? 0);
        }

        // Decide
        var bestLeft = Pick(extA, leftScoreA, extB, leftScoreB);
        // Each pick yields a display and its score; the left and right picks are compared below to
        // decide the reversal.
        var bestRight = Pick(extA, rightScoreA, extB, rightScoreB);

        // Neither rule picked a display, so the current order stands.
        if (bestLeft.display == null && bestRight.display == null)
            return false;

        // Primary conflicts: same display matches both sides → resolve by stronger match
        if (bestLeft.display != null && bestRight.display != null)
        {
            // Reference equality: both rules selected the very same snapshot object.
            if (ReferenceEquals(bestLeft.display, bestRight.display))
            {
                _log.Warning(
                    "ForceRules conflict: same display matched LEFT and RIGHT. Choosing stronger match by score. LeftScore={LS} RightScore={RS}",
                    bestLeft.score, bestRight.score);

                // Lower score means better match (serial strongest)
                if (bestRight.score < bestLeft.score)
                {
                    var other = ReferenceEquals(bestRight.display, extA) ? extB : extA;
                    // The right rule wins the conflict. Example: the display at X=0 with the other
                    // at X=1920 gives 0 <= 1920, true, so the pair is reversed to move it right;
                    // equal X also counts as out of place.
                    return bestRight.display.X <= other.X; // wants right but is left -> reverse
                }
                else if (bestLeft.score < bestRight.score)
                {
                    var other = ReferenceEquals(bestLeft.display, extA) ? extB : extA;
                    // The left rule wins the conflict; a reversal is needed when the display sits
                    // at or right of the other, e.g. X=1920 against X=0.
                    return bestLeft.display.X >= other.X; // wants left but is right -> reverse
                }
                else
                {
                    // Same score; no preference, no reverse
                    return false;
                }
            }

            // Normal case: LEFT match exists but RIGHT also exists for the other display
            // We need: left candidate X <= right candidate X
            return bestLeft.display.X >= bestRight.display.X;
        }

        // Only one rule found a match
        if (bestLeft.display != null)
        {
            // Only ForceLeft matched. Example: the picked display at X=1920 with the other at X=0
            // gives true, a reversal; at X=0 against 1920 it gives false.
            var other = ReferenceEquals(bestLeft.display, extA) ? extB : extA;
            // Want left -> current left must be <= other
            return bestLeft.display.X >= other.X;
        }

        // Only RIGHT rule matches
        var otherR = ReferenceEquals(bestRight.display, extA) ? extB : extA;
        // Want right -> current right must be >= other
        return bestRight.display.X <= otherR.X;
    }

    /// <summary>
    /// One updater instance serves both monitor upgrade buttons.
    /// </summary>
    private readonly MivoTec.Firmware.FirmwareUpdater _fwUpdater = new();

    private static int ExtractDisplayNumber(string friendlyDisplay)
    {
        // Match "DISPLAY1" or "\\.\DISPLAY1"
        var match = Regex.Match(friendlyDisplay ?? "", @"DISPLAY(\d+)", RegexOptions.IgnoreCase);
        // Example: "\\.\DISPLAY12" yields 12, with case ignored; null, or a name without DISPLAY
        // followed by digits, yields int.MaxValue, so such names sort after every numbered one.
        var res = match.Success ? int.Parse(match.Groups[1].Value) : int.MaxValue;

        // trace
        Log.ForContext<MainWindow>()
           .Debug("ExtractDisplayNumber({Input}) -> {Result}", friendlyDisplay, res);

        return res;
    }
    private void ShowLoading()
    {
        // Off the UI thread, the same steps run synchronously through Invoke at Send priority, the
        // highest, so the overlay is up before the caller continues; the method then returns
        // without running them again.
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    if (LoadingOverlay != null)
                        LoadingOverlay.Visibility = Visibility.Visible;

                    if (MainContent != null)
                        MainContent.IsEnabled = false;

                    // The storyboard is begun as controllable (second argument true) on the
                    // overlay, which is what lets HideLoading stop it later; with no storyboard
                    // found, the animation is skipped.
                    TryGetLoadingStoryboard()?.Begin(LoadingOverlay, true);

                    _log.Information("ShowLoading (Invoke): overlay shown, UI disabled.");
                }
                catch (Exception ex)
                {
                    _log.Error(ex, "ShowLoading (Invoke) failed.");
                }
            }, DispatcherPriority.Send);
            return;
        }
        // The same steps on the UI thread; any exception inside the block is logged and not
        // rethrown.
        try
        {
            if (LoadingOverlay != null)
                LoadingOverlay.Visibility = Visibility.Visible;

            if (MainContent != null)
                MainContent.IsEnabled = false;

            // If no resource -> skip animation silently
            TryGetLoadingStoryboard()?.Begin(LoadingOverlay, true);

            _log.Information("ShowLoading: overlay shown, UI disabled.");
        }
        catch (Exception ex)
        {
            _log.Error(ex, "ShowLoading failed.");
        }
    }
    private void HideLoading()
    {
        // Mirrors ShowLoading: the storyboard is stopped before the overlay collapses, then the
        // content is enabled again, with the work marshalled synchronously when the call comes
        // from another thread.
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    TryGetLoadingStoryboard()?.Stop(LoadingOverlay);

                    if (LoadingOverlay != null)
                        LoadingOverlay.Visibility = Visibility.Collapsed;

                    if (MainContent != null)
                        MainContent.IsEnabled = true;

                    _log.Information("HideLoading (Invoke): overlay hidden, UI enabled.");
                }
                catch (Exception ex)
                {
                    _log.Error(ex, "HideLoading (Invoke) failed.");
                }
            }, DispatcherPriority.Send);
            return;
        }
        try
        {
            TryGetLoadingStoryboard()?.Stop(LoadingOverlay);

            if (LoadingOverlay != null)
                LoadingOverlay.Visibility = Visibility.Collapsed;

            if (MainContent != null)
                MainContent.IsEnabled = true;

            _log.Information("HideLoading: overlay hidden, UI enabled.");
        }
        catch (Exception ex)
        {
            _log.Error(ex, "HideLoading failed.");
        }
    }









    /// <summary>
    /// Looks up a Storyboard under the key LoadingStoryboard, first in the overlay's own resources
    /// and then in the application resources; a missing key, a value of another type or any
    /// exception yields null.
    /// </summary>
    private Storyboard? TryGetLoadingStoryboard()
    {
        try
        {
            // Prefer resources on the overlay element (if defined)
            if (LoadingOverlay?.Resources != null)
            {
                if (LoadingOverlay.Resources["LoadingStoryboard"] is Storyboard sb1)
                    return sb1;
            }

            // Fallback: application resources (if defined globally)
            if (Application.Current?.Resources != null)
            {
                if (Application.Current.Resources["LoadingStoryboard"] is Storyboard sb2)
                    return sb2;
            }
        }
        catch
        {
            // intentionally ignore — loading animation is cosmetic
        }

        return null;
    }




    /// <summary>
    /// async void: callers cannot await it, and an exception, for example from reading the file,
    /// goes to the UI dispatcher instead of the caller.
    /// </summary>
    public async void CreateDesign()
    {

        var parser = new FileIniDataParser();
        // The 300 ms wait comes before the synchronous read, and control returns to the caller
        // while it runs.
        await Task.Delay(300);
        IniData data = parser.ReadFile(IniFile);

        // Check for a name if exists use other name
        if (data.Sections.ContainsSection("Settings") &&
            data["Settings"].ContainsKey("AppName"))
        {
            // A blank or whitespace AppName leaves the existing title in place.
            var custom = data["Settings"]["AppName"]?.Trim();
            if (!string.IsNullOrWhiteSpace(custom))
                txtb_maintitle.Text = custom;
        }

        // Check if Synchronization checkboxes are checked or not
        string syncMonitors = data.Sections.ContainsSection("Synchronization") && data["Synchronization"].ContainsKey("Monitors")
            ? data["Synchronization"]["Monitors"]
            : "No";
        string syncBnC = data.Sections.ContainsSection("Synchronization") && data["Synchronization"].ContainsKey("BrightnessContrast")
            ? data["Synchronization"]["BrightnessContrast"]
            : "No";

        // Sync options turn on only for an explicit "Yes" (any case). A missing section or key, or
        // any other value, leaves them unchecked.
        chkSyncMonitors.IsChecked = string.Equals(syncMonitors, "Yes", StringComparison.OrdinalIgnoreCase);
        chkSyncBnC.IsChecked = string.Equals(syncBnC, "Yes", StringComparison.OrdinalIgnoreCase);

        // Unlike the sync options, the Show switches default to visible: only an explicit "No"
        // (any case) hides; a missing key or any other value shows.
        bool showSerial = true;
        bool showDisplaySettings = true;

        if (data.Sections.ContainsSection("Show") && data["Show"].ContainsKey("Serial"))
            showSerial = !string.Equals(data["Show"]["Serial"], "No", StringComparison.OrdinalIgnoreCase);

        if (data.Sections.ContainsSection("Show") && data["Show"].ContainsKey("DisplaySettings"))
            showDisplaySettings = !string.Equals(data["Show"]["DisplaySettings"], "No", StringComparison.OrdinalIgnoreCase);

        var serialVis = showSerial ? Visibility.Visible : Visibility.Collapsed;
        Monitor1Serial.Visibility = serialVis;
        // One INI switch governs both serial fields.
        Monitor2Serial.Visibility = serialVis;

        // Show/hide Windows display settings UI according to the INI
        var wdsVis = showDisplaySettings ? Visibility.Visible : Visibility.Collapsed;
        btn_display_setings.Visibility = wdsVis;
        lbl_wds.Visibility = wdsVis;

        // Apply INI "show elements" switches (safe even before displays are enumerated)
        LoadUiShowSettingsFromIni(data);
        ApplyUiShowSettings();

        // The log records the checkbox states after parsing, not the raw INI strings.
        _log.Information(
            "CreateDesign: SyncMonitors={SyncMonitors}, SyncBnC={SyncBnC}, ShowSerial={ShowSerial}",
            chkSyncMonitors.IsChecked, chkSyncBnC.IsChecked, showSerial);

    }
    /// <summary>
    /// Reads Settings.Language from the INI and applies it to the UI.
    /// </summary>

    private async Task ApplyLanguageFromIniAsync()
    {
      var parser = new FileIniDataParser();
      // EN is set first, before the delay, so anything translated while the file read is pending
      // comes out in English.
      _lang.SetLanguage("EN");
      await Task.Delay(300);
      IniData data = parser.ReadFile(IniFile);

        // A missing section, key or null value falls back to EN. The value is trimmed and upper-cased, so "
        // de" becomes "DE".
        string lang = data.Sections.ContainsSection("Settings") && data["Settings"].ContainsKey("Language")
            ? (data["Settings"]["Language"] ?? "EN").Trim().ToUpperInvariant()
            : "EN";

        _log.Information("Apply Language From Ini: language={Lang}", lang);

        // Whatever code the INI holds is passed on unchanged apart from the trim and the
        // upper-casing.
        _lang.SetLanguage(lang);

        // --- Apply very frequently changing strings now ---
        lbl_mon1bright.Content = _lang.T("UI.Brightness");
        lbl_mon1contrast.Content = _lang.T("UI.Contrast");
        lbl_mon2bright.Content = _lang.T("UI.Brightness");
        lbl_mon2contrast.Content = _lang.T("UI.Contrast");
        Slider1Brightness.Text = _lang.T("UI.Brightness");
        Slider1Contrast.Text = _lang.T("UI.Contrast");
        Slider2Brightness.Text = _lang.T("UI.Brightness");
        Slider2Contrast.Text = _lang.T("UI.Contrast");
        chkSyncMonitors.Content = _lang.T("UI.SyncMonitors");
        chkSyncBnC.Content = _lang.T("UI.SyncBnC");
        btn_reset.Content = _lang.T("UI.Reset");

        txtb_title.Text = _lang.T("UI.ArrangeTitle");
        txtb_subtitle.Text = _lang.T("UI.ArrangeSubtitle");
        txtb_mon1da.Text = _lang.T("UI.DetailsAdjustments");
        txtb_mon2da.Text = _lang.T("UI.DetailsAdjustments");
        lbl_wds.Content = _lang.T("UI.WindowsDisplaySettings");
        txtb_monlayout.Text = _lang.T("UI.MonitorLayout");
        txtb_choosealignment.Text = _lang.T("UI.ChooseAlignment");

        rbLayout_LMM.Content = _lang.T("UI.LaptopLeft");
        rbLayout_MLM.Content = _lang.T("UI.LaptopCenter");
        rbLayout_MML.Content = _lang.T("UI.LaptopRight");
        rbLayout_Free.Content = _lang.T("UI.FreeConfig");

        txtb_alignment.Text = _lang.T("UI.Alignment");
        rbtn_alignTop.Content = _lang.T("UI.AlignTop");
        rbtn_alignCenter.Content = _lang.T("UI.AlignCenter");
        rbtn_alignBottom.Content = _lang.T("UI.AlignBottom");
        lbl_reverseMonitors.Content = _lang.T("UI.ReverseDisplays");

        txtb_primmon.Text = _lang.T("UI.PrimaryMonitor");
        txtb_chooseprimary.Text = _lang.T("UI.ChoosePrimary");
        lbl_refresh.Content = _lang.T("UI.RefreshUI");
        lbl_default1.Content = _lang.T("UI.SetAsDefaultValues");
        lbl_default2.Content = _lang.T("UI.SetAsDefaultValues");
        
        


        // Tooltips (very dynamic) — translate too
        btn_minimize.ToolTip = _lang.T("TT.Minimize");
        btn_close.ToolTip = _lang.T("TT.Close");

        BrightnessSlider1.ToolTip = _lang.T("TT.AdjustBrightness");
        ContrastSlider1.ToolTip = _lang.T("TT.AdjustContrast");
        // The left and right default buttons get separate keys, while the slider tooltips share
        // one key per slider type.
        btn_defaultm1.ToolTip = _lang.T("TT.SetDefaultsLeft");

        BrightnessSlider2.ToolTip = _lang.T("TT.AdjustBrightness");
        ContrastSlider2.ToolTip = _lang.T("TT.AdjustContrast");
        btn_defaultm2.ToolTip = _lang.T("TT.SetDefaultsRight");

        chkSyncBnC.ToolTip = _lang.T("TT.SyncBnC");
        chkSyncMonitors.ToolTip = _lang.T("TT.SyncMonitors");

        // The preset tooltips go on the border elements, while the alignment tooltips below go on
        // the radio buttons themselves.
        brdr_ltleft.ToolTip = _lang.T("TT.PresetLaptopLeft");
        brdr_ltcenter.ToolTip = _lang.T("TT.PresetLaptopCenter");
        brdr_ltright.ToolTip = _lang.T("TT.PresetLaptopRight");
        brdr_free.ToolTip = _lang.T("TT.PresetFree");

        rbtn_alignTop.ToolTip = _lang.T("TT.AlignTop");
        rbtn_alignCenter.ToolTip = _lang.T("TT.AlignCenter");
        rbtn_alignBottom.ToolTip = _lang.T("TT.AlignBottom");

        btn_reverseDisplays.ToolTip = _lang.T("TT.ReverseExternal");
        btn_display_setings.ToolTip = _lang.T("TT.WindowsDisplaySettings");
        btn_refresh.ToolTip = _lang.T("TT.RefreshMonitors");

        chkDarkMode.ToolTip = _lang.T("TT.DarkMode");
        btn_reset.ToolTip = _lang.T("TT.Reset");
    }


    /// <summary>
    /// After profiles/layout are applied and externals are loaded, we verify:
    /// 1) ForceLeft/ForceRight state (reverse if wrong)
    /// 2) Resolutions match the INI profiles (fix-and-verify)
    /// </summary>
    private async Task VerifyDesiredStateAsync()
    {
        _log.Information("VerifyDesiredStateAsync: starting post-pipeline verification.");

        bool needsRefresh = false;

        // A force mismatch is corrected by setting the one-shot reverse flag and then re-applying
        // the INI layout, which reads that flag.
        if (NeedsForceCorrectionNow())
        {
            _log.Information("VerifyDesiredStateAsync: ForceLeft/Right mismatch detected -> correcting.");
            _reverseOneShotRequested = true;
            // ConfigureAwait(true) keeps each continuation on the captured UI context, where the
            // later steps then run.
            await ApplyLayoutFromIniAsync(null).ConfigureAwait(true);
            needsRefresh = true;
        }
        else
        {
            _log.Information("VerifyDesiredStateAsync: ForceLeft/Right OK.");
        }

        // A new applier is built on the same INI file; both verify and apply work on the current
        // external monitor list.
        var applier = new MivoTec.Display.MonitorProfileApplier(IniFile);

        if (!applier.VerifyProfiles(externalMonitors))
        {
            _log.Information("VerifyDesiredStateAsync: resolution mismatch detected -> correcting.");
            // The profiles are applied but not verified again here; the refresh below reloads the
            // resulting state.
            applier.ApplyProfiles(externalMonitors);
            needsRefresh = true;
        }
        else
        {
            _log.Information("VerifyDesiredStateAsync: resolution OK.");
        }

        // Both corrections share one refresh, delayed by 500 ms; when nothing was corrected,
        // nothing is reloaded.
        if (needsRefresh)
        {
            await Task.Delay(500).ConfigureAwait(true);
            await RefreshMonitorsAsync().ConfigureAwait(true);
        }

        _log.Information("VerifyDesiredStateAsync: done.");

    }





    //Window Events
    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Only presses within the top 80 device-independent pixels, the title area, start a window
        // drag.
        if (e.GetPosition(this).Y <= 80)
        {
            isDragging = true;
            offset = e.GetPosition(this);
            // Capturing the mouse keeps move and release events coming to this window even when
            // the pointer leaves it.
            CaptureMouse();
        }
    }
    private void Window_MouseMove(object sender, MouseEventArgs e)
    {
        if (isDragging)
        {
            var pos = e.GetPosition(this);
            // Example: pressed at (100,40), pointer now at (112,35), so the window moves 12 right
            // and 5 up. After the move, the pointer is back at the offset relative to the window,
            // so each event adds only the new movement.
            var dx = pos.X - offset.X;
            var dy = pos.Y - offset.Y;
            this.Left += dx;
            this.Top += dy;
        }
    }


    /// <summary>
    /// One release handler ends both kinds of drag: the window drag ends first, then a flagged
    /// slider drag applies and saves the settings.
    /// </summary>
    private async void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Drag handling (title bar window dragging)
        if (isDragging)
        {
            isDragging = false;
            ReleaseMouseCapture();
        }

        // Slider dragging (brightness/contrast)
        if (isDraggingSlider)
        {
            // The flag is cleared before awaiting, so a second release during the save does not
            // start another apply.
            isDraggingSlider = false;

            _log.Information("Mouse released after slider drag -> apply settings");
            await ApplyAndSaveSettingsAsync();
        }
    }


    private async void btn_reset_Click(object sender, RoutedEventArgs e)
    {
        _log.Information("Factory reset button clicked");
        

        var title = _lang.T("UI.FactoryReset.Title");
        var message = _lang.T("UI.FactoryReset.Message");

        var dialog = new MessageBoxYesNo();
        // The dialog's heading is txtb_confirm. Its own Loaded handler, added first and so run
        // first, puts a generic text there; this one then puts the reset title over it.
        dialog.Loaded += (_, _) => dialog.txtb_confirm.Text = title;
        dialog.SetMessage(message);

        var confirm = dialog.ShowDialog();
        // Only an explicit Yes (true) continues; No or closing the dialog (false or null) cancels
        // the reset.
        if (confirm != true)
        {
            _log.Information("User cancelled factory reset");
            return;
        }

        try
        {
            // 1) Write INI safely
            await _iniSemaphore.WaitAsync();
            try
            {
                var iniDir = MivoTecPaths.IniFolder;
                var fwDir = MivoTecPaths.FirmwareFolder;

                // Ensure directories exist
                if (!Directory.Exists(iniDir)) { Directory.CreateDirectory(iniDir); _log.Debug("Created ini directory {Dir}", iniDir); }
                if (!Directory.Exists(fwDir)) { Directory.CreateDirectory(fwDir); _log.Debug("Created firmware directory {Dir}", fwDir); }

                // The reset targets the fixed file name inside the INI folder and replaces the
                // whole file with the template.
                var iniFile = Path.Combine(iniDir, "mivotec.ini");

                // overwrite file with defaults template
                File.WriteAllText(iniFile, GetDefaultIniContent());
                _log.Information("Factory reset: INI overwritten with defaults at {Path}", iniFile);
                try
                {
                    var serialLeft = Path.Combine(iniDir, "serials-left.txt");
                    var serialRight = Path.Combine(iniDir, "serials-right.txt");

                    // The serial lists are emptied, not deleted, and only when they already exist;
                    // a failure here is logged and the reset goes on.
                    if (File.Exists(serialLeft))
                        File.WriteAllText(serialLeft, string.Empty);

                    if (File.Exists(serialRight))
                        File.WriteAllText(serialRight, string.Empty);

                    _log.Information("Factory reset: serial files cleared (if present)");
                }
                catch (Exception ex)
                {
                    _log.Warning(ex, "Factory reset: could not clear serial files (continuing)");
                }
            }
            finally
            {
                _iniSemaphore.Release();
            }

            // 2) Apply the new INI as startup does: language filled in, theme, language, layout
            // controls, then the displays (extend, profiles, layout, primary, brightness/contrast).
            // Unsaved slider moves are dropped so the defaults reach the monitors.
            _log.Information("Factory reset completed; applying defaults from INI...");
            EnsureLanguageInIni();
            ApplyThemeFromEffectiveMode();
            SetDarkModeUiStateByWindowsOverride();
            await ApplyLanguageFromIniAsync();
            ApplyLayoutPresetToUi(await ReadLayoutFromIniAsync());
            _sliderDirty = false;
            await ReinitializeDisplaysAsync();
            UpdateStatusKey("Status.Ready");

        }
        catch (Exception ex)
        {
            _log.Error(ex, "Factory reset flow failed");
            // The exception is rethrown after logging; from an async void handler it surfaces on
            // the UI dispatcher.
            throw;
        }
    }

  
    private async void btn_close_Click(object sender, RoutedEventArgs e)
    {
        _log.Information("Close button clicked");
        // The save prompt appears only when the sliders changed and the window is not in engine
        // mode; the dirty flag is cleared in every case before Close.
        if (_sliderDirty && !_engineMode)
            await PromptSaveOnCloseAsync();
        _sliderDirty = false;

        Close();
    }
    private void btn_minimize_Click(object sender, RoutedEventArgs e)
    {
        _log.Information("Minimize button clicked");
        WindowState = WindowState.Minimized;
    }

    private async void btn_mon1upgrade_Click(object sender, RoutedEventArgs e)
    {
        _log.Information("[FW] btn_mon1upgrade_Click fired");

        // Both upgrade buttons use the same confirmation and differ only in the index passed on: 0
        // for the first external monitor, 1 for the second.
        if (!ConfirmUpgradeWithCustomMessage())
        {
            _log.Information("[FW] Monitor 1 upgrade cancelled by user");
            return;
        }

        await RunFirmwareUpgradeForMonitorAsync(monitorIndex: 0, sourceButton: btn_mon1upgrade);
    }



    private async void btn_mon2upgrade_Click(object sender, RoutedEventArgs e)
    {
        _log.Information("[FW] btn_mon2upgrade_Click fired");

        if (!ConfirmUpgradeWithCustomMessage())
        {
            _log.Information("[FW] Monitor 2 upgrade cancelled by user");
            return;
        }

        await RunFirmwareUpgradeForMonitorAsync(monitorIndex: 1, sourceButton: btn_mon2upgrade);
    }

    private async void btn_reverseDisplays_Click(object sender, RoutedEventArgs e)
    {
        // Press BUSY only for the actual commit work (IO + apply + live refresh).
        _log.Information("[OK] clicked -> commit layout (async)");

        try
        {
            // The busy scope is disposed asynchronously when the try block exits, including the
            // early return after the apply and the exception path.
            await using var _busy = EnterBusy();

            UpdateStatusKey("Status.SavingLayout");
            await SaveLayoutToIniAsync();

            // An apply that runs replaces this status at once with its own result; it stays when
            // the apply is skipped (Deduplicate=No, another apply running). Only a changed layout
            // goes on to the refresh and the success status below.
            UpdateStatusKey("Status.LayoutApplyFailed");
            // Set right before the apply, which uses it up even when it is skipped.
            _reverseOneShotRequested = true;
            if (!await ApplyLayoutFromIniAsync(null)) return;

            // Flush WPF layout + queued UI work *now* so InfoOverlay anchors to post-commit positions
            await Dispatcher.InvokeAsync(() => { }, DispatcherPriority.ApplicationIdle);
            // The empty ApplicationIdle invocation completes only after the dispatcher has run the
            // higher-priority work already queued, such as layout and render; the 250 ms wait adds
            // further margin before the reload.
            await Task.Delay(250);


            UpdateStatusKey("Status.RefreshingUi");
            await LoadDisplaysAsync();

            // The layout is marked clean only after the reload succeeds; a thrown exception leaves
            // it dirty.
            _layoutDirty = false;
            UpdateStatusKey("Status.LayoutAppliedSuccessfully");
        }
        catch (Exception ex)
        {
            _log.Error(ex, "[OK] commit/apply failed");
            UpdateStatusKey("Status.FailedToApplyLayout");
        }
    }

  

    private void btn_display_setings_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            _log.Information("Opening Windows display settings (ms-settings:display)");
            // The settings page is opened through explorer.exe; a failure is logged and shown as a
            // message with a fixed code.
            System.Diagnostics.Process.Start("explorer.exe", "ms-settings:display");
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Failed to open Windows Display Settings");
            MessageBoxOK.Show("Error opening Display Settings. Code 4381.");
        }
    }

    private async void btn_refresh_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // A manual refresh is refused while initialization or a layout apply is running, and a
            // busy status is shown instead.
            if (_isInitializing || _isApplyingLayout)
            {
                UpdateStatusKey("Status.BusyInitializing");
                return;
            }

            await using var _busy = EnterBusy();

            // Manual refresh: do it directly (don’t go through the debounce scheduler)
            await LoadDisplaysAsync();

            UpdateStatusKey("Status.UiRefreshed");
        }
        catch (Exception ex)
        {
            _log.Error(ex, "[Refresh] UI refresh failed.");
            MessageBoxOK.Show("Error refreshing UI:\nCode 4759");
        }
    }


    private async Task RunFirmwareUpgradeForMonitorAsync(int monitorIndex, Button sourceButton)
    {
        _log.Information("[FW] RunFirmwareUpgradeForMonitorAsync ENTER idx={Idx}, extCount={Count}",
            monitorIndex, externalMonitors?.Count ?? -1);

        try
        {
            // The button is disabled and hidden for the whole upgrade; Hidden keeps its layout
            // space.
            sourceButton.IsEnabled = false;
            sourceButton.Visibility = Visibility.Hidden;

            _log.Information("[FW] Calling RunUpgradeAsync...");
            // No cancellation token is passed, so the upgrade runs until it completes; the
            // returned flag is only logged.
            var ran = await _fwUpdater.RunUpgradeAsync(
                externalMonitors,
                monitorIndex,
                _monitorMapper,
                _log,
                CancellationToken.None);

            _log.Information("[FW] RunUpgradeAsync returned ran={Ran}", ran);

            // After an 800 ms pause, the monitor list and then the firmware button states are
            // reloaded; on failure only the buttons are updated.
            await Task.Delay(800);
            await RefreshMonitorsAsync();
            await UpdateFirmwareButtonsAsync();

        }
        catch (Exception ex)
        {
            _log.Error(ex, "[FW] Upgrade failed idx={Idx}", monitorIndex);
            await UpdateFirmwareButtonsAsync();

        }
        finally
        {
            // finally enables the button again but leaves its Visibility as set above or by
            // UpdateFirmwareButtonsAsync.
            sourceButton.IsEnabled = true;
            _log.Information("[FW] RunFirmwareUpgradeForMonitorAsync EXIT idx={Idx}", monitorIndex);
        }
    }



    /// <summary>
    /// Fires when a slider thumb drag ends, and applies and saves the settings at once.
    /// </summary>
    private async void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
        _log.Information("Slider drag completed -> apply settings");
        await ApplyAndSaveSettingsAsync();
    }

   
    /// <summary>
    /// Collapses runs of spaces into single spaces and trims the result; only the space character
    /// splits, so tabs stay inside tokens. Example: "  Alpha   Beta  Gamma " becomes "Alpha Beta
    /// Gamma", and null or blank input gives "".
    /// </summary>
    private static string NormalizeKey(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return "";
        var parts = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        return string.Join(" ", parts).Trim();
       
    }

    /// <summary>
    /// Example: "  Alpha   Beta  Gamma" gives "Alpha Beta"; a single word comes back normalized,
    /// and blank input gives "".
    /// </summary>
    private static string FirstTwoWordsNormalized(string s)
    {
        var tokens = NormalizeKey(s).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length < 2) return NormalizeKey(s);
        return tokens[0] + " " + tokens[1];
    }

    /// <summary>
    /// Same normalization as NormalizeKey, declared to take a nullable string.
    /// </summary>
    private static string NormalizeModel(string? s)
    {
        if (string.IsNullOrWhiteSpace(s)) return "";
        var parts = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        return string.Join(" ", parts).Trim();

    }

    /// <summary>
    /// Two-word prefix built on NormalizeModel, with the same results as FirstTwoWordsNormalized.
    /// </summary>
    private static string FirstTwoWords(string s)
    {
        var tokens = NormalizeModel(s).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length < 2) return NormalizeModel(s);
        return tokens[0] + " " + tokens[1];
    }
    /// <summary>
    /// The message goes to the status line first, then a modal box blocks until it is dismissed.
    /// </summary>
    private void ShowUserError(string userMessage)
    {
        UpdateStatus(userMessage);
        new MessageBoxOK(userMessage).ShowDialog();
    }
    private void MakeFirstExternalDisplayPrimary()
    {
        // Among the external displays, the one with the lowest display number is chosen; with no
        // external display, nothing changes.
        var firstExternal = SnapshotDisplays()
            .Where(s => s.IsExternal)
            .OrderBy(s => ExtractDisplayNumberSafe(s.DisplayName))
            .FirstOrDefault();

        if (firstExternal == null) return;

        SetPrimaryAndNormalizeDesktop(firstExternal.DisplayName);
    }

    /// <summary>
    /// Returns false both when the display is already primary and when the topology change does not
    /// report Applied, so the two cases give the same result.
    /// </summary>
    private bool SetPrimaryAndNormalizeDesktop(string deviceName)
    {
        // Skip if already primary
        var currentPrimary = SnapshotDisplays().FirstOrDefault(s => s.IsPrimary)?.DisplayName;
        // Display names are compared with case ignored; when no display is primary, currentPrimary
        // is null and the change is attempted.
        if (string.Equals(currentPrimary, deviceName, StringComparison.OrdinalIgnoreCase))
        {
            _log.Information("SetPrimaryMonitor: {Display} is already primary, skipping", deviceName);
            return false;
        }

        // Any ChangeResult other than Applied counts as a failure.
        var ok = MivoTec.Core.Hardware.DisplayTopology.SetPrimary(deviceName) == MivoTec.Core.Hardware.ChangeResult.Applied;
        _log.Information("Set primary display to {Device} result: {Ok}", deviceName, ok);
        return ok;
    }
}
