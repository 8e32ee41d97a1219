/*
 * Helpers for the main window: reading the layout preset and vertical alignment from the INI file
 * with fallbacks, scanning active display paths to count clone groups, moving a display's origin,
 * switching from duplicate to extend and waiting for the displays to settle, and following Windows
 * theme changes. Static fields hold the paths, logger and INI locks shared by every instance.
 * Small arithmetic helpers work on display snapshots, and nested types carry startup steps, queued
 * monitor updates and a scope that shows and hides the busy overlay.
 */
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
using IniParser;
using IniParser.Model;
using Microsoft.Win32;
using MivoTec.Core.Configuration;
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
        private static readonly string IniDir = MivoTecPaths.IniFolder;
        private static readonly string IniFile = MivoTecPaths.IniFile;
        private static readonly string ProgramDataDir = MivoTecPaths.LicenseFolder;
        private static readonly string LogDir = MivoTecPaths.LogFolder;
        private static readonly string LogFile = IOPath.Combine(LogDir, "MivoTec-.log");
        private static readonly string MgmtPath = MivoTecPaths.IniFolder;
        /// <summary>
        /// Unlike the other paths, this one is built directly under CommonApplicationData rather
        /// than taken from MivoTecPaths.
        /// </summary>
        private static readonly string MessageDir = IOPath.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "QUASALIX Software",
            "MivoTec");
        private static readonly ILogger _log = Log.ForContext<MainWindow>();
        /// <summary>
        /// Each semaphore starts with one free slot, so it admits one holder at a time.
        /// </summary>
        private static readonly SemaphoreSlim _iniSemaphore = new SemaphoreSlim(1, 1);
        private static readonly SemaphoreSlim _iniWriteLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// The "Global\\" prefix places a named mutex in the global kernel namespace, so it is
        /// visible across sessions.
        /// </summary>
        private static readonly string _iniMutexName = "Global\\QUASALIX.MivoTec.IniWriteLock";

        // Layout readback: keep legacy Top/Center/Bottom for persisted INI and UI presets.
        private LayoutSettings ReadLayoutFromIni()
        {
            // These defaults, LMM with Top, are returned whenever the file is missing or cannot be
            // read.
            var layout = new LayoutSettings(LayoutPreset.LMM, VerticalAlignMode.Top);

            // A blank path or a missing file only logs a warning and shows no error to the user.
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
                // Any other exception also falls back to the defaults. The specific catches above
                // must stay first so they get their own messages. Exception details are not
                // logged.
                _log.Error("Unexpected INI error. Using default layout.");
                ShowUserError("An unexpected configuration error occurred. Default layout settings were applied.");
                return layout;
            }

            // A missing section or key gives null and falls back to LMM. Text is trimmed and
            // upper-cased, so " mlm " selects MLM, and unknown text also becomes LMM.
            string? presetStr = data["Layout"]?["Preset"];
            LayoutPreset preset = (presetStr ?? "LMM").Trim().ToUpperInvariant() switch
            {
                "MLM" => LayoutPreset.MLM,
                "MML" => LayoutPreset.MML,
                "FREE" => LayoutPreset.FREE,
                _ => LayoutPreset.LMM,
            };

            string? valignStr = data["Layout"]?["VerticalAlign"];
            // "MIDDLE" is accepted as an alias for Center. Empty or unknown text becomes Top.
            VerticalAlignMode verticalAlignment = (valignStr ?? "").Trim().ToUpperInvariant() switch
            {
                "BOTTOM" => VerticalAlignMode.Bottom,
                "CENTER" => VerticalAlignMode.Center,
                "MIDDLE" => VerticalAlignMode.Center,
                "TOP" => VerticalAlignMode.Top,
                _ => VerticalAlignMode.Top,
            };

            return new LayoutSettings(preset, verticalAlignment);
        }

        // ---------- Clone groups ----------
        // Live topology scan of the active display paths.
        private static bool TryGetCloneGroupCount(out int cloneGroupCount)
        {
            const uint QDC_ONLY_ACTIVE_PATHS = 0x00000002;

            cloneGroupCount = 0;
            uint pathCount;
            uint modeCount;
            // A nonzero return is a Win32 error. Zero paths also counts as failure, so a caller
            // never reads 0 clone groups from a scan that found nothing.
            if (GetDisplayConfigBufferSizes(QDC_ONLY_ACTIVE_PATHS, out pathCount, out modeCount) != 0 || pathCount == 0)
            {
                return false;
            }

            var paths = new DISPLAYCONFIG_PATH_INFO[pathCount];
            // The mode array always has at least one element, so a real array is passed even when
            // the mode count is 0.
            var modes = new DISPLAYCONFIG_MODE_INFO[modeCount > 0 ? modeCount : 1];
            // QueryDisplayConfig can lower pathCount to the number of entries it actually filled,
            // which is why the grouping below takes only that many.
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

            // Example: three paths where two share adapter LUID and source id give one group of
            // two, so the count is 1. A single display gives 0 and still returns true.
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

            // Only the first RadioButton child is checked. Panels without one, or a sender that is
            // not a StackPanel, are ignored.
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
            // dmSize must hold the structure size before EnumDisplaySettings will fill it.
            dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            if (!EnumDisplaySettings(displayName, ENUM_CURRENT_SETTINGS, ref dm))
            {
                return false;
            }

            // Setting dmFields to DM_POSITION alone makes ChangeDisplaySettingsEx apply only the
            // new origin and keep the rest of the current mode.
            dm.dmFields = DM_POSITION;
            dm.dmPositionX = x;
            dm.dmPositionY = y;
            // CDS_UPDATEREGISTRY applies the change and also stores it in the registry. Any result
            // other than DISP_CHANGE_SUCCESSFUL returns false.
            return ChangeDisplaySettingsEx(displayName, ref dm, IntPtr.Zero, CDS_UPDATEREGISTRY, IntPtr.Zero)
                   == DISP_CHANGE_SUCCESSFUL;
        }

        // ---------- Duplicate -> Extend ----------
        private async Task<bool> TrySwitchToExtendAsync()
        {
            _log.Warning("Projection mode contains a clone group — switching to Extend (DisplaySwitch).");
            try
            {
                // The process is started without waiting for it to exit. Success is judged
                // afterwards by re-checking the display mode, not by the exit code.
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

            // Two settle waits separated by a fixed delay give the topology time to change.
            // ConfigureAwait(true) resumes on the UI context, so the caller can touch controls
            // afterwards.
            await WaitForDisplaySettleAsync(4000, CancellationToken.None).ConfigureAwait(true);
            await Task.Delay(500).ConfigureAwait(true);
            await WaitForDisplaySettleAsync(2000, CancellationToken.None).ConfigureAwait(true);
            // True means duplicate mode is no longer detected after the waits.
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

            // ConfigureAwait(false) lets the continuations run off the UI thread. Callers must
            // dispatch before touching controls after awaiting this method.
            await WaitForDisplaySettleAsync(4000, CancellationToken.None).ConfigureAwait(false);
            await Task.Delay(400).ConfigureAwait(false);
            await WaitForDisplaySettleAsync(2000, CancellationToken.None).ConfigureAwait(false);
            return !IsDuplicateMode();
        }

        private void ReportStartupMessage(string key)
        {
            // Every message reported here uses step index 6, with the text localized from the
            // given key.
            ReportStartup(6, _lang.T(key));
        }

        // Follows the Windows light/dark setting when the INI says so.
        private nint WndProcHook(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            // On WM_SETTINGCHANGE, lParam points to a string naming the changed area, and
            // "ImmersiveColorSet" marks a colour or theme change. The INI is read again on every
            // matching message.
            if (msg == WM_SETTINGCHANGE
                && string.Equals(Marshal.PtrToStringUni(lParam), "ImmersiveColorSet", StringComparison.Ordinal)
                && IniWindowsModeIsYes(IniFile))
            {
                ApplyThemeFromEffectiveMode();
            }

            // handled is never set, so the message always continues to normal processing.
            return IntPtr.Zero;
        }

        private static int HeightDelta(DispSnap? refSnap, DispSnap? target)
        {
            if (refSnap != null && target != null)
            {
                // Example: reference height 1080 and target height 720 give 360. If either
                // snapshot is null, the result is 0.
                return refSnap.H - target.H;
            }

            return 0;
        }

        private static int OffsetAbove(DispSnap? target)
        {
            if (target != null)
            {
                // A negative height puts the target directly above the origin. For example, H 1080
                // gives -1080.
                return -target.H;
            }

            return 0;
        }

        private static void WriteBrightnessContrast(IniData data, string section, int brightness, int contrast)
        {
            // The section is created first so the indexer assignments below have a section to
            // write into. Only the in-memory data changes, and saving is up to the caller.
            if (!data.Sections.ContainsSection(section))
            {
                data.Sections.AddSection(section);
            }

            data[section]["Brightness"] = brightness.ToString(CultureInfo.InvariantCulture);
            data[section]["Contrast"] = contrast.ToString(CultureInfo.InvariantCulture);
        }

        // Returns the candidate with the strictly lower score; a tie or no match yields none.
        private static (DispSnap? display, int score) Pick(DispSnap? first, int firstScore, DispSnap? second, int secondScore)
        {
            // int.MaxValue serves as the "no match" score. Examples: (A,5) and (B,9) give A. (A,5)
            // and (B,5) give none. (A,MaxValue) and (B,3) give B.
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
            /// <summary>
            /// Both values are nullable so an update can carry brightness, contrast or both.
            /// </summary>
            public int? Brightness;
            public int? Contrast;
        }

        private sealed class PendingUpdate
        {
            public Slider Slider { get; init; } = null!;
            /// <summary>
            /// Holds the slider, a one-byte code and the monitor index for one queued change.
            /// </summary>
            public byte VcpCode { get; init; }
            public int MonitorIndex { get; init; }
        }

        /// <summary>
        /// Shows the busy overlay when constructed and hides it on DisposeAsync, which suits an
        /// await using block.
        /// </summary>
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

                // The flag is set before the await, so a second dispose during the hide returns at
                // once and BusyHideAsync runs only once.
                _disposed = true;
                await _owner.BusyHideAsync(300);
            }
        }
    }
}
