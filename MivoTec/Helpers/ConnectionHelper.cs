/*
 * Builds a connection description for one display, named by its GDI device name, from two
 * independent sources: the output connector Windows reports and the input source the monitor
 * reports over DDC/CI. TryGetFor first asks for the OS connector through the CCD path query
 * (QueryDisplayConfig, then DisplayConfigGetDeviceInfo to match each path's source to the name),
 * falling back to WMI. It then reads the monitor's input-source VCP value and maps its low byte to
 * a label. Both lookups catch their own exceptions and return nulls or "Unknown", so any non-blank
 * name yields a filled ConnectionInfo. The class holds only constants, so calls share no state and
 * need no order.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Management;
using Serilog;
using MivoTec.Core.Hardware;

namespace MivoTec.Helpers
{
    /// <summary>
    /// Detects how a monitor is physically connected:
    ///  - OS connector (HDMI / DisplayPort / eDP / LVDS / Miracast / Internal)
    ///  - (optional) Dell DDC/CI input source (e.g., DisplayPort-1, HDMI-2, USB-C / Thunderbolt)
    ///
    /// This avoids assuming “USB-C”. USB-C is reported only when the monitor says USB-C/TBT via DDC.
    /// </summary>
    public static class ConnectionHelper
    {
        // ---- Public API ----

        public sealed class ConnectionInfo
        {
            /// <summary>e.g. \\.\DISPLAY1</summary>
            public string GdiDeviceName { get; init; }

            /// <summary>Normalized OS connector: "DisplayPort", "HDMI", "DVI", "LVDS (internal)", "Miracast", "Internal", "Other (n)", "Unknown"</summary>
            public string OsConnector { get; init; }

            /// <summary>Raw OS output technology code, if available</summary>
            public int? OsConnectorCode { get; init; }

            /// <summary>Raw input code from DDC/CI VCP 0x60, if available (15,16,17,18,21,25,27, or other)</summary>
            public int? MonitorInputCode { get; init; }

            /// <summary>DDC/CI input label: "DisplayPort-1", "HDMI-2", "USB-C / Thunderbolt", or "Input NN"</summary>
            public string MonitorInput { get; init; }

            /// <summary>Single friendly label.
            /// Prefers USB-C when DDC says USB-C or Thunderbolt; otherwise the OS connector.</summary>
            public string Label
            {
                // The three codes are the ones TryGetMonitorInputByDisplay labels as USB-C or
                // Thunderbolt variants, and any other input code, including null when the DDC read
                // failed, falls through to the OS connector. For example MonitorInputCode 0x0F
                // with OsConnector "DisplayPort" gives "DisplayPort", while 0x1B gives "USB-C"
                // whatever the OS reported.
                get
                {
                    // If DDC says USB-C or Thunderbolt → show USB-C
                    if (MonitorInputCode is 0x15 or 0x19 or 0x1B)
                        return "USB-C";

                    // Otherwise show OS connector if known
                    return OsConnector ?? "Unknown";
                }
            }


            /// <summary>
            /// A null MonitorInput interpolates as an empty string, so a display without a DDC
            /// reading prints as "\\.\DISPLAY1: HDMI (OS=HDMI, Input=)".
            /// </summary>
            public override string ToString() => $"{GdiDeviceName}: {Label} (OS={OsConnector}, Input={MonitorInput})";
        }

        // ---- Win32 CCD P/Invoke (for authoritative OS connector) ----
        private const int ERROR_SUCCESS = 0;
        /// <summary>
        /// Status values compared against the int the CCD functions return: 122 makes the query
        /// loop re-size its arrays and retry, while 87 and 31 switch to the database-current query
        /// set.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int ERROR_INVALID_PARAMETER = 87;
        private const int ERROR_GEN_FAILURE = 31;

        /// <summary>
        /// Flags for GetDisplayConfigBufferSizes and QueryDisplayConfig; both calls must use the
        /// same flags, because the counts returned by the first size the arrays the second fills.
        /// </summary>
        private const uint QDC_ONLY_ACTIVE_PATHS = 0x00000002;
        private const uint QDC_DATABASE_CURRENT = 0x00000004;
        private const uint QDC_VIRTUAL_MODE_AWARE = 0x00000010;
        private const uint QDC_VIRTUAL_REFRESH_RATE_AWARE = 0x00000040;
        /// <summary>
        /// Combined value is 0x2 | 0x10 | 0x40 = 0x52: active paths only, with virtual mode and
        /// virtual refresh rate awareness.
        /// </summary>
        private const uint QDC_FLAGS = QDC_ONLY_ACTIVE_PATHS | QDC_VIRTUAL_MODE_AWARE | QDC_VIRTUAL_REFRESH_RATE_AWARE;

        /// <summary>
        /// Returns the path and mode counts used to allocate the arrays passed to
        /// QueryDisplayConfig.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetDisplayConfigBufferSizes")]
        private static extern int GetDisplayConfigBufferSizes(uint flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

        /// <summary>
        /// Query all display configuration paths.
        /// </summary>
        /// <param name="flags">Flags that specify the set of paths to be retrieved.</param>
        /// <param name="numPathArrayElements">Number of path array elements.</param>
        /// <param name="pathInfoArray">Path information array.</param>
        /// <param name="numModeInfoArrayElements">Number of mode information array elements.</param>
        /// <param name="modeInfoArray">Mode information array.</param>
        /// <param name="currentTopologyId">Pointer to a topology identifier.</param>
        [DllImport("user32.dll", EntryPoint = "QueryDisplayConfig")]
        private static extern int QueryDisplayConfig(uint flags, ref uint numPathArrayElements, [Out] DISPLAYCONFIG_PATH_INFO[] pathInfoArray, ref uint numModeInfoArrayElements, [Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray, IntPtr currentTopologyId);

        /// <summary>
        /// Declared only for the source-name request; the struct is passed by ref so the native
        /// call can write viewGdiDeviceName back into it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "DisplayConfigGetDeviceInfo")]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_SOURCE_DEVICE_NAME request);

        [StructLayout(LayoutKind.Sequential)]
        private struct POINTL { public int x; public int y; }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECTL { public int left; public int top; public int right; public int bottom; }

        [StructLayout(LayoutKind.Sequential)]
        private struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        /// <summary>
        /// Field order and widths must mirror the native layout exactly, since whole arrays of this
        /// struct are marshalled and any size mismatch would shift every element after the first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_PATH_INFO
        {
            public DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
            public DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
            public uint flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_PATH_SOURCE_INFO
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx; // index for target/desktop mode in ModeInfo array
            public uint statusFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_PATH_TARGET_INFO
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx; // index for target/desktop mode in ModeInfo array

            /// <summary>
            /// Read as the connector code once a path's source matches the requested display name.
            /// </summary>
            public DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY outputTechnology;

            public DISPLAYCONFIG_ROTATION rotation;
            public DISPLAYCONFIG_SCALING scaling;
            public DISPLAYCONFIG_RATIONAL refreshRate;
            public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
            /// <summary>
            /// Native BOOL is four bytes, so int keeps the struct width; a C# bool field would
            /// marshal differently.
            /// </summary>
            public int targetAvailable;  // BOOL
            public uint statusFlags;
        }

        enum DISPLAYCONFIG_DEVICE_INFO_TYPE : int
        {
            DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME = 1,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_DEVICE_INFO_HEADER
        {
            public DISPLAYCONFIG_DEVICE_INFO_TYPE type;
            /// <summary>
            /// Must hold the byte size of the whole request struct, not just the header; the
            /// request sets it from Marshal.SizeOf of DISPLAYCONFIG_SOURCE_DEVICE_NAME.
            /// </summary>
            public int size;
            public LUID adapterId;
            public uint id;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_SOURCE_DEVICE_NAME
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            private const int CCHDEVICENAME = 32;
            /// <summary>
            /// Marshalled as an inline buffer of 32 UTF-16 characters (CharSet.Unicode); on return
            /// the text up to the first null becomes the string.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string viewGdiDeviceName;
        }

        enum DISPLAYCONFIG_MODE_INFO_TYPE : int
        {
            SOURCE = 1,
            TARGET = 2,
            DESKTOP_IMAGE = 3,
        }

        enum DISPLAYCONFIG_PIXELFORMAT : int
        {
            PIXELFORMAT_32BPP = 5
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_2DREGION
        {
            public uint cx;
            public uint cy;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_MODE_INFO
        {
            public DISPLAYCONFIG_MODE_INFO_TYPE infoType;
            public uint id; // 0 for paths from GDI devices
            public LUID adapterId;
            public DISPLAYCONFIG_MODE_INFO_UNION modeInfo;
        }

        /// <summary>
        /// All three views start at offset 0, so the union's size is that of its largest member,
        /// which keeps each element of the modes array the same size as the native one.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct DISPLAYCONFIG_MODE_INFO_UNION
        {
            [FieldOffset(0)] public DISPLAYCONFIG_TARGET_MODE targetMode;
            [FieldOffset(0)] public DISPLAYCONFIG_SOURCE_MODE sourceMode;
            [FieldOffset(0)] public DISPLAYCONFIG_DESKTOP_IMAGE_INFO desktopImageInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_TARGET_MODE
        {
            public DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetVideoSignalInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_SOURCE_MODE
        {
            public uint width;
            public uint height;
            public DISPLAYCONFIG_PIXELFORMAT pixelFormat;
            public POINTL position;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_DESKTOP_IMAGE_INFO
        {
            public POINTL PathSourceSize;
            public RECTL DesktopImageRegion;
            public RECTL DesktopImageClip;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_RATIONAL
        {
            public uint Numerator;
            public uint Denominator;
        }

        internal enum DISPLAYCONFIG_ROTATION : int
        {
            IDENTITY = 1,
            ROTATE90 = 2,
            ROTATE180 = 3,
            ROTATE270 = 4
        }

        internal enum DISPLAYCONFIG_SCALING : int
        {
            IDENTITY = 1,
            CENTERED = 2,
            STRETCHED = 3,
            ASPECTRATIOCENTEREDMAX = 4,
            CUSTOM = 5,
        }

        internal enum DISPLAYCONFIG_SCANLINE_ORDERING : int
        {
            UNSPECIFIED = 0,
            PROGRESSIVE = 1,
            INTERLACED = 2,
            /// <summary>
            /// Alias: both names carry the value 2.
            /// </summary>
            INTERLACED_UPPERFIELDFIRST = INTERLACED,
            INTERLACED_LOWERFIELDFIRST = 3,
        }

        internal enum DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY : int
        {
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_OTHER = -1,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_HD15 = 0,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_SVIDEO = 1,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_COMPOSITE_VIDEO = 2,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_COMPONENT_VIDEO = 3,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DVI = 4,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_HDMI = 5,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_LVDS = 6,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_D_JPN = 8,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_SDI = 9,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EXTERNAL = 10,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EMBEDDED = 11,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_UDI_EXTERNAL = 12,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_UDI_EMBEDDED = 13,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_SDTVDONGLE = 14,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_MIRACAST = 15,
            /// <summary>
            /// 0x80000000 does not fit in int, so unchecked turns it into int.MinValue; a WMI uint
            /// of 0x80000000 cast to int lands on the same value.
            /// </summary>
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INTERNAL = unchecked((int)0x80000000),
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_VIDEO_SIGNAL_INFO
        {
            public ulong pixelRate;
            public DISPLAYCONFIG_RATIONAL hSyncFreq;
            public DISPLAYCONFIG_RATIONAL vSyncFreq;
            public DISPLAYCONFIG_2DREGION activeSize;
            public DISPLAYCONFIG_2DREGION totalSize;
            public uint videoStandard;
            public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
        }

        /// <summary>
        /// Returns false only for a null or whitespace name; otherwise it returns true even when
        /// both lookups fail, leaving OsConnector "Unknown" and both input fields null.
        /// </summary>
        public static bool TryGetFor(string gdiDeviceName, out ConnectionInfo info)
        {
            info = null;
            if (string.IsNullOrWhiteSpace(gdiDeviceName)) return false;

            // Never throws: failures come back as ("Unknown", null).
            var (osLabel, code) = TryGetOsConnectorSafe(gdiDeviceName);

            // Independent of the OS lookup, so a DDC reading can exist without an OS connector and
            // the reverse.
            var (inputLabel, inputCode) = TryGetMonitorInputByDisplay(gdiDeviceName);

            info = new ConnectionInfo
            {
                GdiDeviceName = gdiDeviceName,
                OsConnector = osLabel ?? "Unknown",
                OsConnectorCode = code,
                MonitorInput = inputLabel,
                MonitorInputCode = inputCode
            };
            return true;
        }


        /// <summary>
        /// Reads the input-source VCP value for the named display and turns it into a label plus
        /// the masked code; any failure or exception yields (null, null).
        /// </summary>
        private static (string label, int? code) TryGetMonitorInputByDisplay(string gdiDisplayName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(gdiDisplayName))
                    return (null, null);

                // VCP 0x60 = Input Source
                if (!DdcByDisplay.TryReadVcp(gdiDisplayName, VcpCodes.InputSource, out var raw, out _))
                    return (null, null);

                // Only the low byte is kept, so a raw value of 0x0111 becomes 0x11 and maps to
                // "HDMI-1".
                int code = raw & 0xFF;
                // Unlisted codes get a decimal label, e.g. 0x13 becomes "Input 19".
                string label = code switch
                {
                    0x0F => "DisplayPort-1",
                    0x10 => "DisplayPort-2",
                    0x11 => "HDMI-1",
                    0x12 => "HDMI-2",
                    0x15 => "USB-C / Thunderbolt",
                    0x19 => "TBT (DP Alt Mode)",
                    0x1B => "USB-C (DP Alt Mode)",
                    _ => $"Input {code}"
                };

                return (label, code);
            }
            catch
            {
                // Swallowed so that a DDC failure never stops TryGetFor from returning its OS
                // connector result.
                return (null, null);
            }
        }

        /// <summary>
        /// Returns the connection info for a display; falls back to "Unknown" when detection fails.
        /// </summary>
        public static ConnectionInfo GetFor(string gdiDeviceName)
        {
            // Because TryGetFor fails only on blank names, this branch handles null or whitespace:
            // null becomes "Unknown", whitespace is kept as given, and both code fields stay null.
            if (!TryGetFor(gdiDeviceName, out var info))
            {
                info = new ConnectionInfo
                {
                    GdiDeviceName = gdiDeviceName ?? "Unknown",
                    OsConnector = "Unknown",
                    MonitorInput = null
                };
            }
            return info;
        }

        // ---- Internals ----
        private static (string label, int? code) TryGetOsConnectorSafe(string gdiDisplayName)
        {
            // CCD is tried first because it matches paths to the requested display name; the WMI
            // query takes no name and returns the first active monitor it lists.
            try
            {
                // 1) Authoritative: CCD path for this display
                if (TryGetOsConnectorViaCcd(gdiDisplayName, out var label, out var code))
                    return (label, code);

                // 2) Fallback: WMI (DXGI-ish)
                if (TryGetOsConnectorViaWmi(out label, out code))
                    return (label, code);
            }
            catch
            {
                // ignore; fall through
            }
            // Reached when both lookups return false or one of them throws.
            return ("Unknown", null);
        }

        private static bool TryGetOsConnectorViaCcd(string gdiDisplayName, out string label, out int? code)
        {
            label = null; code = null;
            try
            {
                int status = GetDisplayConfigBufferSizes(
                    QDC_FLAGS,
                    out var pathCount,
                    out var modeCount);

                // No paths means nothing to match, so the query is skipped.
                if (status != ERROR_SUCCESS || pathCount == 0)
                    return false;

                // Retry loop in case the current config changed between calls
                for (var attempt = 0; attempt < 2; attempt++)
                {
                    // Arrays are reallocated on each attempt because a buffer-size failure updates
                    // the counts.
                    var paths = new DISPLAYCONFIG_PATH_INFO[pathCount];
                    var modes = new DISPLAYCONFIG_MODE_INFO[modeCount];

                    // Copies, because QueryDisplayConfig overwrites pc and mc with the number of
                    // elements actually filled; the path walk uses pc, not the allocated length.
                    uint pc = pathCount, mc = modeCount;
                    status = QueryDisplayConfig(QDC_FLAGS, ref pc, paths, ref mc, modes, IntPtr.Zero);

                    // Only two attempts run: if the second also reports 122, the loop ends and the
                    // method returns false.
                    if (status == ERROR_INSUFFICIENT_BUFFER)
                    {
                        pathCount = pc;
                        modeCount = mc;
                        continue;
                    }

                    // If the config isn't in the right mode, try a fallback query set
                    if (status is ERROR_INVALID_PARAMETER or ERROR_GEN_FAILURE)
                    {
                        // fallback to "DATABASE_CURRENT | VIRTUAL_MODE_AWARE | VIRTUAL_REFRESH_RATE_AWARE"
                        uint altFlags = QDC_DATABASE_CURRENT | QDC_VIRTUAL_MODE_AWARE | QDC_VIRTUAL_REFRESH_RATE_AWARE;
                        // Counts depend on the flags, so the sizes are read again for the
                        // alternative flag set before allocating.
                        status = GetDisplayConfigBufferSizes(altFlags, out pathCount, out modeCount);
                        if (status != ERROR_SUCCESS || pathCount == 0) return false;

                        paths = new DISPLAYCONFIG_PATH_INFO[pathCount];
                        modes = new DISPLAYCONFIG_MODE_INFO[modeCount];
                        pc = pathCount; mc = modeCount;
                        // With DATABASE_CURRENT the API writes the topology id and needs a buffer for it.
                        var topologyId = Marshal.AllocHGlobal(sizeof(uint));
                        // The buffer is freed in finally even if the call throws; the topology id
                        // written into it is never read.
                        try { status = QueryDisplayConfig(altFlags, ref pc, paths, ref mc, modes, topologyId); }
                        finally { Marshal.FreeHGlobal(topologyId); }
                    }

                    // Any other status, or zero filled paths, ends the search with false.
                    if (status != ERROR_SUCCESS || pc == 0) return false;

                    // Walk paths to find target for our GDI name
                    for (int i = 0; i < pc; i++)
                    {
                        // Paths whose source adapter LUID is zero are skipped without asking for a
                        // device name.
                        var p = paths[i];

                        // Map GDI display name → CCD source
                        if (p.sourceInfo.adapterId.LowPart == 0 && p.sourceInfo.adapterId.HighPart == 0)
                            continue;

                        // Asks for the GDI device name of this path's source, keyed by its adapter
                        // LUID and source id.
                        var req = new DISPLAYCONFIG_SOURCE_DEVICE_NAME
                        {
                            header = new DISPLAYCONFIG_DEVICE_INFO_HEADER
                            {
                                type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME,
                                size = Marshal.SizeOf<DISPLAYCONFIG_SOURCE_DEVICE_NAME>(),
                                adapterId = p.sourceInfo.adapterId,
                                id = p.sourceInfo.id
                            }
                        };

                        // A failing name lookup skips only this path rather than aborting the
                        // walk.
                        if (DisplayConfigGetDeviceInfo(ref req) != ERROR_SUCCESS) continue;

                        // match CCD source → GDI display
                        if (!string.Equals(req.viewGdiDeviceName, gdiDisplayName, StringComparison.OrdinalIgnoreCase))
                            continue;

                        // Authoritative connector for the CURRENTLY ACTIVE path
                        code = (int)p.targetInfo.outputTechnology;
                        // If several paths share the matching source, the first one in array order
                        // decides the connector.
                        label = MapOutputTechToString(code.Value);
                        return true;
                    }

                    // Exits the retry loop after the first query that returned data, whether or
                    // not a path matched.
                    return false; // went through all paths, no match
                }
            }
            catch (Exception ex)
            {
                // Logged and reported as false; TryGetOsConnectorSafe then tries WMI.
                Log.Error(ex, "TryGetOsConnectorViaCcd failed");
            }
            return false;
        }

        /// <summary>
        /// Queries WmiMonitorConnectionParams and reports the first active instance's
        /// VideoOutputTechnology; no display name is involved, and any exception returns false.
        /// </summary>
        private static bool TryGetOsConnectorViaWmi(out string label, out int? code)
        {
            label = null; code = null;
            try
            {
                // This won’t distinguish USB-C from DP Alt-Mode; it’s just a fallback.
                using var searcher = new ManagementObjectSearcher(
                    "root\\wmi",
                    "SELECT * FROM WmiMonitorConnectionParams");

                foreach (ManagementObject mo in searcher.Get())
                {
                    // A missing Active value counts as false, so that instance is skipped.
                    bool active = (bool)(mo["Active"] ?? false);
                    if (!active) continue;

                    // A missing value becomes 0, which maps to "HD15 (VGA)"; a value boxed as
                    // something other than uint throws InvalidCastException, caught below as a
                    // false result.
                    uint techCode = (uint)(mo["VideoOutputTechnology"] ?? 0u);
                    // In the default unchecked context 0x80000000 becomes int.MinValue and maps to
                    // "Internal".
                    code = (int)techCode;
                    label = MapOutputTechToString(code.Value);
                    return true;
                }
            }
            catch { }
            // Also reached when no instance is active.
            return false;
        }

        /// <summary>
        /// Turns a raw output technology code into the label stored in OsConnector; used by both
        /// the CCD and WMI paths so their labels agree.
        /// </summary>
        private static string MapOutputTechToString(int code)
        {
            // WMI uses 0x80000000 Internal (C# can represent as int.MinValue)
            if (code == (int)DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INTERNAL) return "Internal";

            // Codes without an arm (S-Video 1, composite 2, component 3, D-JPN 8, SDI 9, UDI 12
            // and 13, SDTV dongle 14) fall to the default, e.g. 9 becomes "Other (9)", while -1
            // becomes plain "Other".
            return code switch
            {
                (int)DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_OTHER => "Other",
                (int)DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_HD15 => "HD15 (VGA)",
                (int)DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DVI => "DVI",
                (int)DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_HDMI => "HDMI",
                (int)DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_LVDS => "LVDS (internal)",
                (int)DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EXTERNAL => "DisplayPort",
                (int)DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EMBEDDED => "eDP (embedded DP)",
                (int)DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_MIRACAST => "Miracast",
                _ => $"Other ({code})"
            };
        }
    }
}
