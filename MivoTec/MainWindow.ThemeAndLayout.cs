using IniParser;
using IniParser.Model;
using MivoTec.Core.Configuration;
using MivoTec.Helpers;
using Microsoft.Win32;
using Serilog;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using WindowsDisplayAPI;
using WpfScreenHelper;
using WpfApp = System.Windows.Application;
using Timer = System.Timers.Timer;


namespace MivoTec;

public partial class MainWindow : Window
{
    /// <summary>
    /// Only the literal value "No", in any letter case, hides an element. Any other value,
    /// including an empty one, keeps it shown.
    /// </summary>
    private void LoadUiShowSettingsFromIni(IniParser.Model.IniData data)
    {
        // Defaults when keys missing
        _showSerial = true;
        // All three flags start as true, so a missing Show section or key leaves that element
        // visible.
        _showDS = true;
        _showReset = true;

        if (data.Sections.ContainsSection("Show") && data["Show"].ContainsKey("Serial"))
            _showSerial = !string.Equals(data["Show"]["Serial"], "No", StringComparison.OrdinalIgnoreCase);

        if (data.Sections.ContainsSection("Show") && data["Show"].ContainsKey("DisplaySettings"))
            _showDS = !string.Equals(data["Show"]["DisplaySettings"], "No", StringComparison.OrdinalIgnoreCase);

        if (data.Sections.ContainsSection("Show") && data["Show"].ContainsKey("Reset"))
            _showReset = !string.Equals(data["Show"]["Reset"], "No", StringComparison.OrdinalIgnoreCase);
    }


    /// <summary>
    /// Hidden is used rather than Collapsed, so a hidden control still keeps its space and the
    /// window layout does not shift.
    /// </summary>
    private void ApplyUiShowSettings()
    {
        var vSerial = _showSerial ? Visibility.Visible : Visibility.Hidden;
        Monitor1Serial.Visibility = vSerial;
        Monitor2Serial.Visibility = vSerial;

        var vDS = _showDS ? Visibility.Visible : Visibility.Hidden;
        btn_display_setings.Visibility = vDS;
        lbl_wds.Visibility = vDS;
        _log.Information("DisplaySettings visibility applied: {Value}", _showDS);

        // Reset
        var vReset = _showReset ? Visibility.Visible : Visibility.Hidden;
        btn_reset.Visibility = vReset;
        _log.Information("Reset visibility applied: {Value}", _showReset);
    }

    /// <summary>
    /// A missing or unreadable INI file makes ReadFile throw. The error is logged and the file is
    /// left as it is.
    /// </summary>
    private void EnsureThemeModeInIni()
    {
        try
        {
            var parser = new FileIniDataParser();
            var data = parser.ReadFile(IniFile);

            if (!data.Sections.ContainsSection("Settings"))
                data.Sections.AddSection("Settings");

            var raw = data["Settings"].ContainsKey("Mode") ? data["Settings"]["Mode"] : null;
            var normalized = NormalizeMode(raw);

            // Mode is written only when it is missing or blank. NormalizeMode maps any other text
            // to BRIGHT or DARK.
            if (string.IsNullOrWhiteSpace(raw) || !IsValidMode(normalized))
            {
                // The INI stores the mixed-case form "Bright"/"Dark", while NormalizeMode returns
                // upper case.
                data["Settings"]["Mode"] = "Bright"; // default + canonical
                parser.WriteFile(IniFile, data);
                _log.Information("Theme Mode missing/invalid in INI -> set to 'Bright'");
            }
        }
        catch (Exception)
        {
            _log.Error($"EnsureThemeModeInIni failed");
        }

    }

    private static string NormalizeMode(string? raw)
    {
        // Null becomes "BRIGHT" and surrounding spaces are trimmed. For example, " dark" gives
        // "DARK", and "blue" gives "BRIGHT".
        var v = (raw ?? "Bright").Trim().ToUpperInvariant();
        return v switch
        {
            "DARK" => "DARK",
            "BRIGHT" => "BRIGHT",
            _ => "BRIGHT"   // default fallback
        };
    }

    // Valid if it maps to one of the canonical options
    private static bool IsValidMode(string m) => m is "BRIGHT" or "DARK";

    private void ApplyThemeFromIni()
    {
        try
        {
            var parser = new FileIniDataParser();
            var data = parser.ReadFile(IniFile);
            var mode = data["Settings"].ContainsKey("Mode") ? data["Settings"]["Mode"] : "Bright";

            var themeUri = string.Equals(mode, "Dark", StringComparison.OrdinalIgnoreCase)
                ? "Styles/Themes/DarkColors.xaml"
                : "Styles/Themes/BrightColors.xaml";

            // Remove any prior theme dictionaries
            var merged = WpfApp.Current.Resources.MergedDictionaries;
            // The loop walks backwards so that RemoveAt does not shift entries that have not been
            // visited yet.
            for (int i = merged.Count - 1; i >= 0; i--)
            {
                var src = merged[i].Source?.ToString() ?? string.Empty;
                // Any source ending in "Colors.xaml" already covers the other two patterns. Every
                // such dictionary is removed, so only one theme stays merged.
                if (src.EndsWith("Colors.xaml", StringComparison.OrdinalIgnoreCase) ||
                    src.EndsWith("DarkColors.xaml", StringComparison.OrdinalIgnoreCase) ||
                    src.EndsWith("BrightColors.xaml", StringComparison.OrdinalIgnoreCase))
                    merged.RemoveAt(i);
            }

            // Add new theme
            merged.Add(new ResourceDictionary { Source = new Uri(themeUri, UriKind.Relative) });

        }
        catch (System.Exception)
        {
            _log.Warning("ApplyThemeFromIni failed: Code 980");
        }
    }

    private static bool IsWindowsAppModeLight()
    {
        using var key = Registry.CurrentUser.OpenSubKey(
            @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");

        var v = key?.GetValue("AppsUseLightTheme");
        // In AppsUseLightTheme, 0 means dark. A missing key, a missing value or a non-int value
        // counts as light.
        return v is not int i || i != 0; // default to light if missing
    }

    /// <summary>
    /// Only "Yes", in any letter case, enables the Windows override. A missing section, a missing
    /// key or any read error counts as No.
    /// </summary>
    private static bool IniWindowsModeIsYes(string iniPath)
    {
        string raw = "";
        try
        {
            var parser = new IniParser.FileIniDataParser();
            var data = parser.ReadFile(iniPath);
            if (!data.Sections.ContainsSection("Settings"))
                return false; // missing -> default No
            raw = data["Settings"].ContainsKey("WindowsMode")
                ? data["Settings"]["WindowsMode"]
                : "No";
        }
        catch { /* ignore -> treat as No */ }

        return string.Equals(raw, "Yes", StringComparison.OrdinalIgnoreCase);
    }


    /// <summary>
    /// Returns exactly "Bright" or "Dark". Callers compare the result with ==, so this casing must
    /// stay.
    /// </summary>
    private string GetEffectiveMode()
    {
        // 1) If INI demands Windows override, follow Windows light/dark into the Bright/Dark buckets
        if (IniWindowsModeIsYes(IniFile))
        {
            // With the override on, the Mode key in the INI is not consulted at all.
            bool isLight = IsWindowsAppModeLight();
            // Map: Light -> Bright, Dark -> Dark
            return isLight ? "Bright" : "Dark";
        }

        // 2) Otherwise respect the "Mode" key from INI
        string mode = "";
        try
        {
            var parser = new FileIniDataParser();
            IniData data = parser.ReadFile(IniFile);
            mode = data["Settings"].ContainsKey("Mode")
                ? (data["Settings"]["Mode"] ?? "Bright")
                : "Bright";
        }
        catch { /* default below */ }

        return string.Equals(mode, "Dark", StringComparison.OrdinalIgnoreCase)
            ? "Dark"
            : "Bright";
    }


    private void ApplyThemeFromEffectiveMode()
    {
        var mode = GetEffectiveMode();

        try
        {
            var merged = WpfApp.Current.Resources.MergedDictionaries;

            // purge both static or previous theme file
            for (int i = merged.Count - 1; i >= 0; i--)
            {
                var src = merged[i].Source?.ToString() ?? string.Empty;
                if (src.EndsWith("Colors.xaml", StringComparison.OrdinalIgnoreCase) ||
                    src.EndsWith("BrightColors.xaml", StringComparison.OrdinalIgnoreCase) ||
                    src.EndsWith("DarkColors.xaml", StringComparison.OrdinalIgnoreCase))
                    merged.RemoveAt(i);
            }

            // set new style
            var themeUri = mode == "Dark" ? "Styles/Themes/DarkColors.xaml"
                                          : "Styles/Themes/BrightColors.xaml";
            merged.Add(new ResourceDictionary { Source = new Uri(themeUri, UriKind.Relative) });

            // update chkDarkMode without trigger Checked/Unchecked
            chkDarkMode.Checked -= chkDarkMode_Checked;
            // The handlers are detached around the IsChecked change. Otherwise the handlers would
            // write Mode to the INI and call this method again, overwriting Mode while the theme
            // follows Windows.
            chkDarkMode.Unchecked -= chkDarkMode_Unchecked;
            chkDarkMode.IsChecked = (mode == "Dark");
            chkDarkMode.Checked += chkDarkMode_Checked;
            chkDarkMode.Unchecked += chkDarkMode_Unchecked;

            // refresh visual elements
            this.InvalidateVisual();
            // Re-colors the external tiles and numbers after the new color dictionary has been
            // merged.
            UpdateExternalTileColors();
            UpdateExternalNumberColors();
        }
        catch (Exception ex)
        {
            _log.Error(ex, "ApplyThemeFromEffectiveMode failed");
        }
    }

    private void chkDarkMode_Checked(object sender, RoutedEventArgs e)
    {
        // While Windows mode is on, a click is not saved. The checkbox is hidden and disabled
        // instead.
        if (IniWindowsModeIsYes(IniFile)) { SetDarkModeUiStateByWindowsOverride(); return; }
        WriteIniMode("Dark");
        ApplyThemeFromEffectiveMode();
    }

    private void chkDarkMode_Unchecked(object sender, RoutedEventArgs e)
    {
        if (IniWindowsModeIsYes(IniFile)) { SetDarkModeUiStateByWindowsOverride(); return; }
        WriteIniMode("Bright");
        ApplyThemeFromEffectiveMode();
    }

    private void SetDarkModeUiStateByWindowsOverride()
    {
        bool windowsOverride = IniWindowsModeIsYes(IniFile);
        chkDarkMode.Visibility = windowsOverride ? Visibility.Collapsed : Visibility.Visible;
        chkDarkMode.IsEnabled = !windowsOverride;
        chkDarkMode.ToolTip = null;
    }

    private string LoadUpgradeMessageOrDefault()
    {
        string languageCode = ReadLanguageFromIniOrDefault("EN");
        // DK, SE and NO are passed through unchanged as file suffixes, for example
        // "message.dk.txt". Any code not listed falls back to "en".
        string code = languageCode switch
        {
            "EN" => "en",
            "NL" => "nl",
            "DE" => "de",
            "FR" => "fr",
            "ES" => "es",
            "IT" => "it",
            "DK" => "dk",
            "SE" => "se",
            "NO" => "no",
            _ => "en"
        };

        // Candidates are tried in order. A missing, empty or whitespace-only file, or a read
        // error, moves on to the next one. File.Exists is false for a directory, so the second
        // entry is read only when MessageDir names a file.
        string[] files =
        {
            System.IO.Path.Combine(MessageDir, $"message.{code}.txt"),
            MessageDir
        };

        foreach (var f in files)
        {
            try
            {
                if (!System.IO.File.Exists(f))
                    continue;

                var text = System.IO.File.ReadAllText(f);
                if (!string.IsNullOrWhiteSpace(text))
                {
                    return text.Trim();
                }
            }
            catch (Exception ex)
            {
                _log.Warning(ex, "Failed to read upgrade message file: {Path}", f);
            }
        }

        // fallback to embedded language resources, then to hardcoded English
        var embedded = _lang?.T("UI.FirmwareUpgradeConfirm");
        // The text comes from language resources when no file gave any. If those are empty too,
        // the fixed English sentence is used.
        if (!string.IsNullOrWhiteSpace(embedded)) return embedded.Trim();

        return "Do you want to continue with the firmware upgrade?";
    }

    private string ReadLanguageFromIniOrDefault(string fallback)
    {
        try
        {
            if (!File.Exists(IniFile)) return fallback;

            var p = new IniParser.FileIniDataParser();
            var data = p.ReadFile(IniFile);

            // The value is upper-cased so that "nl" and "NL" select the same message file.
            var raw = data["Settings"]?["Language"]?.Trim();
            if (string.IsNullOrWhiteSpace(raw)) return fallback;

            // Normalize like "EN" / "NL"
            return raw.ToUpperInvariant();
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Failed to read Language from mivotec.ini");
            return fallback;
        }
    }

    private bool ConfirmUpgradeWithCustomMessage()
    {
        var text = LoadUpgradeMessageOrDefault();

        var dlg = new MessageDialogBox(text)
        {
            Owner = this,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        // ShowDialog blocks until the dialog closes. The answer is read from IsConfirmed, not from
        // the dialog result.
        dlg.ShowDialog();
        return dlg.IsConfirmed;
    }

    private void HookWindowsThemeChange()
    {
        // The hook needs the window's HwndSource. If none exists yet, no hook is added.
        var src = (HwndSource)PresentationSource.FromVisual(this);
        src?.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
        {
            const int WM_SETTINGCHANGE = 0x001A;

            if (msg != WM_SETTINGCHANGE) { handled = false; return IntPtr.Zero; }

            // Debug who sent WM_SETTINGCHANGE
            string? payload = null;
            // For WM_SETTINGCHANGE, lParam may be null or may point to a UTF-16 area name such as
            // "ImmersiveColorSet".
            if (lParam != IntPtr.Zero)
            {
                try { payload = Marshal.PtrToStringUni(lParam); } catch { }
            }

            // Only react when IniWindowsMode == Yes
            if (IniWindowsModeIsYes(IniFile))
            {
                // Optional: identify relevant payload
                bool looksRelevant =
                    (payload is null) ||
                    string.Equals(payload, "ImmersiveColorSet", StringComparison.OrdinalIgnoreCase)
                    || payload!.IndexOf("WindowsThemeMode", StringComparison.OrdinalIgnoreCase) >= 0;


                // The theme is applied later at Background priority rather than inside the message
                // hook.
                Dispatcher.BeginInvoke(new Action(ApplyThemeFromEffectiveMode),
                                       DispatcherPriority.Background);
            }
            else
            {
                _log.Information("[THEME] WM_SETTINGCHANLED ignored (WindowsMode != Yes)");
            }

            // The message is never marked handled, so other hooks and WPF still receive it.
            handled = false;
            return IntPtr.Zero;
        });
    }

    private void WriteIniMode(string mode)
    {
        try
        {
            var parser = new FileIniDataParser();
            var data = parser.ReadFile(IniFile);

            if (!data.Sections.ContainsSection("Settings"))
                data.Sections.AddSection("Settings");

            // Normalisatie van evt. oude webwaarden
            var nm = NormalizeMode(mode);                    // doet raw->BRIGHT/DARK
            if (!IsValidMode(nm)) nm = "BRIGHT";             // default

            // Whatever the input, only "Dark" or "Bright" is stored.
            var modeToWrite = nm == "DARK" ? "Dark" : "Bright";

            data["Settings"]["Mode"] = modeToWrite;

            // Forceert format "Mode = Dark" / "Mode = Bright"
            parser.WriteFile(IniFile, data);

            _log.Information("Theme mode written to INI: {Mode}", modeToWrite);
        }
        catch (Exception ex)
        {
            _log.Error(ex, "WriteIniMode failed");
        }
    }

    private void InitializeThemeCheckboxFromIni()
    {
        try
        {
            var parser = new FileIniDataParser();
            var data = parser.ReadFile(IniFile);

            var mode = data["Settings"].ContainsKey("Mode")
                ? data["Settings"]["Mode"]
                : "Bright";

            chkDarkMode.IsChecked = string.Equals(mode, "Dark", StringComparison.OrdinalIgnoreCase);
            _log.Debug("DarkMode checkbox initialized from INI: raw='{Raw}', checked={Checked}", mode, chkDarkMode.IsChecked);
        }
        catch (Exception)
        {
            _log.Error($"InitializeThemeCheckboxFromIni failed");
            chkDarkMode.IsChecked = false;
        }
    }

    private async Task<LayoutSettings> ReadLayoutFromIniAsync()
    {
        IniData iniData;

        // The defaults below are added only to this in-memory copy and are not written back.
        iniData = await IniStore.ReadAsync(IniFile).ConfigureAwait(false);
        var vAlignRaw = (iniData["Layout"]?["VerticalAlign"] ?? "").Trim();

        // ensure defaults
        EnsureLayoutDefaults(iniData);
        EnsureChangeDefaults(iniData);

        // An unknown or empty Preset falls back to LMM.
        var presetRaw = (iniData["Layout"]["Preset"] ?? "LMM").Trim().ToUpperInvariant();
        var preset = presetRaw switch
        {
            "MLM" => LayoutPreset.MLM,
            "MML" => LayoutPreset.MML,
            "FREE" => LayoutPreset.FREE,
            _ => LayoutPreset.LMM
        };

        // read vertical align; keep backwards-compat with AlignBottom
        var vAlign = VerticalAlignMode.Top;
        // VerticalAlign is read before EnsureLayoutDefaults adds it, so AlignBottom applies when the
        // key is missing or blank. "MIDDLE" is accepted as an alias for Center.
        if (!string.IsNullOrWhiteSpace(vAlignRaw))
        {
            vAlign = vAlignRaw.ToUpperInvariant() switch
            {
                "BOTTOM" => VerticalAlignMode.Bottom,
                "CENTER" => VerticalAlignMode.Center,
                "MIDDLE" => VerticalAlignMode.Center,
                _ => VerticalAlignMode.Top
            };
        }
        else
        {
            // legacy fallback
            bool alignBottom = string.Equals(iniData["Layout"]?["AlignBottom"], "Yes", StringComparison.OrdinalIgnoreCase);
            vAlign = alignBottom ? VerticalAlignMode.Bottom : VerticalAlignMode.Top;
        }

        return new LayoutSettings(preset, vAlign);
    }

    private void EnsureLayoutDefaults(IniData data)
    {
        if (!data.Sections.ContainsSection("Layout"))
            data.Sections.AddSection("Layout");

        if (!data["Layout"].ContainsKey("Preset"))
            data["Layout"]["Preset"] = "LMM";

        if (!data["Layout"].ContainsKey("VerticalAlign"))
            data["Layout"]["VerticalAlign"] = "Top";
    }

    private void EnsureChangeDefaults(IniData data)
    {
        if (!data.Sections.ContainsSection("Change"))
            data.Sections.AddSection("Change");

        if (!data["Change"].ContainsKey("OnPower"))
            data["Change"]["OnPower"] = "Yes";

        if (!data["Change"].ContainsKey("OnDisplay"))
            data["Change"]["OnDisplay"] = "No";
    }

    private async Task SaveLayoutToIniAsync()
    {
        // If no radio button is checked, the preset is saved as FREE.
        var preset = rbLayout_LMM.IsChecked == true ? "LMM"
                   : rbLayout_MLM.IsChecked == true ? "MLM"
                   : rbLayout_MML.IsChecked == true ? "MML"
                   : "FREE";

        var vAlign = GetVerticalAlignModeFromUi();

        var p = new IniParser.FileIniDataParser();
        var data = p.ReadFile(IniFile);

        var wasAutoOnDisplay = string.Equals(data["Change"]?["OnDisplay"], "Yes", StringComparison.OrdinalIgnoreCase);

        await IniStore.UpdateAsync(IniFile, d =>
        {
            EnsureLayoutDefaults(d);
            d["Layout"]["Preset"] = preset;
            // The enum name is stored, for example "Bottom". ReadLayoutFromIniAsync parses it back
            // without regard to letter case.
            d["Layout"]["VerticalAlign"] = vAlign.ToString();
        });
    }
    /// <summary>
    /// Returns on the first DisplaySettingsChanged or after settleMs, whichever comes first, and
    /// then waits a further 150 ms. For example, settleMs = 3000 with no event takes about 3150 ms.
    /// </summary>
    private async Task WaitForDisplaySettleAsync(int settleMs, CancellationToken ct = default)
    {
        // Listen for an actual display configuration change; otherwise just wait settleMs.
        var tcsChanged = new TaskCompletionSource();

        EventHandler handler = (_, __) =>
        {
            // TrySetResult lets repeated change events arrive without throwing.
            try { tcsChanged.TrySetResult(); } catch { }
        };

        Microsoft.Win32.SystemEvents.DisplaySettingsChanged += handler;

        try
        {
            var delayTask = Task.Delay(settleMs, ct);
            // A cancelled delay does not throw here, because WhenAny does not throw. The following
            // Delay(150, ct) then throws OperationCanceledException.
            await Task.WhenAny(tcsChanged.Task, delayTask);

            // Small padding so topology fully stabilizes
            await Task.Delay(150, ct);
        }
        finally
        {
            // SystemEvents is static and keeps every subscribed handler, so the handler is removed
            // on every exit path.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= handler;
        }
    }


    private async Task<bool> ApplyLayoutFromIniAsync(Action<string>? onProgress = null)
    {
        // One-shot reverse intent captured here and cleared before anything else, so the call it
        // was set for uses it up even when that call is skipped below, and a pass that throws
        // still does not repeat the reverse wait.
        bool reverseOneShot = _reverseOneShotRequested;
        _reverseOneShotRequested = false;

        // Read layout settings from INI (single source of truth)
        // 1) Check if INI allows deduplication at all
        var parserCheck = new IniParser.FileIniDataParser();
        var dataCheck   = parserCheck.ReadFile(IniFile);

        var dedupe = dataCheck["Settings"]?["Deduplicate"];
        // Only "No" disables the method. A missing key lets the layout run.
        if (string.Equals(dedupe, "No", StringComparison.OrdinalIgnoreCase))
        {
            _log.Information("Deduplicate=No -> skipping ApplyLayoutFromIniAsync.");
            return false;
        }

        // Ignore auto-triggers briefly after manual Reverse (and while applying layout)
        if (DateTime.UtcNow < _suppressAutoApplyUntilUtc) return false;

        // Re-entrancy guard. The flag is set and cleared on the UI thread because the awaits
        // resume there through ConfigureAwait(true).
        if (_isApplyingLayout) return false;
        _isApplyingLayout = true;


        bool scheduleForceCorrection = false;
        bool layoutChanged = false;
        try
        {
            UpdateStatusKey("Status.CheckingCurrentLayout");

            // On a snapshot of the screens (CPU + waiting, desktop unfrozen)
            var (noDisplays, layout, current, laptop, m1, m2, primarySnap, desired) =
    await Task.Run(async () =>
    {
        // 🔹 RE-TOPOLOGY: optional settle after plug/unplug so we read a stable multi-display state
        if (reverseOneShot)
        {
            // Wait until the OS actually has ≥3 usable displays (laptop + 2 externals)
            const int settleMs = 12000;
            var sw = Stopwatch.StartNew();
            // The loop polls every 200 ms for at most 12000 ms until one laptop screen and at
            // least two externals are present. On timeout it continues with whatever screens
            // exist.
            while (sw.ElapsedMilliseconds < settleMs)
            {
                var tempScreens = GetScreensSnapshot();
                bool haveLaptopTemp = tempScreens.Any(s => !s.IsExternal);
                int extCountTemp = tempScreens.Count(s => s.IsExternal);
                if (haveLaptopTemp && extCountTemp >= 2)
                    break;

                try { await Task.Delay(200); } catch { }
            }
        }

        var screensInner = GetScreensSnapshot();

        // derive snapshot
        var laptopInner  = screensInner.FirstOrDefault(s => !s.IsExternal);
        // m1 is the leftmost external by X and m2 the next one. Either is null when fewer
        // externals exist.
        var m1sInner     = screensInner.Where(s => s.IsExternal).OrderBy(s => s.X).FirstOrDefault();
        var m2sInner     = screensInner.Where(s => s.IsExternal).OrderBy(s => s.X).ElementAtOrDefault(1);

        var lsInner = await ReadLayoutFromIniAsync();

        var primarySnapInner = GetPrimarySnap(screensInner);

        // ForceLeft/ForceRight may want the two externals on the other sides. The calculation
        // below swaps them when that or a requested reverse sets the one-shot flag, and clears it.
        bool reverseByForce = false;
        try
        {
            onProgress?.Invoke("Startup.Step4b");
            var ini = new IniParser.FileIniDataParser().ReadFile(IniFile);
            // Force rules are checked only when two externals exist.
            if (m1sInner != null && m2sInner != null && ShouldReverseByForceRules(ini, m1sInner, m2sInner))
            {
                _log.Information("ForceLeft/ForceRight -> requesting one-shot reverse.");
                reverseByForce = true;
            }
        }
        catch (Exception ex)
        {
            // A failure here leaves reverseByForce false, and the layout is still built.
            _log.Warning(ex, "ForceLeft/ForceRight evaluation failed (ignored).");
        }
        _reverseExternalOneShot = reverseOneShot || reverseByForce;

        onProgress?.Invoke("Startup.Step4c");
        var desiredInner = CalculateLayoutByFormula(lsInner, laptopInner, m1sInner, m2sInner, primarySnapInner);

        bool noDisplaysInner = NoDisplaysToApply(screensInner);

        // ✅ return as 8-tuple (NOT 7, NOT 8+)
        return (noDisplaysInner, lsInner, screensInner, laptopInner, m1sInner, m2sInner, primarySnapInner, desiredInner);

    }).ConfigureAwait(true);

            if (noDisplays)
            {
                _isApplyingLayout = false;
                UpdateStatusKey("Status.LayoutApplyFailed");
                return false; // Explicitly tell caller "no change / no apply"
            }

            // Q: already matching? (robust tolerance: ignores 1–2px jitter from DPI rounding)
            if (desired.All(d => current.Any(c =>
                    string.Equals(c.DisplayName, d.Name, StringComparison.OrdinalIgnoreCase)
                        && NearlyEqual(c.X, d.X, eps: 6)
                        && NearlyEqual(c.Y, d.Y, eps: 6))))
            {
                _log.Information("Layout already matches desired state -> skipping alignment.");
                UpdateStatusKey("Status.LayoutAppliedSuccessfully");

                // ⬇️ One-shot post-check after skipping
                if (!_postForceCorrectionAttempted && NeedsForceCorrectionNow())
                {
                    _log.Information("[LAYOUT] Post-check: mismatch detected after (skipped) alignment -> scheduling correction.");
                    // _postForceCorrectionAttempted limits the correction to one scheduled pass,
                    // so two passes cannot keep rescheduling each other.
                    _postForceCorrectionAttempted = true;
                    scheduleForceCorrection = true;
                }

                return false; // finally block will reset flag
            }

            // APPLY: set X/Y for *all* targets in ONE batch (this prevents SwapTwoMonitors on MML)
            UpdateStatusKey("Status.ApplyingLayout");

            onProgress?.Invoke("Startup.Step4d"); // "Applying new layout"
            // All positions are staged and then committed once, so Windows never sees a half-moved
            // arrangement.
            var okAll = await Task.Run(() => ApplyLayoutBatch(desired)).ConfigureAwait(true);

            if (okAll)
            {
                layoutChanged = true;
                UpdateStatusKey("Status.LayoutAppliedSuccessfully");

                // --- POST-CHECK: keep Left == ForceLeft, and Right == ForceRight (if set) ---
                bool needsForce = !_postForceCorrectionAttempted && NeedsForceCorrectionNow();

                if (needsForce)
                {
                    _log.Information("[LAYOUT] Post-check: ForceLeft/Right mismatch -> scheduling one-shot correction.");
                    _postForceCorrectionAttempted = true;
                    scheduleForceCorrection = true;
                }
                // --- END POST-CHECK (run after UI status update) ---
            }

            else
            {
                UpdateStatusKey("Status.LayoutApplyFailed");
            }
        }
        catch (Exception ex)
        {
            _log.Error(ex, "ApplyLayoutFromIniAsync failed");
            UpdateStatusKey("Status.LayoutApplyFailed");
        }

        finally
        {
            // The flag is cleared on every exit path, including early returns and exceptions.
            _isApplyingLayout = false;
        }

        // ⬇️ Schedule force-correction after the finally, so _isApplyingLayout is already false.
        if (scheduleForceCorrection)
        {
            // One-shot flag so the *next* layout attempt uses reverse intent
            _reverseOneShotRequested = true;

            // Suppress auto triggers for a short window
            _suppressAutoApplyUntilUtc = DateTime.UtcNow.AddSeconds(2);

            // Run the next pass on UI thread (DispatcherPriority.Background keeps UI responsive)
            Dispatcher.InvokeAsync(async () =>
            {
                // Give Windows a brief moment to settle its display state
                await Task.Delay(250);

                try
                {
                    _log.Information("[LAYOUT] Force-correct pass scheduled now (post-check after new state).");
                    // This pass runs only after _isApplyingLayout has been cleared in the finally
                    // block. Otherwise the guard would make it return false at once. The 2 s
                    // suppression set above would skip it too, so it is lifted for this pass.
                    _suppressAutoApplyUntilUtc = DateTime.MinValue;
                    await ApplyLayoutFromIniAsync(); // same idempotent path; now with _reverseOneShotRequested = true
                    _log.Information("[LAYOUT] Force-correct pass triggered (one-shot reverse requested).");
                }
                catch (Exception ex)
                {
                    _log.Warning(ex, "[LAYOUT] Force-correction run failed");
                }
            }, DispatcherPriority.Background);
        }

        return layoutChanged;

    }

    /// <summary>
    /// Returns false at the first display whose read or staging fails, without making the final
    /// commit call. Returns true only when the commit returns 0.
    /// </summary>
    private static bool ApplyLayoutBatch(List<(string Name, int X, int Y)> targets)
    {
        const int ENUM_CURRENT_SETTINGS = -1;
        const uint CDS_NORESET = 0x10000000;
        const uint CDS_UPDATEREGISTRY = 0x00000001;

        // prepare new states per display
        var newModes = new List<DEVMODE>();

        foreach (var (name, x, y) in targets)
        {
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
            if (!EnumDisplaySettings(name, ENUM_CURRENT_SETTINGS, ref mode)) return false;

            // mark that we want to set position
            mode.dmFields = DM_POSITION;
            mode.dmPositionX = x;
            mode.dmPositionY = y;

            newModes.Add(mode);

            // stage the change with NORESET
            int r = ChangeDisplaySettingsEx(name, ref mode, IntPtr.Zero, CDS_NORESET | CDS_UPDATEREGISTRY, IntPtr.Zero);
            if (r != DISP_CHANGE_SUCCESSFUL) return false;
        }

        // single commit
        int commit = ChangeDisplaySettingsEx(null, IntPtr.Zero, IntPtr.Zero, CDS_RESET, IntPtr.Zero);
        return commit == DISP_CHANGE_SUCCESSFUL;
    }

    /// <summary>
    /// Returns an empty list when there is no primary. Otherwise the primary sits at (0,0), as
    /// Windows requires for the primary display, and the other screens are placed relative to it.
    /// </summary>
    private List<(string Name, int X, int Y)> CalculateLayoutByFormula(LayoutSettings ls, DispSnap laptop, DispSnap m1, DispSnap m2, DispSnap? primary)
    {
        var targets = new List<(string Name, int X, int Y)>();
        if (primary is null) return targets;

        // Adds a display's target origin; a missing display adds nothing.
        void AddTarget(DispSnap? s, int x, int y)
        {
            if (s != null) targets.Add((s.DisplayName, x, y));
        }

        // The Y offset of a display of height targetH beside one of height refH under the chosen
        // vertical alignment. Example: refH 1080 and targetH 1440 give Top 0, Center -180 and
        // Bottom -360 (integer division truncates toward zero).
        int AlignOffset(int refH, int targetH)
        {
            var delta = refH - targetH;
            return ls.VerticalAlign switch
            {
                VerticalAlignMode.Center => delta / 2,
                VerticalAlignMode.Bottom => delta,
                _ => 0
            };
        }

        // 🔹 Reverse planning when flag is set
        // When reverse is set, m1 and m2 swap their roles for placement.

        bool isReverse = _reverseExternalOneShot;
        // With reverse set, m1 and m2 swap roles. The flag is cleared at the end of every call
        // that gets past the primary check.
        var sideBySideM1 = isReverse ? m2 : m1;
        var sideBySideM2 = isReverse ? m1 : m2;

        // A missing screen counts as width 0 and height 0.
        int wLaptop = laptop?.W ?? 0, hLaptop = laptop?.H ?? 0;
        int wSideBySide1 = sideBySideM1?.W ?? 0, hSideBySide1 = sideBySideM1?.H ?? 0;
        int wSideBySide2 = sideBySideM2?.W ?? 0, hSideBySide2 = sideBySideM2?.H ?? 0;

        bool primIsLaptop = primary == laptop;
        bool primIsSideBySide1 = primary == sideBySideM1;
        bool primIsSideBySide2 = primary == sideBySideM2;

        // Put primary at (0,0)
        AddTarget(primary!, 0, 0);

        switch (ls.Preset)
        {
            case LayoutPreset.LMM:
                if (primIsLaptop)
                {
                    // LMM example with the laptop as primary: laptop 1920 wide and m1 2560 wide
                    // give m1 at X=1920 and m2 at X=4480.
                    AddTarget(sideBySideM1, wLaptop, AlignOffset(hLaptop, hSideBySide1));
                    AddTarget(sideBySideM2, wLaptop + wSideBySide1, AlignOffset(hLaptop, hSideBySide2));
                }
                else if (primIsSideBySide1)
                {
                    // Laptop Left MINUS Laptop Width
                    AddTarget(laptop, -wLaptop, AlignOffset(hSideBySide1, hLaptop));

                    // Here m1 is primary. The laptop gets a negative X left of m1, and m2 is
                    // placed right after m1.
                    AddTarget(sideBySideM2, wSideBySide1, AlignOffset(hSideBySide1, hSideBySide2));
                }
                else if (primIsSideBySide2)
                {
                    // ⬅️ Linker positie, negatief ten opzichte van primary sideBySideM2
                    AddTarget(laptop,
                        -wSideBySide1 - wLaptop,
                        AlignOffset(hSideBySide2, hLaptop));

                    // ⬅️ Direkt links van Primary (negatief)
                    AddTarget(sideBySideM1, -wSideBySide1, AlignOffset(hSideBySide2, hSideBySide1));
                }
                break;

            case LayoutPreset.MLM:
                {
                    // MLM: externals side by side on top (bottom-aligned), laptop centered below them
                    // Horizontale offset (X) blijft behouden
                    var scene = new Dictionary<string, (int X, int Y)>();
                    void Put(DispSnap? s, int x, int y) { if (s is not null) scene[s.DisplayName] = (x, y); }

                    // Initiële plaatsing relatief t.o.v. Laptop (en Primary)

                    DispSnap? externalL = sideBySideM1;
                    DispSnap? externalR = sideBySideM2;
                    bool hasExternalL = externalL is not null;
                    bool hasExternalR = externalR is not null;

                    // MLM builds the scene with the external row's top-left at (0,0) and then
                    // shifts it so the primary lands on the origin. When both externals are
                    // missing, or the laptop is missing, nothing beyond the primary is added.
                    if (laptop is not null && (hasExternalL || hasExternalR))
                    {
                        var laptopOffset = 0;
                        var externalLWidth = hasExternalL ? externalL!.W : 0;

                        // 1. Bepaal de maximale hoogte voor de rij van de externe monitoren
                        // Dit is de rij waar de MLM screens onderuit komen te vallen (externalL en externalR hier)
                        int maxExternalHeight = 0;
                        if (hasExternalL) maxExternalHeight = Math.Max(maxExternalHeight, externalL!.H);
                        if (hasExternalR) maxExternalHeight = Math.Max(maxExternalHeight, externalR!.H);

                        // 2. Plaats de linker externe monitor, bottom-aligned binnen de externe rij
                        int externalLY;
                        if (hasExternalL)
                        {
                            // The externals are bottom-aligned within the row. Example: heights
                            // 1440 and 1080 put the left one at Y=0 and the right one at Y=360.
                            externalLY = maxExternalHeight - externalL!.H;
                            Put(externalL, laptopOffset, externalLY);
                        }

                        // 3. Plaats de rechter externe monitor, bottom-aligned binnen de externe rij
                        if (hasExternalR)
                        {
                            int externalRY = maxExternalHeight - externalR!.H;
                            Put(externalR, laptopOffset + externalLWidth, externalRY);
                        }

                        // 4. Laptop horizontaal gecentreerd onder de externe rij
                        int externalRowWidth = (hasExternalL ? externalL!.W : 0) + (hasExternalR ? externalR!.W : 0);
                        // Integer division truncates toward zero. Example: externals
                        // 2560+1920=4480 wide and a 1920 laptop give X=(4480-1920)/2=1280 and
                        // Y=1440.
                        int finalLaptopX = (laptopOffset + (externalRowWidth - laptop.W) / 2);

                        int finalLaptopY = maxExternalHeight;

                        Put(laptop, finalLaptopX, finalLaptopY);

                        // Find the actual displacement for the final primary placement:
                        int deltaX = 0, deltaY = 0;
                        if (primary is not null && scene.TryGetValue(primary.DisplayName, out var primaryOffset))
                        {
                            deltaX = primaryOffset.X;
                            deltaY = primaryOffset.Y;
                        }

                        // 5. Schrijf de final targets
                        targets.RemoveAll(t => t.Name == primary!.DisplayName); // Verwijder oude primary placement

                        foreach (var kvp in scene)
                        {
                            var name = kvp.Key;
                            // Vang de absolute posities van de MLM aan
                            var absX = kvp.Value.X;
                            var absY = kvp.Value.Y;

                            // Pas offset toe op posities die NIET de primary zijn
                            if (primary is not null && name != primary.DisplayName)
                            {
                                // Every other screen is offset by the primary's scene position.
                                // Continuing the example with the laptop as primary and delta
                                // (1280,1440): the left external goes to (-1280,-1440) and the
                                // right one to (1280,-1080).
                                targets.Add((name, absX - deltaX, absY - deltaY));
                            }
                        }
                    }
                }
                break;

            // With the laptop as primary, the pair goes to its left. m1 is at -(w1+w2) and m2 at
            // -w2. Example: widths 2560 and 1920 give -4480 and -1920.
            case LayoutPreset.MML:
                // MML: [Side-by-Side 1] [Side-by-Side 2] [Laptop]
                //      (center aligned on top)
                if (primIsLaptop)
                {
                    // Put side-by-side pair first (in their given order), then laptop at right
                    // 1. S1 (m1): Plaats S1 direct links van de linker monitor (negatief)
                    AddTarget(sideBySideM1, -wSideBySide1 - wSideBySide2, AlignOffset(hLaptop, hSideBySide1));

                    // 2. S2 (m2): Plaats S2 direct links van de rechter monitor (negatief)
                    AddTarget(sideBySideM2, -wSideBySide2, AlignOffset(hLaptop, hSideBySide2));
                }
                else if (primIsSideBySide1 || primIsSideBySide2)
                {
                    if (primIsSideBySide1)
                    {
                        // 1. S1 -> S2: Plaats S2 direct ná S1 (met top-align)
                        AddTarget(sideBySideM2, wSideBySide1, AlignOffset(hSideBySide1, hSideBySide2));

                        // 2. Laptop -> Rechts: Plaats laptop naast S2
                        AddTarget(laptop, wSideBySide1 + wSideBySide2, AlignOffset(hSideBySide1, hLaptop));
                    }
                    else // primIsSideBySide2
                    {
                        // 1. S2 -> S1: Plaats S1 direct vóór S2 (met top-align, negatief ten opzichte van S2's X)
                        AddTarget(sideBySideM1, -wSideBySide1, AlignOffset(hSideBySide2, hSideBySide1));

                        // 2. Laptop -> Rechts: Plaats laptop direct rechts van S2
                        AddTarget(laptop, wSideBySide2, AlignOffset(hSideBySide2, hLaptop));
                    }
                }
                break;
        }

        // 🔹 Always clear one-shot after computing, so subsequent applies
        // won't accidentally reuse it.
        _reverseExternalOneShot = false;

        return targets;
    }
}
