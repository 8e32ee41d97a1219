/*
 * Queries the WMI WmiMonitorID class and maps each active monitor, by a device key derived from
 * its instance name, to the serial number and friendly name decoded from its EDID code-unit
 * arrays. Any exception is logged as a warning, and whatever entries were collected before it,
 * possibly none, are still returned.
 */
using System.Management;
using Serilog;

namespace MivoTec.Core.Hardware;

internal readonly record struct WmiMonitorId(string? SerialNumber, string? FriendlyName);

internal static class WmiMonitorIds
{
    private static readonly ILogger _log = Log.ForContext(typeof(WmiMonitorIds));

    private static readonly TimeSpan QueryTimeout = TimeSpan.FromSeconds(5);

    public static IReadOnlyDictionary<string, WmiMonitorId> Read()
    {
        // Keys compare case-insensitively, so lookups in any casing match.
        var byDeviceKey = new Dictionary<string, WmiMonitorId>(StringComparer.OrdinalIgnoreCase);

        try
        {
            var scope = new ManagementScope(@"\\.\root\wmi");
            scope.Connect();
            var query = new ObjectQuery(
                "SELECT InstanceName, SerialNumberID, UserFriendlyName, Active FROM WmiMonitorID");
            using var searcher = new ManagementObjectSearcher(
                scope, query, new System.Management.EnumerationOptions { Timeout = QueryTimeout, ReturnImmediately = false });
            using var results = searcher.Get();
            foreach (ManagementObject result in results)
            {
                // Each result object is disposed right after it is read.
                using (result)
                {
                    // Skips entries whose Active value is false, null or not a boolean.
                    if (result["Active"] is not true) continue;
                    var key = DeviceKeys.FromWmiInstanceName(result["InstanceName"] as string);
                    // Entries whose derived key is empty are dropped.
                    if (key.Length == 0) continue;
                    // If two active entries yield the same key, the later one overwrites the
                    // earlier.
                    byDeviceKey[key] = new WmiMonitorId(
                        DecodeEdidString(result["SerialNumberID"]),
                        DecodeEdidString(result["UserFriendlyName"]));
                }
            }
        }
        catch (Exception ex)
        {
            // Without WMI, discovery still works, but serial numbers are unavailable.
            _log.Warning(ex, "WMI monitor query failed; serial numbers may be unavailable.");
        }
        return byDeviceKey;
    }

    private static string? DecodeEdidString(object? raw)
    {
        // Anything other than a ushort array, including null, yields null.
        if (raw is not ushort[] codeUnits) return null;
        // Stops at the first zero code unit, then trims; for example {65, 66, 0, 67} becomes "AB".
        var decoded = new string(codeUnits
            .TakeWhile(c => c != 0)
            .Select(c => (char)c)
            .ToArray())
            .Trim();
        // Empty or whitespace-only text becomes null, so callers never see an empty string.
        return decoded.Length == 0 ? null : decoded;
    }
}
