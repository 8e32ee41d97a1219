/*
 * Posts one JSON record per monitor that has a serial number to a telemetry endpoint. Brightness
 * and contrast are read over DDC/CI, resolution and refresh rate come from the Win32 display
 * settings, and firmware and connection come from the MonitorMapper. SendAsync handles each
 * monitor in its own try block, so a failed read or request is logged and the loop moves on.
 * Brightness or contrast that read as zero or failed fall back to an optional cache keyed by
 * serial. Tenant and API key come from TelemetryConfig, which has to be loaded first for them to
 * take effect.
 */
using MivoTec.Core.Hardware;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace MivoTec
{
    public static class TelemetrySender
    {
        private static readonly ILogger _log = Log.ForContext(typeof(TelemetrySender));

        /// <summary>
        /// One client is shared by all sends, with a 10-second timeout. The callback accepts a
        /// certificate without policy errors, or any certificate while
        /// TelemetryConfig.AcceptAnyCertificate is set. It reads the flag at each validation, so a
        /// later Load still takes effect.
        /// </summary>
        private static readonly HttpClient _http = new(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                errors == SslPolicyErrors.None || TelemetryConfig.AcceptAnyCertificate
        })
        {
            Timeout = TimeSpan.FromSeconds(10)
        };

        /// <summary>
        /// Serialized by JsonContent.Create with web defaults, so property names go out in camel
        /// case and unread values as null.
        /// </summary>
        private sealed class MonitorPayload
        {
            public string TenantId { get; set; } = "default";
            public string SerialNumber { get; set; } = "";
            public string Hostname { get; set; } = "";
            public string? Model { get; set; }
            public string? Connection { get; set; }
            public string? Firmware { get; set; }
            public string? Resolution { get; set; }
            public int? RefreshRate { get; set; }
            public int? Brightness { get; set; }
            public int? Contrast { get; set; }
        }

        public static async Task SendAsync(
            IEnumerable<MonitorMapper.MonitorInfo> monitors,
            MonitorMapper monitorMapper,
            string apiBaseUrl,
            bool acceptAnyCert = false,
            IReadOnlyDictionary<string, (int brightness, int contrast)>? iniFallback = null)
        {
            // With no base URL, nothing is read from the monitors and nothing is sent.
            if (string.IsNullOrWhiteSpace(apiBaseUrl))
            {
                _log.Debug("TelemetrySender: no API URL configured, skipping.");
                return;
            }

            var hostname = Environment.MachineName;
            // A trailing slash on the base is removed first, so bases with and without one both
            // end in a single /api/telemetry.
            var endpoint = apiBaseUrl.TrimEnd('/') + "/api/telemetry";

            foreach (var monitor in monitors)
            {
                // The serial identifies the record and keys the fallback cache, so monitors
                // without one are skipped entirely.
                if (string.IsNullOrWhiteSpace(monitor.SerialNumber))
                {
                    _log.Debug("TelemetrySender: skipping monitor without serial: {Name}", monitor.Name);
                    continue;
                }

                try
                {
                    int? brightness = null;
                    int? contrast = null;

                    if (DdcByDisplay.TryReadVcp(monitor.DisplayDeviceName, 0x10, out int bRaw, out _))
                    {
                        // Only the low byte of the raw value is kept: a raw 0x0150 (336) gives
                        // 0x50, so brightness is 80. A zero is treated as unreliable and leaves
                        // brightness null.
                        int bVal = bRaw & 0xFF;
                        if (bVal > 0)
                            brightness = bVal;
                        else
                            _log.Warning("TelemetrySender: brightness is 0 for {Serial} ({Model}) — monitor may not support DDC/CI", monitor.SerialNumber, monitor.Name);
                    }
                    else
                    {
                        _log.Warning("TelemetrySender: brightness read failed for {Serial} ({Model})", monitor.SerialNumber, monitor.Name);
                    }

                    if (DdcByDisplay.TryReadVcp(monitor.DisplayDeviceName, VcpCodes.Contrast, out int cRaw, out _))
                    {
                        // Same low-byte rule as brightness; zero or a failed read leaves contrast
                        // null and is logged only at debug level.
                        int cVal = cRaw & 0xFF;
                        if (cVal > 0)
                            contrast = cVal;
                        else
                            _log.Debug("TelemetrySender: contrast is 0 for {Serial} — dynamic contrast or not supported", monitor.SerialNumber);
                    }
                    else
                    {
                        _log.Debug("TelemetrySender: contrast read failed for {Serial} — dynamic contrast or not supported", monitor.SerialNumber);
                    }

                    // Fallback naar INI-cache als DDC 0 heeft gerapporteerd of faalde
                    if (iniFallback != null && iniFallback.TryGetValue(monitor.SerialNumber ?? "", out var cached))
                    {
                        // Brightness and contrast are replaced independently, and the cached
                        // numbers are used as they are, even when they are zero.
                        if (brightness is null or 0)
                        {
                            _log.Information("TelemetrySender: DDC brightness onbetrouwbaar voor {Serial}, INI-waarde gebruikt ({B})",
                                monitor.SerialNumber, cached.brightness);
                            brightness = cached.brightness;
                        }
                        if (contrast is null or 0)
                        {
                            _log.Information("TelemetrySender: DDC contrast onbetrouwbaar voor {Serial}, INI-waarde gebruikt ({C})",
                                monitor.SerialNumber, cached.contrast);
                            contrast = cached.contrast;
                        }
                    }

                    // The returned bool is ignored; on failure, resolution and refresh rate stay
                    // null in the payload.
                    TryReadDisplaySettings(monitor.DisplayDeviceName, out var resolution, out var refreshRate);

                    var firmware = monitorMapper.GetFirmware(monitor);
                    if (firmware != null) firmware = Last3(firmware);
                    // Only the connection string is used; the second output is discarded.
                    var connection = monitorMapper.GetConnection(monitor, out _);

                    var payload = new MonitorPayload
                    {
                        TenantId = TelemetryConfig.TenantId,
                        SerialNumber = monitor.SerialNumber,
                        Hostname = hostname,
                        Model = monitor.Name,
                        Connection = connection,
                        Firmware = firmware,
                        Resolution = resolution,
                        RefreshRate = refreshRate,
                        Brightness = brightness,
                        Contrast = contrast
                    };

                    var request = new HttpRequestMessage(HttpMethod.Post, endpoint)
                    {
                        Content = JsonContent.Create(payload)
                    };
                    // The X-Api-Key header is added only when a key is configured.
                    if (!string.IsNullOrWhiteSpace(TelemetryConfig.ApiKey))
                        request.Headers.Add("X-Api-Key", TelemetryConfig.ApiKey);
                    var response = await _http.SendAsync(request);

                    // A non-success status is only logged, with no retry, and the next monitor is
                    // sent regardless.
                    if (response.IsSuccessStatusCode)
                        _log.Information("TelemetrySender: sent {Serial} -> OK", monitor.SerialNumber);
                    else
                        _log.Warning("TelemetrySender: server returned {Code} for {Serial}", (int)response.StatusCode, monitor.SerialNumber);
                }
                catch (Exception ex)
                {
                    _log.Warning(ex, "TelemetrySender: failed to send telemetry for {Serial}", monitor.SerialNumber);
                }
            }
        }

        /// <summary>
        /// The display DEVMODEW; EnumDisplaySettings is bound to its W entry point, so strings are
        /// UTF-16 on every OS.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMODE
        {
            private const int CCHDEVICENAME = 32;
            private const int CCHFORMNAME = 32;

            /// <summary>
            /// Field order and types follow the Win32 DEVMODEW layout, and dmSize is computed from
            /// this struct. Adding, removing or reordering fields changes what the native call
            /// writes into it.
            /// </summary>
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

        [DllImport("user32.dll", EntryPoint = "EnumDisplaySettingsW", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool EnumDisplaySettings(string? lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        /// <summary>
        /// Passed as the mode number, this asks for the mode currently in use rather than an entry
        /// from the list of supported modes.
        /// </summary>
        private const int ENUM_CURRENT_SETTINGS = -1;

        private static bool TryReadDisplaySettings(string? displayName, out string? resolution, out int? refreshRate)
        {
            resolution = null;
            refreshRate = null;

            var devMode = new DEVMODE();
            // dmSize must be set before the call so the API knows how large the structure is;
            // dmDriverExtra stays 0.
            devMode.dmSize = (short)Marshal.SizeOf<DEVMODE>();

            if (!EnumDisplaySettings(displayName, ENUM_CURRENT_SETTINGS, ref devMode))
                return false;

            // A 2560 by 1440 mode at 144 Hz gives the string 2560x1440 and a refresh rate of 144.
            resolution = $"{devMode.dmPelsWidth}x{devMode.dmPelsHeight}";
            refreshRate = devMode.dmDisplayFrequency;
            return true;
        }

        /// <summary>
        /// Strips every non-digit, then keeps at most the last three. V1.0.23 becomes 1023 and then
        /// 023, and input without digits yields an empty string rather than null.
        /// </summary>
        private static string? Last3(string? fw)
        {
            if (fw == null) return null;
            var digits = System.Text.RegularExpressions.Regex.Replace(fw, "[^0-9]", "");
            return digits.Length <= 3 ? digits : digits[^3..];
        }
    }
}
