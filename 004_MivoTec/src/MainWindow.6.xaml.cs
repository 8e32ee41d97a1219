using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DDCSharp.Core;
using IniParser;
using IniParser.Model;
using Microsoft.Win32;
using Serilog;
using WpfScreenHelper;
using Application    = System.Windows.Application;
using Brush          = System.Windows.Media.Brush;
using Brushes        = System.Windows.Media.Brushes;
using Button         = System.Windows.Controls.Button;
using CheckBox       = System.Windows.Controls.CheckBox;
using Cursors        = System.Windows.Input.Cursors;
using FileIniDataParser = IniParser.FileIniDataParser;
using IniData        = IniParser.Model.IniData;
using IOPath         = System.IO.Path;
using Label          = System.Windows.Controls.Label;
using MessageBox     = System.Windows.MessageBox;
using RadioButton    = System.Windows.Controls.RadioButton;
using Slider         = System.Windows.Controls.Slider;
using Stopwatch      = System.Diagnostics.Stopwatch;
using StackPanel     = System.Windows.Controls.StackPanel;
using ContextMenu    = System.Windows.Controls.ContextMenu;
using MenuItem       = System.Windows.Controls.MenuItem;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using TextBox = System.Windows.Controls.TextBox;
using DataObject      = System.Windows.DataObject;
using WinClipboard    = System.Windows.Clipboard;
using WinDataFormats  = System.Windows.DataFormats;
using TransformGroup  = System.Windows.Media.TransformGroup;

namespace MivoTec
{
    public partial class MainWindow
    {
        // ---------- Paths, logging and INI locking ----------
        private static bool _serilogConfigured = false;
        private static readonly object _logInitLock = new object();
        private static readonly string IniDir = MivoTecPaths.iniPath;
        private static readonly string IniFile = MivoTecPaths.iniFilePath;
        private static readonly string ProgramDataDir = MivoTecPaths.ProgramDataFolder;
        private static readonly string LogDir = MivoTecPaths.logFolder;
        private static readonly string LogFile = IOPath.Combine(LogDir, "MivoTec-.log");
        private static readonly string MgmtPath = MivoTecPaths.iniPath;
        private static readonly string MessageDir = IOPath.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "QUASALIX Software",
            "MivoTec");
        private static readonly ILogger _log = Log.ForContext<MainWindow>();
        private static readonly SemaphoreSlim _iniSemaphore = new SemaphoreSlim(1, 1);
        private static readonly SemaphoreSlim _iniWriteLock = new SemaphoreSlim(1, 1);
        private static readonly string _iniMutexName = "Global\\QUASALIX.MivoTec.IniWriteLock";

        // Layout readback: keep legacy Top/Center/Bottom for persisted INI and UI presets.
        private LayoutSettings ReadLayoutFromIni()
        {
            var layout = new LayoutSettings(LayoutPreset.LMM, VerticalAlignMode.Top, false);

            if (string.IsNullOrWhiteSpace(IniFile) || !System.IO.File.Exists(IniFile))
            {
                _log.Warning("INI file not found. Using default layout.");
                return layout;
            }

            IniData data;
            try
            {
                var parser = new FileIniDataParser();
                data = parser.ReadFile(IniFile);
            }
            catch (IniParser.Exceptions.ParsingException)
            {
                _log.Error("INI parsing failed. Using default layout.");
                ShowUserError("The configuration file is invalid.");
                return layout;
            }
            catch (IOException)
            {
                _log.Error("INI IO error. Using default layout.");
                ShowUserError("The configuration file could not be read. Default layout settings were applied.");
                return layout;
            }
            catch (Exception)
            {
                _log.Error("Unexpected INI error. Using default layout.");
                ShowUserError("An unexpected configuration error occurred. Default layout settings were applied.");
                return layout;
            }

            string? presetStr = data["Layout"]?["Preset"];
            LayoutPreset preset = (presetStr ?? "LMM").Trim().ToUpperInvariant() switch
            {
                "MLM" => LayoutPreset.MLM,
                "MML" => LayoutPreset.MML,
                "FREE" => LayoutPreset.FREE,
                _ => LayoutPreset.LMM,
            };

            string? valignStr = data["Layout"]?["VerticalAlignment"];
            VerticalAlignMode verticalAlignment = (valignStr ?? "").Trim().ToUpperInvariant() switch
            {
                "BOTTOM" => VerticalAlignMode.Bottom,
                "CENTER" => VerticalAlignMode.Center,
                "MIDDLE" => VerticalAlignMode.Center,
                "TOP" => VerticalAlignMode.Top,
                _ => VerticalAlignMode.Top,
            };

            return new LayoutSettings(preset, verticalAlignment, false);
        }

        // ---------- Clone groups ----------
        // Live topology scan of the active display paths.
        private static bool TryGetCloneGroupCount(out int cloneGroupCount)
        {
            const uint QDC_ONLY_ACTIVE_PATHS = 0x00000002;

            cloneGroupCount = 0;
            uint pathCount;
            uint modeCount;
            if (GetDisplayConfigBufferSizes(QDC_ONLY_ACTIVE_PATHS, out pathCount, out modeCount) != 0 || pathCount == 0)
            {
                return false;
            }

            var paths = new DISPLAYCONFIG_PATH_INFO[pathCount];
            var modes = new DISPLAYCONFIG_MODE_INFO[modeCount > 0 ? modeCount : 1];
            if (QueryDisplayConfig(QDC_ONLY_ACTIVE_PATHS, ref pathCount, paths, ref modeCount, modes, IntPtr.Zero) != 0 || pathCount == 0)
            {
                return false;
            }

            // Duplicate (clone) = more than one path on the SAME source mode / adapter.
            var cloneGroups = paths
                .Take((int)pathCount)
                .GroupBy(p => new
                {
                    p.sourceInfo.adapterId.LowPart,
                    p.sourceInfo.adapterId.HighPart,
                    p.sourceInfo.id
                })
                .Where(g => g.Count() >= 2)
                .ToList();

            cloneGroupCount = cloneGroups.Count;
            return true;
        }

        // ---------- Layout option selection ----------
        // Clicking a layout option panel checks the RadioButton it contains.
        private void LayoutOption_Click(object sender, MouseButtonEventArgs e)
        {
            if (sender is not StackPanel panel)
            {
                return;
            }

            var selectedRadio = panel.Children.OfType<RadioButton>().FirstOrDefault();
            if (selectedRadio == null)
            {
                return;
            }

            selectedRadio.IsChecked = true;
            _log.Information($"Layout option selected: {selectedRadio.Content}");
        }

        /// <summary>
        /// Move a display so its origin lands at (X,Y).
        /// Uses EnumDisplaySettings for the current mode + ChangeDisplaySettingsEx.
        /// </summary>
        private static bool TryMoveDisplay(string displayName, int x, int y)
        {
            var dm = new DEVMODE();
            dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            if (!EnumDisplaySettings(displayName, ENUM_CURRENT_SETTINGS, ref dm))
            {
                return false;
            }

            dm.dmFields = DM_POSITION;
            dm.dmPositionX = x;
            dm.dmPositionY = y;
            return ChangeDisplaySettingsEx(displayName, ref dm, IntPtr.Zero, 0x00000001, IntPtr.Zero)
                   == DISP_CHANGE_SUCCESSFUL;
        }

        // ---------- Duplicate -> Extend ----------
        private async Task<bool> TrySwitchToExtendAsync()
        {
            _log.Warning("Projection mode contains a clone group — switching to Extend (DisplaySwitch).");
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "DisplaySwitch.exe",
                    Arguments = "/extend",
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Failed to start DisplaySwitch.exe /extend");
                return false;
            }

            await WaitForDisplaySettleAsync(4000, CancellationToken.None).ConfigureAwait(true);
            await Task.Delay(500).ConfigureAwait(true);
            await WaitForDisplaySettleAsync(2000, CancellationToken.None).ConfigureAwait(true);
            return !IsDuplicateMode();
        }

        // Engine variant: continues off the UI thread.
        private async Task<bool> TrySwitchToExtendEngineAsync()
        {
            _log.Warning("Engine mode: Projection mode contains a clone group — switching to Extend.");
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "DisplaySwitch.exe",
                    Arguments = "/extend",
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Engine mode: Failed to start DisplaySwitch.exe /extend");
                return false;
            }

            await WaitForDisplaySettleAsync(4000, CancellationToken.None).ConfigureAwait(false);
            await Task.Delay(400).ConfigureAwait(false);
            await WaitForDisplaySettleAsync(2000, CancellationToken.None).ConfigureAwait(false);
            return !IsDuplicateMode();
        }

        private void ReportStartupMessage(string key)
        {
            ReportStartup(6, _lang.T(key));
        }

        // Follows the Windows light/dark setting when the INI says so.
        private nint WndProcHook(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            if (msg == WM_SETTINGCHANGE
                && string.Equals(Marshal.PtrToStringUni(lParam), "ImmersiveColorSet", StringComparison.Ordinal)
                && IniWindowsModeIsYes(IniFile))
            {
                ApplyThemeFromEffectiveMode();
            }

            return IntPtr.Zero;
        }

        private static int HeightDelta(DispSnap? refSnap, DispSnap? target)
        {
            if (refSnap != null && target != null)
            {
                return refSnap.H - target.H;
            }

            return 0;
        }

        private static int OffsetAbove(DispSnap? target)
        {
            if (target != null)
            {
                return -target.H;
            }

            return 0;
        }

        private string GetSerialOrUnknown(string devicePath)
        {
            return TryGetSerialFromCache(devicePath) ?? "UNKNOWN";
        }

        private static void WriteBrightnessContrast(IniData data, string section, int brightness, int contrast)
        {
            if (!data.Sections.ContainsSection(section))
            {
                data.Sections.AddSection(section);
            }

            data[section]["Brightness"] = brightness.ToString(CultureInfo.InvariantCulture);
            data[section]["Contrast"] = contrast.ToString(CultureInfo.InvariantCulture);
        }

        // Returns the candidate with the strictly lower score; a tie or no match yields none.
        private static (DispSnap?, int) PickStrictlyBetter(DispSnap? first, int firstScore, DispSnap? second, int secondScore)
        {
            if (firstScore == int.MaxValue && secondScore == int.MaxValue)
            {
                return (null, int.MaxValue);
            }

            if (firstScore < secondScore)
            {
                return (first, firstScore);
            }

            if (secondScore < firstScore)
            {
                return (second, secondScore);
            }

            return (null, int.MaxValue);
        }

        public sealed record StartupStep(int Index, string Text);

        private sealed class PendingMonitorUpdate
        {
            public int? Brightness;
            public int? Contrast;
        }

        private sealed class PendingUpdate
        {
            public Slider Slider { get; init; } = null!;
            public byte VcpCode { get; init; }
            public int MonitorIndex { get; init; }
        }

        private sealed class BusyScope : IAsyncDisposable
        {
            private readonly MainWindow _owner;
            private bool _disposed;

            public BusyScope(MainWindow owner)
            {
                _owner = owner;
                _owner.BusyShow();
            }

            public async ValueTask DisposeAsync()
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                await _owner.BusyHideAsync(300);
            }
        }

        // ---------- InitializeComponent (XAML wiring) ----------
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.8.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/MivoTec;component/mainwindow.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.8.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                ((MivoTec.MainWindow)(target)).MouseLeftButtonDown += this.Window_MouseLeftButtonDown;
                ((MivoTec.MainWindow)(target)).MouseMove += this.Window_MouseMove;
                ((MivoTec.MainWindow)(target)).MouseLeftButtonUp += this.Window_MouseLeftButtonUp;
                return;
            case 2:
                this.brdr_mivotec = ((System.Windows.Controls.Border)(target));
                return;
            case 3:
                this.MainContent = ((System.Windows.Controls.Grid)(target));
                return;
            case 4:
                this.txtb_maintitle = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 5:
                this.txtb_subheader = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 6:
                this.btn_minimize = ((System.Windows.Controls.Button)(target));
                this.btn_minimize.Click += new System.Windows.RoutedEventHandler(this.btn_minimize_Click);
                return;
            case 7:
                this.btn_close = ((System.Windows.Controls.Button)(target));
                this.btn_close.Click += new System.Windows.RoutedEventHandler(this.btn_close_Click);
                return;
            case 8:
                this.colRightPanel = ((System.Windows.Controls.ColumnDefinition)(target));
                return;
            case 9:
                this.txtb_title = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 10:
                this.txtb_subtitle = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 11:
                this.colPreview2 = ((System.Windows.Controls.ColumnDefinition)(target));
                return;
            case 12:
                this.brdr_mon1 = ((System.Windows.Controls.Border)(target));
                return;
            case 13:
                this.txtb_mon1number = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 14:
                this.brdr_mon2 = ((System.Windows.Controls.Border)(target));
                return;
            case 15:
                this.txtb_mon2number = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 16:
                this.colMon2 = ((System.Windows.Controls.ColumnDefinition)(target));
                return;
            case 17:
                this.cardMon1 = ((System.Windows.Controls.Border)(target));
                return;
            case 18:
                this.Monitor1Label = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 19:
                this.btn_mon1upgrade = ((System.Windows.Controls.Button)(target));
                this.btn_mon1upgrade.Click += new System.Windows.RoutedEventHandler(this.btn_mon1upgrade_Click);
                return;
            case 20:
                this.img_fwmon1ok = ((System.Windows.Controls.Image)(target));
                return;
            case 21:
                this.txtb_mon1da = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 22:
                this.grd_mon1info = ((System.Windows.Controls.Grid)(target));
                return;
            case 23:
                this.Monitor1Display = ((System.Windows.Controls.Label)(target));
                return;
            case 24:
                this.Monitor1Serial = ((System.Windows.Controls.Label)(target));
                return;
            case 25:
                this.Monitor1Firmware = ((System.Windows.Controls.Label)(target));
                return;
            case 26:
                this.Monitor1Connection = ((System.Windows.Controls.Label)(target));
                return;
            case 27:
                this.Slider1Brightness = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 28:
                this.BrightnessSlider1 = ((System.Windows.Controls.Slider)(target));
                this.BrightnessSlider1.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnSliderValueChanged);
                this.BrightnessSlider1.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.Slider_DragCompleted));
                return;
            case 29:
                this.BrightnessPercent1 = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 30:
                this.Slider1Contrast = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 31:
                this.ContrastSlider1 = ((System.Windows.Controls.Slider)(target));
                this.ContrastSlider1.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnSliderValueChanged);
                this.ContrastSlider1.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.Slider_DragCompleted));
                return;
            case 32:
                this.ContrastPercent1 = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 33:
                this.stp_default1 = ((System.Windows.Controls.StackPanel)(target));
                return;
            case 34:
                this.btn_defaultm1 = ((System.Windows.Controls.Button)(target));
                this.btn_defaultm1.Click += new System.Windows.RoutedEventHandler(this.btn_defaultm1_Click);
                return;
            case 35:
                this.lbl_default1 = ((System.Windows.Controls.Label)(target));
                return;
            case 36:
                this.cardMon2 = ((System.Windows.Controls.Border)(target));
                return;
            case 37:
                this.Monitor2Label = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 38:
                this.btn_mon2upgrade = ((System.Windows.Controls.Button)(target));
                this.btn_mon2upgrade.Click += new System.Windows.RoutedEventHandler(this.btn_mon1upgrade_Click);
                return;
            case 39:
                this.img_fwmon2ok = ((System.Windows.Controls.Image)(target));
                return;
            case 40:
                this.txtb_mon2da = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 41:
                this.grid_mon2card = ((System.Windows.Controls.Grid)(target));
                return;
            case 42:
                this.Monitor2Display = ((System.Windows.Controls.Label)(target));
                return;
            case 43:
                this.Monitor2Serial = ((System.Windows.Controls.Label)(target));
                return;
            case 44:
                this.Monitor2Firmware = ((System.Windows.Controls.Label)(target));
                return;
            case 45:
                this.Monitor2Connection = ((System.Windows.Controls.Label)(target));
                return;
            case 46:
                this.Slider2Brightness = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 47:
                this.BrightnessSlider2 = ((System.Windows.Controls.Slider)(target));
                this.BrightnessSlider2.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnSliderValueChanged);
                this.BrightnessSlider2.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.Slider_DragCompleted));
                return;
            case 48:
                this.BrightnessPercent2 = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 49:
                this.Slider2Contrast = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 50:
                this.ContrastSlider2 = ((System.Windows.Controls.Slider)(target));
                this.ContrastSlider2.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnSliderValueChanged);
                this.ContrastSlider2.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.Slider_DragCompleted));
                return;
            case 51:
                this.ContrastPercent2 = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 52:
                this.stp_default2 = ((System.Windows.Controls.StackPanel)(target));
                return;
            case 53:
                this.btn_defaultm2 = ((System.Windows.Controls.Button)(target));
                this.btn_defaultm2.Click += new System.Windows.RoutedEventHandler(this.btn_defaultm2_Click);
                return;
            case 54:
                this.lbl_default2 = ((System.Windows.Controls.Label)(target));
                return;
            case 55:
                this.chkSyncBnC = ((System.Windows.Controls.CheckBox)(target));
                this.chkSyncBnC.Checked += new System.Windows.RoutedEventHandler(this.SyncOptionChanged);
                this.chkSyncBnC.Unchecked += new System.Windows.RoutedEventHandler(this.SyncOptionChanged);
                return;
            case 56:
                this.chkSyncMonitors = ((System.Windows.Controls.CheckBox)(target));
                this.chkSyncMonitors.Checked += new System.Windows.RoutedEventHandler(this.SyncOptionChanged);
                this.chkSyncMonitors.Unchecked += new System.Windows.RoutedEventHandler(this.SyncOptionChanged);
                return;
            case 57:
                this.lbl_mon1bright = ((System.Windows.Controls.Label)(target));
                return;
            case 58:
                this.lbl_mon1contrast = ((System.Windows.Controls.Label)(target));
                return;
            case 59:
                this.lbl_mon2bright = ((System.Windows.Controls.Label)(target));
                return;
            case 60:
                this.lbl_mon2contrast = ((System.Windows.Controls.Label)(target));
                return;
            case 61:
                this.___Image1_png_Copy = ((System.Windows.Controls.Image)(target));
                return;
            case 62:
                this.cardLayoutPresets = ((System.Windows.Controls.Border)(target));
                return;
            case 63:
                this.cardLayoutOptions = ((System.Windows.Controls.Border)(target));
                return;
            case 64:
                this.txtb_monlayout = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 65:
                this.txtb_choosealignment = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 66:
                this.brdr_ltleft = ((System.Windows.Controls.Border)(target));
                return;
            case 67:
                ((System.Windows.Controls.StackPanel)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.LayoutOption_Click);
                return;
            case 68:
                this.rbLayout_LMM = ((System.Windows.Controls.RadioButton)(target));
                return;
            case 69:
                this.img_ltmm = ((System.Windows.Controls.Image)(target));
                return;
            case 70:
                this.brdr_ltcenter = ((System.Windows.Controls.Border)(target));
                return;
            case 71:
                ((System.Windows.Controls.StackPanel)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.LayoutOption_Click);
                return;
            case 72:
                this.rbLayout_MLM = ((System.Windows.Controls.RadioButton)(target));
                return;
            case 73:
                this.img_mltm = ((System.Windows.Controls.Image)(target));
                return;
            case 74:
                this.brdr_ltright = ((System.Windows.Controls.Border)(target));
                return;
            case 75:
                ((System.Windows.Controls.StackPanel)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.LayoutOption_Click);
                return;
            case 76:
                this.rbLayout_MML = ((System.Windows.Controls.RadioButton)(target));
                return;
            case 77:
                this.img_mmlt = ((System.Windows.Controls.Image)(target));
                return;
            case 78:
                this.brdr_free = ((System.Windows.Controls.Border)(target));
                return;
            case 79:
                ((System.Windows.Controls.StackPanel)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.LayoutOption_Click);
                return;
            case 80:
                this.rbLayout_Free = ((System.Windows.Controls.RadioButton)(target));
                return;
            case 81:
                this.txtb_alignment = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 82:
                this.stck_verticalAlignment = ((System.Windows.Controls.StackPanel)(target));
                return;
            case 83:
                this.rbtn_alignTop = ((System.Windows.Controls.RadioButton)(target));
                this.rbtn_alignTop.Checked += new System.Windows.RoutedEventHandler(this.OnLayoutUiChanged);
                return;
            case 84:
                this.rbtn_alignCenter = ((System.Windows.Controls.RadioButton)(target));
                this.rbtn_alignCenter.Checked += new System.Windows.RoutedEventHandler(this.OnLayoutUiChanged);
                return;
            case 85:
                this.rbtn_alignBottom = ((System.Windows.Controls.RadioButton)(target));
                this.rbtn_alignBottom.Checked += new System.Windows.RoutedEventHandler(this.OnLayoutUiChanged);
                return;
            case 86:
                this.stkp_reverseMonitors = ((System.Windows.Controls.StackPanel)(target));
                return;
            case 87:
                this.btn_reverseDisplays = ((System.Windows.Controls.Button)(target));
                this.btn_reverseDisplays.Click += new System.Windows.RoutedEventHandler(this.btn_reverseDisplays_Click);
                return;
            case 88:
                this.lbl_reverseMonitors = ((System.Windows.Controls.Label)(target));
                return;
            case 89:
                this.cardPrimaryMonitor = ((System.Windows.Controls.Border)(target));
                return;
            case 90:
                this.txtb_primmon = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 91:
                this.txtb_chooseprimary = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 92:
                this.lbl_primaryMonitor = ((System.Windows.Controls.Label)(target));
                return;
            case 93:
                this.btn_display_setings = ((System.Windows.Controls.Button)(target));
                this.btn_display_setings.Click += new System.Windows.RoutedEventHandler(this.btn_display_setings_Click);
                return;
            case 94:
                this.lbl_wds = ((System.Windows.Controls.Label)(target));
                return;
            case 95:
                this.btn_refresh = ((System.Windows.Controls.Button)(target));
                this.btn_refresh.Click += new System.Windows.RoutedEventHandler(this.btn_refresh_Click);
                return;
            case 96:
                this.lbl_refresh = ((System.Windows.Controls.Label)(target));
                return;
            case 97:
                this.chkDarkMode = ((System.Windows.Controls.CheckBox)(target));
                this.chkDarkMode.Checked += new System.Windows.RoutedEventHandler(this.chkDarkMode_Checked);
                this.chkDarkMode.Unchecked += new System.Windows.RoutedEventHandler(this.chkDarkMode_Unchecked);
                return;
            case 98:
                this.txtb_status = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 99:
                this.btn_reset = ((System.Windows.Controls.Button)(target));
                this.btn_reset.Click += new System.Windows.RoutedEventHandler(this.btn_reset_Click);
                return;
            case 100:
                this.LoadingOverlay = ((System.Windows.Controls.Border)(target));
                return;
            case 101:
                this.SpinnerRotate = ((System.Windows.Media.RotateTransform)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
