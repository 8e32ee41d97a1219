/*
 * The user32 CCD (Connecting and Configuring Displays) API: querying the active source/target
 * paths with their modes, naming sources and targets, reading and setting a source's DPI scale
 * step, and applying a topology with SetDisplayConfig. Every function returns a Win32 error code
 * (0 = success, 122 = ERROR_INSUFFICIENT_BUFFER). Strings are UTF-16 on every OS.
 */
using System.Runtime.InteropServices;

namespace MivoTec.Core.Hardware.Native;

/// <summary>
/// Callers size the arrays with GetDisplayConfigBufferSizes, fill them with QueryDisplayConfig, and
/// then follow each path's modeInfoIdx into the mode array. A path's adapterId and id go into a
/// DEVICE_INFO_HEADER to ask DisplayConfigGetDeviceInfo for names or DPI steps. A changed path and
/// mode set goes back through SetDisplayConfig.
/// </summary>
internal static class DisplayConfig
{
    /// <summary>
    /// Pass the same flag to GetDisplayConfigBufferSizes and QueryDisplayConfig so the counts match
    /// what the query returns.
    /// </summary>
    public const uint QDC_ONLY_ACTIVE_PATHS = 0x2;
    /// <summary>
    /// A modeInfoIdx equal to this means the path has no entry in the mode array, so check for it
    /// before indexing.
    /// </summary>
    public const uint DISPLAYCONFIG_PATH_MODE_IDX_INVALID = 0xFFFFFFFF;

    /// <summary>
    /// With a topology flag such as this one, SetDisplayConfig takes null arrays and zero counts;
    /// supplied arrays go with SDC_USE_SUPPLIED_DISPLAY_CONFIG instead.
    /// </summary>
    public const uint SDC_TOPOLOGY_EXTEND = 0x4;
    public const uint SDC_USE_SUPPLIED_DISPLAY_CONFIG = 0x20;
    /// <summary>
    /// Without SDC_APPLY, SetDisplayConfig only validates the configuration and changes nothing.
    /// </summary>
    public const uint SDC_APPLY = 0x80;
    public const uint SDC_NO_OPTIMIZATION = 0x100;
    public const uint SDC_SAVE_TO_DATABASE = 0x200;
    public const uint SDC_ALLOW_CHANGES = 0x400;

    /// <summary>DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.</summary>
    public enum OutputTechnology : uint
    {
        Hd15 = 0,
        Dvi = 4,
        Hdmi = 5,
        Lvds = 6,
        DisplayPortExternal = 10,
        DisplayPortEmbedded = 11,
        UdiEmbedded = 13,
        Miracast = 15,
        IndirectWired = 16,
        IndirectVirtual = 17,
        DisplayPortUsbTunnel = 18,
        /// <summary>
        /// The value has only its high bit set, which is why the enum is based on uint.
        /// </summary>
        Internal = 0x80000000
    }

    public enum ModeInfoType : int
    {
        Source = 1,
        Target = 2,
        DesktopImage = 3
    }

    /// <summary>DISPLAYCONFIG_DEVICE_INFO_TYPE; the DPI pair is undocumented (-3 get, -4 set).</summary>
    public enum DeviceInfoType : int
    {
        GetSourceName = 1,
        GetTargetName = 2,
        DpiGet = -3,
        DpiSet = -4
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LUID
    {
        public uint LowPart;
        public int HighPart;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RATIONAL
    {
        public uint Numerator;
        public uint Denominator;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PATH_SOURCE_INFO
    {
        /// <summary>
        /// This adapterId and id identify the source in a device info header.
        /// </summary>
        public LUID adapterId;
        public uint id;
        /// <summary>
        /// Index into the MODE_INFO array, or DISPLAYCONFIG_PATH_MODE_IDX_INVALID.
        /// </summary>
        public uint modeInfoIdx;
        public uint statusFlags;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PATH_TARGET_INFO
    {
        public LUID adapterId;
        public uint id;
        public uint modeInfoIdx;
        public OutputTechnology outputTechnology;
        public uint rotation;
        public uint scaling;
        public RATIONAL refreshRate;
        public uint scanLineOrdering;
        /// <summary>
        /// A Win32 BOOL of four bytes; any nonzero value means the target is available.
        /// </summary>
        public int targetAvailable;
        public uint statusFlags;
    }

    /// <summary>72 bytes: source 20, target 48, flags 4.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PATH_INFO
    {
        public PATH_SOURCE_INFO sourceInfo;
        public PATH_TARGET_INFO targetInfo;
        public uint flags;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINTL
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SOURCE_MODE
    {
        public uint width;
        public uint height;
        public int pixelFormat;
        /// <summary>
        /// The source's top-left corner in desktop coordinates.
        /// </summary>
        public POINTL position;
    }

    /// <summary>The mode union, 48 bytes (sized by the target mode); only the source mode is read here.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 48)]
    public struct MODE_INFO_UNION
    {
        /// <summary>
        /// Only the source view is mapped, so check infoType is Source before reading it; other
        /// entries hold different data at the same bytes.
        /// </summary>
        [FieldOffset(0)] public SOURCE_MODE sourceMode;
    }

    /// <summary>64 bytes: type, id, adapter, union.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MODE_INFO
    {
        public ModeInfoType infoType;
        public uint id;
        public LUID adapterId;
        public MODE_INFO_UNION info;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DEVICE_INFO_HEADER
    {
        public DeviceInfoType type;
        /// <summary>
        /// Must be the byte size of the whole request packet: the header is 20 bytes, so
        /// SOURCE_DEVICE_NAME is 20 + 32 × 2 = 84 and TARGET_DEVICE_NAME is 420.
        /// </summary>
        public uint size;
        public LUID adapterId;
        public uint id;
    }

    /// <summary>The same header, named apart for the DPI requests.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DEVICE_INFO_HEADER_DPI
    {
        public DeviceInfoType type;
        public uint size;
        public LUID adapterId;
        public uint id;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SOURCE_DEVICE_NAME
    {
        public DEVICE_INFO_HEADER header;
        /// <summary>
        /// SizeConst counts UTF-16 characters, so 32 characters take 64 bytes in the packet.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string viewGdiDeviceName;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct TARGET_DEVICE_NAME
    {
        public DEVICE_INFO_HEADER header;
        public uint flags;
        public OutputTechnology outputTechnology;
        public ushort edidManufactureId;
        public ushort edidProductCodeId;
        public uint connectorInstance;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string monitorFriendlyDeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string monitorDevicePath;
    }

    /// <summary>Scale steps relative to the recommended one: min is minus its index in the step table.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SOURCE_DPI_SCALE_GET
    {
        public DEVICE_INFO_HEADER_DPI header;
        public int minScaleRel;
        /// <summary>
        /// Relative to the recommended step, for example minScaleRel -2 and curScaleRel 1 mean the
        /// recommended step is index 2 in the table and the current one is index 3.
        /// </summary>
        public int curScaleRel;
        public int maxScaleRel;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SOURCE_DPI_SCALE_SET
    {
        public DEVICE_INFO_HEADER_DPI header;
        /// <summary>
        /// Also relative to the recommended step, so 0 selects the recommended scale.
        /// </summary>
        public int scaleRel;
    }

    /// <summary>
    /// The counts can go stale if the topology changes before the query, which then returns 122;
    /// size and query again in that case.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern int GetDisplayConfigBufferSizes(uint flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

    /// <summary>
    /// The counts go in as the array lengths and come back as the number of elements filled.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern int QueryDisplayConfig(
        uint flags, ref uint numPathArrayElements, [Out] PATH_INFO[] pathArray,
        ref uint numModeInfoArrayElements, [Out] MODE_INFO[] modeInfoArray, IntPtr currentTopologyId);

    /// <summary>
    /// The arrays are nullable for topology-only calls that pass zero counts.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern int SetDisplayConfig(
        uint numPathArrayElements, PATH_INFO[]? pathArray, uint numModeInfoArrayElements, MODE_INFO[]? modeInfoArray, uint flags);

    [DllImport("user32.dll")]
    public static extern int DisplayConfigGetDeviceInfo(ref SOURCE_DEVICE_NAME requestPacket);

    [DllImport("user32.dll")]
    public static extern int DisplayConfigGetDeviceInfo(ref TARGET_DEVICE_NAME requestPacket);

    [DllImport("user32.dll")]
    public static extern int DisplayConfigGetDeviceInfo(ref SOURCE_DPI_SCALE_GET requestPacket);

    [DllImport("user32.dll")]
    public static extern int DisplayConfigSetDeviceInfo(ref SOURCE_DPI_SCALE_SET setPacket);
}
