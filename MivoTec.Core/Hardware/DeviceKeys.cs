/*
 * Reduces the two encodings of a monitor's device identity, DISPLAYCONFIG target paths and WMI
 * instance names, to one uppercase key so records from both sources can be matched.
 */
using MivoTec.Core.Hardware.Native;

namespace MivoTec.Core.Hardware;

/// <summary>
/// Shared identity normalization for DISPLAYCONFIG target device paths and WMI monitor instances.
/// </summary>
internal static class DeviceKeys
{
    /// <summary>
    /// Collapse either encoding to plain <c>PNP_ID\Instance</c>.
    /// DISPLAYCONFIG gives <c>\\?\DISPLAY#DELAF10#5&amp;2aa30cfd&amp;0&amp;UID4478#{e6f07b5f-…}</c>;
    /// <c>WmiMonitorID.InstanceName</c> gives <c>DISPLAY\DELAF10\5&amp;2aa30cfd&amp;0&amp;UID4478_0</c>
    /// (with a trailing <c>_0</c>). Both become <c>DISPLAY\DELAF10\5&amp;2aa30cfd&amp;0&amp;UID4478</c>.
    /// </summary>
    public static string FromDevicePath(string monitorDevicePath)
    {
        if (string.IsNullOrWhiteSpace(monitorDevicePath))
            return "";

        var key = monitorDevicePath.Trim();
        if (key.StartsWith(@"\\?\", StringComparison.Ordinal))
            key = key[4..];

        // Everything from "#{" onward is dropped. Without that marker the whole remaining path is
        // kept.
        var instanceGuidStart = key.IndexOf("#{", StringComparison.Ordinal);
        if (instanceGuidStart >= 0)
            key = key[..instanceGuidStart];

        // Only after trimming are the remaining '#' separators turned into backslashes.
        return key.Replace('#', '\\').ToUpperInvariant();
    }

    public static string FromWmiInstanceName(string instanceName)
    {
        if (string.IsNullOrWhiteSpace(instanceName))
            return "";

        var key = instanceName.Trim();
        // Suffix like _0 is Windows' instance index; DISPLAYCONFIG paths omit it.
        var suffix = key.LastIndexOf('_');
        // Only an underscore after the last backslash counts as the suffix. Example: A\B\C_0
        // becomes A\B\C, while A_B\C stays unchanged. The suffix > 0 test ignores a leading
        // underscore.
        if (suffix > 0 && suffix > key.LastIndexOf('\\'))
            key = key[..suffix];

        return key.ToUpperInvariant();
    }
}
