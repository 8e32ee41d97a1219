/*
 * Lists the active display paths from the Windows display configuration API. Each path's source
 * GDI name is paired with its target's friendly name, device path and connector technology.
 * GetActive sizes the buffers, queries the active paths, and then asks for source and target names
 * per path. Paths whose name lookups fail or that have no GDI name are skipped. DisplayTarget
 * derives a WMI-matching key through DeviceKeys and a readable connection label. Failures produce
 * an empty or partial list, never an exception.
 */
using System.Runtime.InteropServices;
using MivoTec.Core.Hardware.Native;
using Serilog;

namespace MivoTec.Core.Hardware;

/// <summary>A physically active display path enumerated via DISPLAYCONFIG.</summary>
/// <remarks>GDI name, friendly name, and device path come from <c>DISPLAYCONFIG_SOURCE/TARGET_DEVICE_NAME</c>.
/// <see cref="OutputTechnology"/> comes from the target path info.</remarks>
internal sealed record DisplayTarget(
    string GdiDeviceName,
    string FriendlyName,
    string DevicePath,
    DisplayConfig.OutputTechnology OutputTechnology)
{
    /// <summary>Uppercase key shared with <c>WmiMonitorID.InstanceName</c>.</summary>
    public string DeviceKey => DeviceKeys.FromDevicePath(DevicePath);

    /// <summary>True for panels on the laptop lid / embedded stack.</summary>
    public bool IsInternal => IsInternalTechnology(OutputTechnology);

    /// <summary>
    /// Whether an output technology is an internal connection. Never infers the laptop panel from
    /// EDID or product name — only from the OS-reported output technology.
    /// </summary>
    public static bool IsInternalTechnology(DisplayConfig.OutputTechnology technology) =>
        technology is DisplayConfig.OutputTechnology.Lvds
            or DisplayConfig.OutputTechnology.DisplayPortEmbedded
            or DisplayConfig.OutputTechnology.UdiEmbedded
            or DisplayConfig.OutputTechnology.Internal;

    /// <summary>
    /// Technologies not listed, including UdiEmbedded, which IsInternal counts as internal, fall
    /// back to the enum member name.
    /// </summary>
    public string ConnectionName => OutputTechnology switch
    {
        DisplayConfig.OutputTechnology.Hdmi => "HDMI",
        DisplayConfig.OutputTechnology.Dvi => "DVI",
        DisplayConfig.OutputTechnology.Hd15 => "VGA",
        DisplayConfig.OutputTechnology.DisplayPortExternal => "DisplayPort",
        DisplayConfig.OutputTechnology.DisplayPortEmbedded => "DisplayPort (embedded)",
        DisplayConfig.OutputTechnology.DisplayPortUsbTunnel => "USB-C (DisplayPort)",
        DisplayConfig.OutputTechnology.Lvds => "Internal (LVDS)",
        DisplayConfig.OutputTechnology.Miracast => "Miracast",
        DisplayConfig.OutputTechnology.IndirectWired => "Indirect (wired)",
        DisplayConfig.OutputTechnology.IndirectVirtual => "Indirect (virtual)",
        DisplayConfig.OutputTechnology.Internal => "Internal",
        _ => OutputTechnology.ToString()
    };
}

/// <summary>Enumerates active display paths.</summary>
internal static class DisplayTargets
{
    private static readonly ILogger _log = Log.ForContext(typeof(DisplayTargets));

    /// <summary>
    /// All active display paths with source and target metadata. Empty on QDC failure.
    /// </summary>
    public static IReadOnlyList<DisplayTarget> GetActive()
    {
        // Paths added before an exception stay in the list that is returned.
        var results = new List<DisplayTarget>();
        try
        {
            // The same QDC_ONLY_ACTIVE_PATHS flag is passed to both calls so that the buffer sizes
            // match the query.
            var sizesRc = DisplayConfig.GetDisplayConfigBufferSizes(
                    DisplayConfig.QDC_ONLY_ACTIVE_PATHS,
                    out var pathCount,
                    out var modeCount);
            // A nonzero code is a Win32 error. It and a zero path count both give an empty list.
            if (sizesRc != 0 || pathCount == 0)
            {
                _log.Debug("GetDisplayConfigBufferSizes returned {Rc}, paths={Paths}", sizesRc, pathCount);
                return results;
            }

            // The arrays are sized from the counts just reported.
            var paths = new DisplayConfig.PATH_INFO[pathCount];
            var modes = new DisplayConfig.MODE_INFO[modeCount];
            // The counts are passed by ref and updated to the number of entries actually written.
            // If the configuration changes between the two calls and the buffers no longer fit, a
            // nonzero code comes back and the list stays empty.
            var rc = DisplayConfig.QueryDisplayConfig(
                DisplayConfig.QDC_ONLY_ACTIVE_PATHS,
                ref pathCount,
                paths,
                ref modeCount,
                modes,
                IntPtr.Zero);
            if (rc != 0)
            {
                _log.Debug("QueryDisplayConfig returned {Rc}", rc);
                return results;
            }

            // This uses pathCount as updated by QueryDisplayConfig, not the earlier size.
            for (var i = 0; i < pathCount; i++)
            {
                var path = paths[i];
                // The header's type and size tell DisplayConfigGetDeviceInfo which structure to
                // fill. The adapter and id come from the path's source side.
                var sourceName = new DisplayConfig.SOURCE_DEVICE_NAME
                {
                    header = new DisplayConfig.DEVICE_INFO_HEADER
                    {
                        type = DisplayConfig.DeviceInfoType.GetSourceName,
                        size = (uint)Marshal.SizeOf<DisplayConfig.SOURCE_DEVICE_NAME>(),
                        adapterId = path.sourceInfo.adapterId,
                        id = path.sourceInfo.id
                    }
                };
                // A failed lookup drops only this path, and enumeration continues.
                if (DisplayConfig.DisplayConfigGetDeviceInfo(ref sourceName) != 0)
                    continue;

                // The target name is looked up with the path's target adapter and id, not the
                // source's.
                var targetName = new DisplayConfig.TARGET_DEVICE_NAME
                {
                    header = new DisplayConfig.DEVICE_INFO_HEADER
                    {
                        type = DisplayConfig.DeviceInfoType.GetTargetName,
                        size = (uint)Marshal.SizeOf<DisplayConfig.TARGET_DEVICE_NAME>(),
                        adapterId = path.targetInfo.adapterId,
                        id = path.targetInfo.id
                    }
                };
                if (DisplayConfig.DisplayConfigGetDeviceInfo(ref targetName) != 0)
                    continue;

                // The GDI name is required, so a path without one is dropped.
                var gdiName = (sourceName.viewGdiDeviceName ?? "").Trim();
                if (gdiName.Length == 0)
                    continue;

                // A missing friendly name or device path is stored as an empty string rather than
                // skipping the path.
                results.Add(new DisplayTarget(
                    gdiName,
                    (targetName.monitorFriendlyDeviceName ?? "").Trim(),
                    (targetName.monitorDevicePath ?? "").Trim(),
                    path.targetInfo.outputTechnology));
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged as warnings, and whatever was collected so far is returned.
            _log.Warning(ex, "Reading display targets failed.");
        }
        return results;
    }
}
