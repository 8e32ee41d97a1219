/*
 * The telemetry server settings of the machine: section [Telemetry] of telemetry.ini in the common
 * application data folder (MivoTecPaths.TelemetryIniFile), with the keys the main app's
 * TelemetryConfig reads: Url, ApiKey, TenantId (blank gives "default") and AcceptAnyCertificate
 * ("Yes" in any case). A missing file or a blank Url leaves telemetry unconfigured; a read failure
 * is logged and gives the same.
 */
using MivoTec.Core.Configuration;
using Serilog;

namespace MivoTec.Agent;

internal sealed class TelemetrySettings
{
    private static readonly ILogger _log = Log.ForContext<TelemetrySettings>();

    public string Url { get; private init; } = "";
    public string ApiKey { get; private init; } = "";
    public string TenantId { get; private init; } = "default";
    public bool AcceptAnyCertificate { get; private init; }

    public bool IsConfigured => !string.IsNullOrWhiteSpace(Url);

    public static TelemetrySettings Load()
    {
        try
        {
            var ini = IniStore.Read(MivoTecPaths.TelemetryIniFile);
            return new TelemetrySettings
            {
                Url = IniValues.Get(ini, "Telemetry", "Url") ?? "",
                ApiKey = IniValues.Get(ini, "Telemetry", "ApiKey") ?? "",
                TenantId = IniValues.Get(ini, "Telemetry", "TenantId") ?? "default",
                AcceptAnyCertificate = string.Equals(IniValues.Get(ini, "Telemetry", "AcceptAnyCertificate"), "Yes", StringComparison.OrdinalIgnoreCase),
            };
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Could not read {Path}; telemetry off.", MivoTecPaths.TelemetryIniFile);
            return new TelemetrySettings();
        }
    }
}
