/*
 * Runs the application's startup pipeline on the main window: it applies the language, detects
 * external monitors, applies monitor profiles, layout, per-monitor settings and the primary
 * display from the INI, verifies the result and optionally sends telemetry. The pipeline calls
 * monitor refreshes between the steps that can change the display set, and it inserts fixed delays
 * so later steps see the updated state. The native structs mirror the Win32 display-configuration
 * and display-device layouts that the display code passes to and from the OS. Progress goes out
 * through numbered ReportStartup steps 0 to 9, and the run ends with an integer exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using IniParser;
using IniParser.Model;
using Microsoft.Win32;
using MivoTec.Display;
using Serilog;
using WpfScreenHelper;
using static MivoTec.Helpers.ConnectionHelper;

namespace MivoTec
{
    public partial class MainWindow : Window
    {
        #region Native helpers

        /// <summary>
        /// Adapter identifier split into a low and a high half, as Win32 returns it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct LUID { public uint LowPart; public int HighPart; }

        [StructLayout(LayoutKind.Sequential)]
        struct DISPLAYCONFIG_2DREGION { public uint cx, cy; }

        [StructLayout(LayoutKind.Sequential)]
        struct POINTL { public int x, y; }

        [StructLayout(LayoutKind.Sequential)]
        struct RECTL { public int left, top, right, bottom; }

        /// <summary>
        /// Desktop-image mode data takes 40 bytes (8 for the point and 16 for each rect), so it
        /// fits inside the 48-byte mode union.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct DISPLAYCONFIG_DESKTOP_IMAGE_INFO
        {
            public POINTL PathSourceSize;
            public RECTL DesktopImageRegion;
            public RECTL DesktopImageClip;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct DISPLAYCONFIG_RATIONAL { public uint Numerator, Denominator; }

        /// <summary>
        /// The values must match the Win32 mode-info type codes, because the union in
        /// DISPLAYCONFIG_MODE_INFO is decoded according to this field.
        /// </summary>
        enum DISPLAYCONFIG_MODE_INFO_TYPE : uint
        {
            Source = 1,
            Target = 2,
            DesktopImage = 3,
        }

        /// <summary>
        /// modeInfoIdx is an index into the mode array returned together with the paths, not a mode
        /// value itself.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct DISPLAYCONFIG_PATH_SOURCE_INFO
        {
            public LUID adapterId; public uint id, modeInfoIdx, statusFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct DISPLAYCONFIG_PATH_TARGET_INFO
        {
            public LUID adapterId;
            public uint id, modeInfoIdx;
            public DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY outputTechnology;
            public DISPLAYCONFIG_ROTATION rotation;
            public DISPLAYCONFIG_SCALING scaling;
            public DISPLAYCONFIG_RATIONAL refreshRate;
            public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
            public uint targetAvailable, statusFlags;
        }

        /// <summary>
        /// Each path pairs one source (adapter output) with one target (connected display).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct DISPLAYCONFIG_PATH_INFO
        {
            public DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
            public DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
            public uint flags;
        }

        [StructLayout(LayoutKind.Explicit)]
        struct DISPLAYCONFIG_MODE_INFO_UNION
        {
            /// <summary>
            /// The union is kept as a raw 48-byte block, the size of its largest member (the target
            /// mode), so each DISPLAYCONFIG_MODE_INFO is 64 bytes. Its contents must be read
            /// according to infoType.
            /// </summary>
            [FieldOffset(0)][MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public byte[] data;
        }

        /// <summary>
        /// id and adapterId identify either a source or a target, depending on infoType.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct DISPLAYCONFIG_MODE_INFO
        {
            public DISPLAYCONFIG_MODE_INFO_TYPE infoType;
            public uint id; public LUID adapterId;
            public DISPLAYCONFIG_MODE_INFO_UNION modeInfo;
        }

        /// <summary>
        /// dmPositionX/Y, dmDisplayOrientation and dmDisplayFixedOutput sit in the slot Win32
        /// shares with printer paper fields; dmPelsWidth, dmPelsHeight and dmDisplayFrequency carry
        /// resolution and refresh rate.
        /// </summary>
        private struct DEVMODE
        {
            private const int CCHDEVICENAME = 32;
            private const int CCHFORMNAME = 32;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;

            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;

            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public string dmFormName;

            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;

            public int dmDisplayFlags;
            public int dmDisplayFrequency;

            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;

            public int dmPanningWidth;
            public int dmPanningHeight;
        }

        /// <summary>
        /// CharSet.Unicode makes the fixed strings marshal as UTF-16, matching the wide-character
        /// API; cb holds the struct size, which Win32 expects the caller to fill in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        #endregion



        #region Startup Pipeline

        private enum LayoutPreset { LMM, MLM, MML, FREE }
        private enum VerticalAlignMode { Top, Center, Bottom }
        /// <summary>
        /// [Layout] Preset and VerticalAlign as read from the INI.
        /// </summary>
        private sealed record LayoutSettings(LayoutPreset Preset, VerticalAlignMode VerticalAlign);
        /// <summary>
        /// Returns 0 on success and also when no monitors are found, and returns 2 when any
        /// exception escapes a step. The exception is logged and not rethrown. The finally block
        /// disposes _monitorMapper and sets it to null on every path, so the mapper is not
        /// available after one run.
        /// </summary>
        public async Task<int> RunLaunchPipelineAsync()

        {
            var sw = Stopwatch.StartNew();
            _log.Information("Engine pipeline: start");

            int exitCode = 0;

            try
            {
                // 0) Ensure selected language is applied BEFORE any user prompts can happen.
                string sLang = ReadLanguageFromIniOrDefault("EN");
                // This message is picked by hand because _lang.T is only used after
                // ApplyLanguageFromIniAsync has run. Codes outside the eight listed ones fall back
                // to English.
                string sLangMsg = sLang switch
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

                ReportStartup(0, sLangMsg);

                // ConfigureAwait(true) resumes on the captured context, which is the WPF
                // dispatcher when called from the UI thread, so the code after each await stays on
                // that thread.
                await ApplyLanguageFromIniAsync().ConfigureAwait(true);
                // 1) Build monitor map
                ReportStartup(1, _lang.T("Startup.Step1"));
                // When EnsureExtendedDesktopAsync reports true, the pipeline pauses 800 ms before
                // the monitor refresh.
                if (await EnsureExtendedDesktopAsync())
                {
                    await Task.Delay(800).ConfigureAwait(true);
                }
                ReportStartup(2, _lang.T("Startup.Step2"));
                await RefreshMonitorsAsync().ConfigureAwait(true);

                // Optional wrong-boot retry: if no external monitors were found, wait 3000 ms
                // and refresh once. Do not restart PC.
                if (externalMonitors.Count == 0)
                {
                    _log.Warning("Engine pipeline: no monitors detected, waiting 3000ms and retrying...");
                    await Task.Delay(3000).ConfigureAwait(true);
                    await RefreshMonitorsAsync().ConfigureAwait(true);
                }
                // A second empty result ends the run with exit code 0, not 2. The finally block
                // still logs the timing and disposes the mapper.
                if (externalMonitors.Count == 0)
                {
                    _log.Warning("Engine pipeline: still no monitors after retry, aborting gracefully.");
                    return exitCode;
                }

                // Stores the count seen after detection, before profiles and layout can change the
                // monitor set.
                _expectedExternalMonitorCount = externalMonitors.Count;
                // 2) Apply profiles + misc settings (rotation, HDR, pos) – first pass
                ReportStartup(3, _lang.T("Startup.Step3"));
                _log.Information("MonitorProfileApplier: starting, monitors={Count}", externalMonitors?.Count ?? -1);
                var monitorProfileApplier = new MonitorProfileApplier(IniFile);
                // The returned flag selects the settle delay: 2000 ms when it is true, otherwise
                // 500 ms.
                bool displayTopologyChanged = monitorProfileApplier.ApplyProfiles(externalMonitors);
                _log.Information("MonitorProfileApplier: done");

                // Extra settle time after DisplayConfig modes so EDID/monitor layout can settle before DDC probes.
                await Task.Delay(displayTopologyChanged ? 2000 : 500).ConfigureAwait(true);

                // 3) Refresh monitors again so our mapping sees final shape
                await RefreshMonitorsAsync().ConfigureAwait(true);

                // 4) Apply layout from INI (active monitors / custom layout)
                ReportStartup(4, _lang.T("Startup.Step4"));

                var layout = await ReadLayoutFromIniAsync().ConfigureAwait(true);
                ReportStartup(5, _lang.T("Startup.Step5"));

                // The callback receives a translation key, and every message it produces is
                // reported as step 6 with its translated text.
                await ApplyLayoutFromIniAsync(key => ReportStartup(6, _lang.T(key))).ConfigureAwait(true);

                // 5) Apply misc settings for active monitors (brightness/contrast, HDR/SDR, input, rotation, position, speakers, power, autosource)
                await RefreshMonitorsAsync().ConfigureAwait(true);

                ReportStartup(7, _lang.T("Startup.Step7"));
                await ApplyFromIniAllAsync().ConfigureAwait(true);

                // 6) Apply primary monitor at the end (so it can set correct primary from INI)
                ReportStartup(8, _lang.T("Startup.Step8"));

                // Only when ApplyPrimaryFromIni returns true does the pipeline wait 2500 ms and
                // refresh again, so the verification below sees the new primary.
                if (ApplyPrimaryFromIni(data: null))
                {
                    await Task.Delay(2500).ConfigureAwait(true);
                    await RefreshMonitorsAsync().ConfigureAwait(true);
                }

                await VerifyDesiredStateAsync().ConfigureAwait(true);

                ReportStartup(9, _lang.T("Startup.Step9"));


                // Telemetry runs only when it is configured. Failures inside it reach the outer
                // catch and turn the exit code into 2.
                if (TelemetryConfig.IsConfigured)
                {
                    string endpoint = TelemetryConfig.Url;
                    bool acceptAny = TelemetryConfig.AcceptAnyCertificate;

                    // Snapshot what we just boot into
                    var monitors = externalMonitors.ToList();

                    // The INI is read again from disk here for the brightness/contrast values.
                    IniParser.FileIniDataParser parser = new();
                    IniData ini = parser.ReadFile(IniFile);

                    // Keyed by serial number, so a later monitor with the same serial overwrites
                    // an earlier one. Monitors with a blank serial are left out.
                    Dictionary<string, (int Brightness, int Contrast)> brightContrastMapReadToSend = new();

                    // Build Telemetry brightness/contrast map
                    foreach (var (m, i) in monitors.Select((monitor, index) => (monitor, index)))
                    {
                        if (string.IsNullOrWhiteSpace(m.SerialNumber))
                            continue;

                        // The monitor's position i in the snapshot is passed along with the
                        // monitor; only the first two tuple values are used.
                        var (brightness, contrast, _, _) = ResolveBrightnessContrast(ini, m, i);
                        brightContrastMapReadToSend[m.SerialNumber] = (brightness, contrast);
                    }

                    _log.Information("Engine pipeline: waiting for DDC to settle...");
                    await Task.Delay(500).ConfigureAwait(true);


                    // Sends the ToList copy taken above, so later changes to externalMonitors do
                    // not alter what is reported.
                    await TelemetrySender.SendAsync(monitors, _monitorMapper, endpoint, acceptAny, brightContrastMapReadToSend).ConfigureAwait(true);
                    _log.Information("Engine pipeline: telemetry sent.");
                }

                exitCode = 0;
                _log.Information("Engine pipeline: completed OK");
            }
            catch (Exception ex)
            {
                // Any failure in the steps above maps to exit code 2.
                exitCode = 2;
                _log.Error(ex, "Engine pipeline failed");
            }
            finally
            {
                // The elapsed time covers the whole run, including an early return or a failure.
                sw.Stop();
                _log.Information("Engine pipeline: finished in {ElapsedMs} ms (exitCode={ExitCode})",
                    sw.ElapsedMilliseconds, exitCode);
                // A dispose failure is only logged as a warning. The inner finally clears the
                // field whether or not Dispose throws.
                try { _monitorMapper?.Dispose(); }
                catch (Exception ex) { _log.Warning(ex, "Engine pipeline: MonitorMapper dispose failed (ignored)."); }
                finally { _monitorMapper = null; }
            }

            return exitCode;
        }
        #endregion
    }
}
