/*
 * Holds process-wide telemetry settings that Load reads once from telemetry.ini under the common
 * application data folder. IsConfigured is true only after a load that finds a non-blank Url. The
 * other settings keep their defaults when the file or a key is missing or invalid: tenant default,
 * 15 minutes, an empty ApiKey and AcceptAnyCertificate false.
 */
using IniParser;
using Serilog;
using System;
using System.IO;

namespace MivoTec
{
    public static class TelemetryConfig
    {
        private static readonly ILogger _log = Log.ForContext(typeof(TelemetryConfig));

        private static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "QUASALIX Software", "MivoTec", "telemetry.ini");

        public static string TenantId { get; private set; } = "default";
        public static string Url { get; private set; }
        public static int IntervalMinutes { get; private set; } = 15;
        public static string ApiKey { get; private set; } = "";
        public static bool AcceptAnyCertificate { get; private set; }
        public static bool IsConfigured => !string.IsNullOrWhiteSpace(Url);

        public static void Load()
        {
            if (!File.Exists(FilePath))
            {
                _log.Information("TelemetryConfig: no telemetry.ini found at {Path} — telemetry disabled.", FilePath);
                return;
            }

            try
            {
                var parser = new FileIniDataParser();
                var data = parser.ReadFile(FilePath);

                // Url is assigned even when absent, which leaves it null and IsConfigured false.
                // ApiKey and TenantId below change only for non-blank values.
                Url = data["Telemetry"]?["Url"]?.Trim();

                var key = data["Telemetry"]?["ApiKey"]?.Trim();
                if (!string.IsNullOrWhiteSpace(key)) ApiKey = key;
                // Logs only whether a key exists, never the key itself.
                _log.Information("TelemetryConfig: ApiKey configured: {HasKey}", !string.IsNullOrWhiteSpace(ApiKey));

                var tenantId = data["Telemetry"]?["TenantId"]?.Trim();
                if (!string.IsNullOrWhiteSpace(tenantId)) TenantId = tenantId;
                _log.Information("TelemetryConfig: TenantId={TenantId}", TenantId);

                // Only the word Yes, in any case, turns this on; true or 1 leave it false.
                AcceptAnyCertificate = string.Equals(
                    data["Telemetry"]?["AcceptAnyCertificate"]?.Trim(), "Yes", StringComparison.OrdinalIgnoreCase);

                // Zero, negative or non-numeric values keep the previous interval, so
                // IntervalMinutes=0 keeps 15.
                if (int.TryParse(data["Telemetry"]?["IntervalMinutes"]?.Trim(), out int min) && min > 0)
                    IntervalMinutes = min;

                _log.Information("TelemetryConfig: loaded from {Path} — Url={Url}, Interval={Min}min, AcceptAnyCert={Cert}",
                    FilePath, Url, IntervalMinutes, AcceptAnyCertificate);
            }
            catch (Exception ex)
            {
                // Values assigned before the exception stay in effect.
                _log.Warning(ex, "TelemetryConfig: failed to read telemetry.ini — telemetry disabled.");
            }
        }
    }
}
