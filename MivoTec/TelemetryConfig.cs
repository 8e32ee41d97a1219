/*
 * Loads optional telemetry settings from an INI file in the machine-wide common application data
 * folder into static properties that the rest of the app reads. Load must run before those
 * properties are used. Until then, and whenever the file is absent, Url stays null, IsConfigured
 * is false and the other properties keep their defaults. Each key is read from the Telemetry
 * section and trimmed, and a read failure is logged rather than thrown.
 */
using System;
using System.IO;
using IniParser;
using Serilog;

namespace MivoTec;

/// <summary>
/// Reads <c>%ProgramData%\QUASALIX Software\MivoTec\telemetry.ini</c>, section
/// [Telemetry], and exposes the telemetry server URL, the tenant id, an optional
/// API key, the certificate setting and the interval. Telemetry stays disabled
/// when the file is missing or the Url is empty.
/// </summary>
public static class TelemetryConfig
{
    private static readonly ILogger _log = Log.ForContext(typeof(TelemetryConfig));

    /// <summary>
    /// The common application data folder is shared by all users, so every account on the machine
    /// reads the same file.
    /// </summary>
    private static readonly string FilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "QUASALIX Software", "MivoTec", "telemetry.ini");

    public static string? Url { get; private set; }
    public static string TenantId { get; private set; } = "default";
    /// <summary>
    /// Optional API key from telemetry.ini; empty when not configured.
    /// </summary>
    public static string ApiKey { get; private set; } = "";
    /// <summary>
    /// True when telemetry.ini sets AcceptAnyCertificate to "Yes" (case-insensitive).
    /// </summary>
    public static bool AcceptAnyCertificate { get; private set; }
    /// <summary>
    /// Interval from telemetry.ini [Telemetry] IntervalMinutes. Defaults to 15 when
    /// the key is absent or not a positive number.
    /// </summary>
    public static int IntervalMinutes { get; private set; } = 15;

    /// <summary>
    /// A Url made only of spaces counts as not configured.
    /// </summary>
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
            var data = new FileIniDataParser().ReadFile(FilePath);
            // The null-conditional chain turns a missing section or key into a null Url instead of
            // an exception.
            Url = data["Telemetry"]?["Url"]?.Trim();

            // ApiKey is optional in telemetry.ini.
            var apiKey = data["Telemetry"]?["ApiKey"]?.Trim();
            // Blank values leave the current value in place, so ApiKey stays empty unless a
            // non-blank key is given.
            if (!string.IsNullOrWhiteSpace(apiKey)) { ApiKey = apiKey!; }
            // Logs only whether a key is present, never the key itself.
            _log.Information("TelemetryConfig: ApiKey configured: {HasKey}", !string.IsNullOrWhiteSpace(ApiKey));

            // TenantId is optional: absent keeps the "default" tenant.
            var tenant = data["Telemetry"]?["TenantId"]?.Trim();
            if (!string.IsNullOrWhiteSpace(tenant)) { TenantId = tenant!; }
            _log.Information("TelemetryConfig: TenantId={TenantId}", TenantId);

            // Case-insensitive: "Yes" and "YES" are both accepted.
            AcceptAnyCertificate = string.Equals(
                data["Telemetry"]?["AcceptAnyCertificate"]?.Trim(), "Yes", StringComparison.OrdinalIgnoreCase);
            // Non-numeric, zero or negative values keep the previous interval: "0" or "ten" leave
            // 15, while "30" sets 30.
            if (int.TryParse(data["Telemetry"]?["IntervalMinutes"]?.Trim(), out int interval) && interval > 0)
            {
                IntervalMinutes = interval;
            }
            _log.Information("TelemetryConfig: loaded from {Path} — Url={Url}, Interval={Min}min, AcceptAnyCert={Cert}",
                FilePath, Url, IntervalMinutes, AcceptAnyCertificate);
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "TelemetryConfig: failed to read telemetry.ini — telemetry disabled.");
        }
    }
}
