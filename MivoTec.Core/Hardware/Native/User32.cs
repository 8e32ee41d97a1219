/*
 * The user32 GDI display calls: enumerating monitors (HMONITOR, MONITORINFOEX), display devices,
 * and reading and changing display modes through DEVMODE. The string functions are bound to
 * their W entry points by name, so strings are UTF-16 on every OS.
 */
using System.Runtime.InteropServices;

namespace MivoTec.Core.Hardware.Native;

/// <summary>
/// Thin P/Invoke bindings for the GDI display calls. Callers pass the device name from
/// MONITORINFOEX.szDevice or DISPLAY_DEVICE.DeviceName as the lpszDeviceName of the settings calls.
/// </summary>
internal static class User32
{
    /// <summary>
    /// Passed as iModeNum to EnumDisplaySettings, it reads the mode now in use rather than an entry
    /// from the list of supported modes.
    /// </summary>
    public const int ENUM_CURRENT_SETTINGS = -1;

    /// <summary>
    /// These DM_ bits go into DEVMODE.dmFields and tell ChangeDisplaySettingsEx which fields to
    /// apply. A field whose bit is not set is ignored.
    /// </summary>
    public const int DM_POSITION = 0x20;
    public const int DM_DISPLAYORIENTATION = 0x80;
    public const int DM_PELSWIDTH = 0x80000;
    public const int DM_PELSHEIGHT = 0x100000;
    public const int DM_DISPLAYFREQUENCY = 0x400000;

    /// <summary>
    /// CDS_UPDATEREGISTRY combined with CDS_NORESET stages one device's mode without applying it.
    /// The IntPtr overload of ChangeDisplaySettingsEx, called with a null device, then applies
    /// every staged change at once.
    /// </summary>
    public const uint CDS_UPDATEREGISTRY = 0x1;
    public const uint CDS_NORESET = 0x10000000;
    public const uint CDS_RESET = 0x40000000;

    /// <summary>
    /// ChangeDisplaySettingsEx returns a DISP_CHANGE code instead of a bool, so success means the
    /// result equals 0. Negative values are failures.
    /// </summary>
    public const int DISP_CHANGE_SUCCESSFUL = 0;

    /// <summary>
    /// Right and Bottom are exclusive, so width is Right - Left. For example, Left 0 and Right 1920
    /// give 1920.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// EnumDisplayMonitors calls this once per monitor. Returning false stops the enumeration
    /// early.
    /// </summary>
    public delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdc, ref RECT lprcMonitor, IntPtr dwData);

    /// <summary>dwFlags bit 0x1 marks the primary monitor; cbSize must hold the marshalled size.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MONITORINFOEX
    {
        public int cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public uint dwFlags;
        /// <summary>
        /// The GDI device name read here is the string the EnumDisplaySettings and
        /// ChangeDisplaySettingsEx calls accept.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szDevice;
    }

    /// <summary>cb must hold the marshalled size before the call.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DISPLAY_DEVICE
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

    /// <summary>The display DEVMODEW (220 bytes), its position/orientation union flattened.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        /// <summary>
        /// Holds the DM_ bits above. The fields it does not name carry no meaning for the change.
        /// </summary>
        public int dmFields;
        /// <summary>
        /// These two fields and the orientation share a union in the native layout. They count only
        /// when DM_POSITION or DM_DISPLAYORIENTATION is set.
        /// </summary>
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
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

        /// <summary>An empty DEVMODE with dmSize set, as the API requires.</summary>
        public static DEVMODE Create() => new() { dmSize = (short)Marshal.SizeOf<DEVMODE>() };
    }

    /// <summary>
    /// Passing IntPtr.Zero for both hdc and lprcClip visits every monitor on the desktop.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

    [DllImport("user32.dll", EntryPoint = "GetMonitorInfoW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFOEX lpmi);

    /// <summary>
    /// With a null lpDevice and iDevNum counting up from 0, this lists adapters until it returns
    /// false. Passing an adapter's DeviceName instead lists the monitors attached to it.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "EnumDisplayDevicesW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    public static extern bool EnumDisplayDevices(string? lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

    [DllImport("user32.dll", EntryPoint = "EnumDisplaySettingsW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    public static extern bool EnumDisplaySettings(string? lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

    /// <summary>
    /// Without SetLastError, failure shows only in the returned code.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "ChangeDisplaySettingsExW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    public static extern int ChangeDisplaySettingsEx(
        string? lpszDeviceName, ref DEVMODE lpDevMode, IntPtr hwnd, uint dwflags, IntPtr lParam);

    /// <summary>With a null device and IntPtr.Zero mode, applies the changes staged with CDS_NORESET.</summary>
    [DllImport("user32.dll", EntryPoint = "ChangeDisplaySettingsExW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    public static extern int ChangeDisplaySettingsEx(
        string? lpszDeviceName, IntPtr lpDevMode, IntPtr hwnd, uint dwflags, IntPtr lParam);
}
