/*
 * Sets up the application's main window. The constructor starts Serilog once, makes sure the INI
 * file and its theme and language keys exist, and builds the UI. It then reads the layout preset
 * and subscribes to power or display-change events according to the INI [Change] section. A nested
 * busy counter shows the loading overlay and hides it only after a minimum visible time. Display
 * snapshots sort the screens by position and mark each one internal or external from its connector
 * code. When the desktop is cloned, the window switches it to extend, with one retry, unless the
 * INI opts out.
 */
using IniParser;
using IniParser.Model;
using MivoTec.Core.Localization;
using MivoTec.Helpers;
using MivoTec.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using Serilog;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;
using RadioButton = System.Windows.Controls.RadioButton;

namespace MivoTec
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set once in the constructor from the command-line arguments. When true, the window is
        /// hidden, borderless, kept out of the taskbar and sized 0×0.
        /// </summary>
        private readonly bool _engineMode;
        /// <summary>
        /// Set true at the very start of construction, before any layout controls are created or
        /// wired.
        /// </summary>
        private bool _isInitializingLayoutUi;
        private MonitorMapper? _monitorMapper;
        /// <summary>
        /// Callback that ReportStartup forwards each step number and text to. When it is null,
        /// startup reports are simply dropped.
        /// </summary>
        public Action<int, string>? StartupReporter;


        #region variables
        private readonly Language _lang = new Language();
        /// <summary>
        /// Semaphore with a single slot, so at most one caller can hold it at a time.
        /// </summary>
        private readonly SemaphoreSlim _layoutUiApplyGate = new(1, 1);
        private List<MonitorMapper.MonitorInfo> _allMappedMonitors = new();
        private List<MonitorMapper.MonitorInfo> _knownMonitors = new();
        /// <summary>
        /// RunContinuationsAsynchronously stops code awaiting UiReady from running inline on the
        /// thread that completes this source.
        /// </summary>
        private readonly TaskCompletionSource _uiReadyTcs =
        new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        private DateTime _suppressAutoApplyUntilUtc = DateTime.MinValue;
        private bool isDraggingSlider = false;
        private const int WM_DISPLAYCHANGE = 0x007E; // 126
        private bool _showSerial = true;
        private bool _showDS = true;
        private bool _showReset = true;

        private List<MonitorMapper.MonitorInfo> externalMonitors = new();
        /// <summary>
        /// Both debounce timers start at 200 ms, and the constructor sets the same interval again.
        /// </summary>
        private readonly DispatcherTimer debounceTimer1 = new() { Interval = TimeSpan.FromMilliseconds(200) };
        private readonly DispatcherTimer debounceTimer2 = new() { Interval = TimeSpan.FromMilliseconds(200) };

        private bool isSyncing = false;
        private bool _isInitializing = false;
        private bool _postForceCheckDone = false;
        private bool _postForceCorrectionAttempted = false;
        private bool _savingDefaults = false;
        private bool _sliderDirty = false;
        private DispatcherTimer? _restartTimer;
        private bool _iniSwapIsInEffect;
        private bool _isApplyingLayout = false;
        private int _fwPendingMonitor;
        private bool _fwPending = false;
        private int _expectedExternalMonitorCount = 0;
        private bool _isReversing;
        private int _displayChangeHandling = 0;
        private bool _layoutDirty;

        /// <summary>
        /// Two entries, one for each monitor slot (index 0 and index 1).
        /// </summary>
        private readonly MainWindow.PendingMonitorUpdate[] _pending =
        {
            new MainWindow.PendingMonitorUpdate(),
            new MainWindow.PendingMonitorUpdate()
        };

        private bool _reverseExternalOneShot = false;
        private CancellationTokenSource? _ddcDebounceCts;// Batch/coalesce DDC writes
        private CancellationTokenSource? _ddcApplyCts; // Cancel in-flight DDC "latest-wins"
        private CancellationTokenSource? _saveIniCts;
        private System.Threading.Timer? _telemetryTimer;
        private MainWindow.PendingUpdate pending1;
        private MainWindow.PendingUpdate pending2;
        private TextBlock tbBrightnessPercent1 = null!;
        private TextBlock tbBrightnessRaw1 = null!;
        private TextBlock tbContrastPercent1 = null!;
        private TextBlock tbContrastRaw1 = null!;
        private TextBlock tbBrightnessPercent2 = null!;
        private TextBlock tbBrightnessRaw2 = null!;
        private TextBlock tbContrastPercent2 = null!;
        private TextBlock tbContrastRaw2 = null!;
        private const int DISPLAY_DEVICE_ATTACHED_TO_DESKTOP = 0x00000001;
        // DDC applies: track busy state so the UI can block interactions + show overlay
        private int _busyCount = 0;
        private readonly object _busyLock = new();

        /// <summary>
        /// Restarted when the busy count goes from 0 to 1. BusyHideAsync reads it to enforce the
        /// minimum time the overlay stays visible.
        /// </summary>
        private readonly Stopwatch _overlayStopwatch = new();

        // One-shot reverse requested via CLI/engine (must run on UI thread)
        private volatile bool _reverseOneShotRequested = false;

        // WM message ID for "display/settings changed"
        private const int WM_SETTINGCHANGE = 0x001A; // 26

        // Layout switching
        private MainWindow.PendingLayout? _pendingLayout;

        /// <summary>
        /// Win32 flag values passed to QueryDisplayConfig, ChangeDisplaySettingsEx and
        /// EnumDisplaySettings. ENUM_CURRENT_SETTINGS (-1) selects the mode currently in use
        /// instead of a mode index.
        /// </summary>
        private const uint QDC_ONLY_ACTIVE_PATHS = 0x00000002;
        private const uint CDS_FULLSCREEN = 0x00000004;
        private const uint CDS_GLOBAL = 0x00000008;
        private const uint CDS_SET_PRIMARY = 0x00000010;
        private const uint CDS_ENABLE_UNSAFE_MODES = 0x00000100;
        private const uint CDS_DISABLE_UNSAFE_MODES = 0x00000200;
        private const uint CDS_RESET = 0x40000000;
        private const uint CDS_NORESET = 0x10000000;
        private const int ENUM_CURRENT_SETTINGS = -1;
        private const int DM_POSITION = 0x00000020;
        private const uint CDS_UPDATEREGISTRY = 0x00000001;
        private const int DISP_CHANGE_SUCCESSFUL = 0;

        #endregion

        /// <summary>
        /// Returns the path and mode array sizes that QueryDisplayConfig needs. It must be called
        /// first so the arrays passed to QueryDisplayConfig are large enough.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetDisplayConfigBufferSizes(uint flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

        [DllImport("user32.dll")]
        private static extern int QueryDisplayConfig(
            uint flags,
            ref uint numPathArrayElements,
            [Out] DISPLAYCONFIG_PATH_INFO[] pathInfoArray,
            ref uint numModeInfoArrayElements,
            [Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray,
            IntPtr currentTopologyId);

        /// <summary>
        /// Overload that passes a filled DEVMODE to change one device's settings.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern int ChangeDisplaySettingsEx(string lpszDeviceName, ref DEVMODE lpDevMode, IntPtr hwnd, uint dwflags, IntPtr lParam);

        /// <summary>
        /// Overload that takes the mode as IntPtr so IntPtr.Zero can be passed. With a null device
        /// name, Win32 then applies the changes staged earlier with CDS_NORESET.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern int ChangeDisplaySettingsEx(string lpszDeviceName, IntPtr lpDevMode, IntPtr hwnd, uint dwflags, IntPtr lParam);

        /// <summary>
        /// Fills the DEVMODE for the given device. With iModeNum = ENUM_CURRENT_SETTINGS it reads
        /// the active mode rather than a listed one.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        public IProgress<StartupStep>? StartupProgress { get; set; }

        private void ReportStartup(int step, string text)
        {
            StartupReporter?.Invoke(step, text);
        }

        /// <summary>
        /// Completes when _uiReadyTcs is completed, so callers can await the UI being ready.
        /// </summary>
        public Task UiReady => _uiReadyTcs.Task;

        /// <summary>
        /// Busy sections can nest. Only the 0→1 transition shows the overlay and restarts the
        /// stopwatch, so an inner BusyShow does not reset the visible time.
        /// </summary>
        private void BusyShow()
        {
            lock (_busyLock)
            {
                _busyCount++;
                if (_busyCount == 1)
                {
                    ShowLoading();
                    _overlayStopwatch.Restart();
                }
            }
        }

        /// <summary>
        /// Decrements the busy count. Only when it reaches zero does it wait out the rest of
        /// minVisibleMs and then hide the overlay. Example: the overlay has been up for 120 ms with
        /// the default 300, so it waits 180 ms before hiding.
        /// </summary>
        private async Task BusyHideAsync(int minVisibleMs = 300)
        {
            // minVisibleMs: prevents the overlay from flickering on fast/in-spec actions

            int remaining;
            lock (_busyLock)
            {
                // Clamping at zero keeps the count from going negative if hide is called more
                // often than show.
                _busyCount = Math.Max(0, _busyCount - 1);
                remaining = _busyCount;
            }

            if (remaining == 0)
            {
                int elapsed = (int)_overlayStopwatch.ElapsedMilliseconds;
                if (elapsed < minVisibleMs)
                    await Task.Delay(minVisibleMs - elapsed);

                // A busy section that began during the wait keeps the overlay.
                lock (_busyLock)
                {
                    if (_busyCount > 0) return;
                }

                // The stopwatch is reset after hiding, so the next BusyShow starts its visible
                // time from zero.
                HideLoading();
                _overlayStopwatch.Reset();
            }
        }

        private BusyScope EnterBusy() => new BusyScope(this);


        /// <summary>
        /// Looks up the localized format for key, fills in args through _lang.TF, and shows the
        /// result as the status text.
        /// </summary>
        private void UpdateStatusKey(string key, params object[] args)
            => UpdateStatus(_lang.TF(key, args));

        /// <summary>
        /// One display's current position, resolution and primary flag, plus the external
        /// classification worked out in SnapshotDisplays.
        /// </summary>
        private sealed record DispSnap(string DisplayName, string DeviceName, int X, int Y, int W, int H, bool IsPrimary, bool IsExternal);

        /// <summary>
        /// Returns the available displays sorted left to right, each flagged as external or
        /// internal.
        /// </summary>
        private List<DispSnap> SnapshotDisplays()
        {
            // Displays that are not available are dropped before classification.
            var displays = WindowsDisplayAPI.Display.GetDisplays()
                .Where(d => d.IsAvailable)
                .ToList();

            var list = new List<DispSnap>(displays.Count);
            foreach (var d in displays)
            {
                bool isInternal = false;

                try
                {
                    // The null-conditional means a missing lookup result gives a null code, which
                    // goes through the device-name fallback below.
                    var connCode = ConnectionHelper.GetFor(d.DisplayName)?.OsConnectorCode;

                    // With no connector code, the display is classified from its device name, and
                    // the result is logged as a warning.
                    if (!connCode.HasValue)
                    {
                        // Fallback: only a device name containing "DISPLAY1", in any letter case,
                        // counts as internal. Every other name is treated as external.
                        isInternal = d.DeviceName.Contains("DISPLAY1", StringComparison.OrdinalIgnoreCase);

                        _log.Warning(
                            "SnapshotDisplays: no connector code for {Display}. DeviceName={DeviceName}. Classified as {Type}.",
                            d.DisplayName,
                            d.DeviceName,
                            isInternal ? "internal" : "external");
                    }
                    else
                    {
                        int code = connCode.Value;

                        // Any connector code other than these three, for example 5, makes the
                        // display external.
                        isInternal =
                            code == 6   || // LVDS (laptop panel)
                            code == 11  || // eDP (standard laptop panel)
                            code == int.MinValue; // internal/unknown panel cable
                    }
                }
                catch (Exception ex)
                {
                    _log.Debug(ex, "SnapshotDisplays: connector detection failed for {Display}. Defaulting to internal.", d.DisplayName);

                    // Keep safe fallback behavior:
                    // if detection fails, do NOT treat it as external, because that can trigger
                    // persistence of DISPLAY1 as a monitor.
                    isInternal = true;
                }

                bool isExternal = !isInternal;

                list.Add(new DispSnap(
                    d.DisplayName,
                    d.DeviceName,
                    d.CurrentSetting.Position.X,
                    d.CurrentSetting.Position.Y,
                    d.CurrentSetting.Resolution.Width,
                    d.CurrentSetting.Resolution.Height,
                    d.IsGDIPrimary,
                    isExternal));
            }

            // Sorted left to right by X, then top to bottom by Y. Example: displays at X = 1920,
            // -1920 and 0 come out as -1920, 0, 1920, and two displays stacked at the same X are
            // ordered by Y.
            return list.OrderBy(s => s.X).ThenBy(s => s.Y).ToList();
        }

        /// <summary>
        /// Inclusive tolerance comparison: Almost(100, 104) is true and Almost(100, 105) is false.
        /// </summary>
        private static bool Almost(int a, int b, int tol = 4)
            => Math.Abs(a - b) <= tol;

        /// <summary>
        /// Holds a layout change waiting to be applied. The constructor normalizes the preset: null
        /// or whitespace becomes "FREE", otherwise it is trimmed and upper-cased, so " left "
        /// becomes "LEFT".
        /// </summary>
        public sealed class PendingLayout
        {
            public string Preset { get; }
            public int VerticalAlign { get; }

            public PendingLayout(string preset, int verticalAlign)
            {
                Preset = string.IsNullOrWhiteSpace(preset) ? "FREE" : preset.Trim().ToUpperInvariant();
                VerticalAlign = verticalAlign;
            }
        }

        /// <summary>
        /// Same inclusive test as Almost, with the tolerance named eps.
        /// </summary>
        private static bool NearlyEqual(int a, int b, int eps = 4)
            => Math.Abs(a - b) <= eps;

        /// <summary>
        /// Double-checked locking on a static flag, so only the first call across all windows
        /// builds the logger. The file sink rolls daily and at 10 MB and keeps 30 files. shared:
        /// true lets more than one process write the same log file.
        /// </summary>
        private static void ConfigureLogging()
        {
            if (_serilogConfigured) return;

            lock (_logInitLock)
            {
                if (_serilogConfigured) return;

                try
                {
                    System.IO.Directory.CreateDirectory(LogDir);

                    Log.Logger = new LoggerConfiguration()
                        .MinimumLevel.Debug()
                        .Enrich.FromLogContext()
                        .WriteTo.File(
                            LogFile,
                            rollingInterval: RollingInterval.Day,
                            retainedFileCountLimit: 30,
                            shared: true,
                            flushToDiskInterval: TimeSpan.FromSeconds(1),
                            fileSizeLimitBytes: 10 * 1024 * 1024,
                            rollOnFileSizeLimit: true,
                            outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} (pid:{ProcessId} tid:{ThreadId}) {Message:lj}{NewLine}{Exception}")
                        .CreateLogger();

                    // The flag is set only after success, so if initialization throws, the next
                    // call tries again.
                    _serilogConfigured = true;
                    Log.Information("Logging configured. Logs at {LogFolder}", LogDir);
                }
                catch (Exception ex)
                {
                    _log.Error("Serilog initialization failed: " + ex);
                }
            }
        }

        /// <summary>
        /// Returns true only when the display configuration reports at least one clone group. An
        /// unavailable query or an exception gives false, so callers then skip the extend switch.
        /// </summary>
        private bool IsDuplicateMode()
        {
            try
            {
                _log.Information("IsDuplicateMode ENTER");

                if (TryGetCloneGroupCount(out var cloneGroups))
                {
                    _log.Information("IsDuplicateMode(DisplayConfig): cloneGroups={CloneGroups}", cloneGroups);
                    return cloneGroups > 0;
                }

                _log.Warning("IsDuplicateMode(DisplayConfig): QueryDisplayConfig unavailable; returning false.");
                return false;
            }
            catch (Exception ex)
            {
                _log.Debug(ex, "IsDuplicateMode(DisplayConfig) failed; returning false.");
                return false;
            }
        }

        /// <summary>
        /// Checks "Monitor 1" and then "Monitor 2". The first section with Primary=Yes (any letter
        /// case) whose index exists in externalMonitors wins. Example: if both say Yes,
        /// externalMonitors[0] is returned. If only Monitor 2 says Yes but just one external
        /// monitor is known, the result is null.
        /// </summary>
        private string? GetDesiredPrimaryDisplayName(IniData data)
        {
            foreach (var (s, idx) in new[] { ("Monitor 1", 0), ("Monitor 2", 1) })
            {
                if (data.Sections.ContainsSection(s) &&
                    data[s].ContainsKey("Primary") &&
                    string.Equals(data[s]["Primary"], "Yes", StringComparison.OrdinalIgnoreCase) &&
                    idx < externalMonitors.Count)
                {
                    return externalMonitors[idx].DisplayDeviceName;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the INI when none is passed in. It returns false when no primary is requested or
        /// on any exception; otherwise it returns the result of SetPrimaryAndNormalizeDesktop.
        /// </summary>
        private bool ApplyPrimaryFromIni(IniData? data = null)
        {
            try
            {
                data ??= new FileIniDataParser().ReadFile(IniFile);
                var target = GetDesiredPrimaryDisplayName(data);
                if (string.IsNullOrWhiteSpace(target))
                {
                    _log.Information("ApplyPrimaryFromIni: no Primary=Yes found in INI, skipping.");
                    return false;
                }

                _log.Information("ApplyPrimaryFromIni: setting primary to {Display}", target);
                return SetPrimaryAndNormalizeDesktop(target);
            }
            catch (Exception ex)
            {
                _log.Warning(ex, "ApplyPrimaryFromIni failed.");
                return false;
            }
        }

        /// <summary>
        /// True only when [Layout]/Preset equals FREE in any letter case. A missing key, an empty
        /// value or a failed read gives false.
        /// </summary>
        private bool IsLayoutPresetFree(IniData? ini = null)
        {
            try
            {
                ini ??= new FileIniDataParser().ReadFile(IniFile);
                var preset = ini["Layout"]?["Preset"];
                return !string.IsNullOrWhiteSpace(preset) &&
                       preset.Equals("FREE", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                _log.Warning(ex, "Failed to read [Layout]/Preset from ini; assuming NOT FREE.");
                return false;
            }
        }


        /// <summary>
        /// Ensures the desktop is not cloned/duplicated.
        /// Returns true if an extend switch was actually applied.
        /// </summary>
        private async Task<bool> EnsureExtendedDesktopAsync(IniData? ini = null)
        {
            // The INI is read from disk only when the caller did not pass already-parsed data.
            ini ??= new FileIniDataParser().ReadFile(IniFile);

            // Settings/Deduplicate=No turns off the extend switch. A missing key or any other
            // value lets the checks go on.
            if (string.Equals(ini["Settings"]?["Deduplicate"], "No", StringComparison.OrdinalIgnoreCase))
            {
                _log.Information("Deduplicate=No -> skipping EnsureExtendedDesktopAsync.");
                return false;
            }

            // Checked before querying the display configuration, so a FREE preset never causes a
            // clone-group query here.
            if (IsLayoutPresetFree(ini))
            {
                _log.Information("Preset=FREE -> skipping EnsureExtendedDesktopAsync (duplicate/clone may be intentional).");
                return false;
            }

            // Nothing to do when the desktop is not cloned; the result is false because no switch
            // was applied.
            if (!IsDuplicateMode())
                return false;

            var ok = await TrySwitchToExtendAsync();
            if (ok)
            {
                _log.Information("Switched to Extend and display config settled.");
                return true;
            }

            _log.Warning("Extend request did not fully clear clone groups; retrying once.");
            // Waits 800 ms before the single retry. The retry's result becomes this method's
            // return value.
            await Task.Delay(800);

            var ok2 = await TrySwitchToExtendAsync();
            _log.Information("Extend retry result: {Ok}", ok2);
            return ok2;
        }

        /// <summary>
        /// Engine-mode variant. It checks only the preset, not Settings/Deduplicate, and returns
        /// nothing. ConfigureAwait(false) lets the continuations run off the UI thread.
        /// </summary>
        private async Task EnsureExtendedDesktopHeadlessAsync(IniData? ini = null)
        {
            if (IsLayoutPresetFree(ini))
            {
                _log.Information("Preset=FREE -> skipping EnsureExtendedDesktopHeadlessAsync (duplicate/clone may be intentional).");
                return;
            }

            if (!IsDuplicateMode())
                return;

            // A false result is followed by one 800 ms pause and one more attempt. The second
            // result is only logged.
            var ok = await TrySwitchToExtendEngineAsync().ConfigureAwait(false);
            if (ok)
            {
                _log.Information("Engine mode: Extend applied (verified).");
                return;
            }

            _log.Warning("Engine mode: Extend not verified; retrying once.");
            await Task.Delay(800).ConfigureAwait(false);

            var ok2 = await TrySwitchToExtendEngineAsync().ConfigureAwait(false);
            _log.Information("Engine mode: Extend retry result: {Ok}", ok2);
        }

        /// <summary>
        /// Disposes the telemetry timer and the monitor mapper. The mapper is then set to null so
        /// it is not used after the window closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _telemetryTimer?.Dispose();
            _monitorMapper?.Dispose();
            _monitorMapper = null;
            base.OnClosed(e);
        }


        #region Initialization
        /// <summary>
        /// Order matters here. Logging comes first so every later step can log. The INI file and
        /// its theme and language keys are ensured before InitializeComponent. Named controls are
        /// touched only after InitializeComponent has created them.
        /// </summary>
        public MainWindow()
        {
            ConfigureLogging();
            var sw = Stopwatch.StartNew();
            _log.Information("Main application ctor: start");
            _log.Information("EXE: {Exe}", Environment.ProcessPath);
            _log.Information("MivoTec build: {Version}", typeof(MainWindow).Assembly.GetName().Version?.ToString());
            _isInitializingLayoutUi = true;

            EnsureIniFileExists();
            TelemetryConfig.Load();
            EnsureLanguageInIni();
            ApplyThemeFromIni();
            EnsureThemeModeInIni();

            InitializeComponent();

            btn_mon1upgrade.Visibility = Visibility.Collapsed;
            btn_mon2upgrade.Visibility = Visibility.Collapsed;
            txtb_status.Visibility = Visibility.Collapsed;

            UpdateSyncMonitorsUiState();
            InitSliderDebounce();

            debounceTimer1.Interval = TimeSpan.FromMilliseconds(200);
            debounceTimer2.Interval = TimeSpan.FromMilliseconds(200);

            // Headless engine mode used ONLY for a reliable early DDC apply.
            // No UI, tray icon, resident monitors, or INI swapping.
            _engineMode = IsEngineMode(Environment.GetCommandLineArgs());
            // In engine mode the window still exists but cannot be seen: no border, no taskbar
            // entry, hidden and sized 0×0.
            if (_engineMode)
            {
                WindowStyle = WindowStyle.None;
                ShowInTaskbar = false;
                Visibility = Visibility.Hidden;
                Width = 0;
                Height = 0;
            }

            // Cache slider label controls once for fast slider updates.
            tbBrightnessPercent1 = (TextBlock)FindName("BrightnessPercent1");
            tbBrightnessRaw1 = (TextBlock)FindName("BrightnessRaw1");
            tbContrastPercent1 = (TextBlock)FindName("ContrastPercent1");
            tbContrastRaw1 = (TextBlock)FindName("ContrastRaw1");
            tbBrightnessPercent2 = (TextBlock)FindName("BrightnessPercent2");
            tbBrightnessRaw2 = (TextBlock)FindName("BrightnessRaw2");
            tbContrastPercent2 = (TextBlock)FindName("ContrastPercent2");
            tbContrastRaw2 = (TextBlock)FindName("ContrastRaw2");

            ApplyThemeFromEffectiveMode();
            SetDarkModeUiStateByWindowsOverride();

            // Checkbox reflects current effective theme (and should not auto-apply on init)
            InitializeThemeCheckboxFromIni();

            // Apply & persist when "Sync options" change
            chkSyncMonitors.Checked += SyncOptionChanged;
            chkSyncMonitors.Unchecked += SyncOptionChanged;
            chkSyncBnC.Checked += SyncOptionChanged;
            chkSyncBnC.Unchecked += SyncOptionChanged;

            // Initialize pending layout from INI
            var layout = ReadLayoutFromIni();
            // Seeds the pending layout with the preset and vertical alignment stored in the INI.
            // The preset goes through PendingLayout's normalization.
            _pendingLayout = new PendingLayout(layout.Preset.ToString(), (int)layout.VerticalAlign);

            // Wire radios (click-to-apply)
            WireLayoutPresetHandlers();

            _log.Debug("Initialization completed");

            CreateDesign();

            var parser = new FileIniDataParser();
            var data = parser.ReadFile(IniFile);
            // A missing [Change] section is created with OnPower=Yes and OnDisplay=No and written
            // straight back to the INI file.
            if (!data.Sections.ContainsSection("Change"))
            {
                data.Sections.AddSection("Change");
                data["Change"]["OnPower"] = "Yes";
                data["Change"]["OnDisplay"] = "No";
                parser.WriteFile(IniFile, data);
                _log.Warning("[Change] section added with defaults");
            }

            // Only the value "Yes", in any letter case, enables an event. A missing key or any
            // other value counts as off.
            bool onPower = string.Equals(data["Change"]["OnPower"], "Yes", StringComparison.OrdinalIgnoreCase);
            bool onDisplay = string.Equals(data["Change"]["OnDisplay"], "Yes", StringComparison.OrdinalIgnoreCase);

            if (onPower)
            {
                SystemEvents.PowerModeChanged += OnPowerModeChanged;
                _log.Information("PowerModeChanged event registered (OnPower=Yes)");
            }
            else
            {
                _log.Information("PowerModeChanged event NOT registered (OnPower=No)");
            }

            if (onDisplay)
            {
                // When subscribed, display-setting changes reach OnDisplaySettingsChanged.
                SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
                _log.Information("DisplaySettingsChanged event registered (OnDisplay=Yes)");
            }
            else
            {
                _log.Information("DisplaySettingsChanged event NOT registered (OnDisplay=No)");
            }

            // Detaching before attaching keeps each handler attached once, even if this code runs
            // more than once.
            Loaded -= MainWindow_Loaded;
            Loaded += MainWindow_Loaded;
            Closing -= MainWindow_Closing;
            Closing += MainWindow_Closing;
            // 250 ms delay between the timer starting and the reinitialization running.
            _restartTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            // One tick after the last display change: stop, then re-read and re-apply, unless
            // startup or a re-read began meanwhile.
            _restartTimer.Tick += async (_, _) =>
            {
                _restartTimer.Stop();
                if (_isInitializing) return;
                await ReinitializeDisplaysAsync();
                // Ready is shown only after ReinitializeDisplaysAsync has finished.
                UpdateStatusKey("Status.Ready");
            };

            sw.Stop();
            _log.Information("Main application ctor: done in {ElapsedMs} ms", sw.ElapsedMilliseconds);
        }
        #endregion
    }
}
