/*
 * Stand-in for the WindowsDisplayAPI package (not served): Display.GetDisplays() with the members
 * the main window reads, built from user32's display devices and their current settings.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace WindowsDisplayAPI;

/// <summary>A monitor attached to a display output (\\.\DISPLAYn).</summary>
public sealed class Display
{
    private const int ENUM_CURRENT_SETTINGS = -1;
    private const int DISPLAY_DEVICE_ATTACHED_TO_DESKTOP = 0x1;
    private const int DISPLAY_DEVICE_PRIMARY_DEVICE = 0x4;
    private const int DISPLAY_DEVICE_ACTIVE = 0x1;

    /// <summary>The output's GDI name, e.g. \\.\DISPLAY1.</summary>
    public string DisplayName { get; private init; } = "";
    /// <summary>The monitor's device name, e.g. \\.\DISPLAY1\Monitor0.</summary>
    public string DeviceName { get; private init; } = "";
    /// <summary>Attached to the desktop and active.</summary>
    public bool IsAvailable { get; private init; }
    public bool IsGDIPrimary { get; private init; }
    public DisplaySetting CurrentSetting { get; private init; } = new(Point.Empty, Size.Empty);

    /// <summary>The monitors of every display output, in the order user32 lists them.</summary>
    public static IEnumerable<Display> GetDisplays()
    {
        var displays = new List<Display>();
        for (uint i = 0; ; i++)
        {
            var adapter = new DISPLAY_DEVICE { cb = Marshal.SizeOf<DISPLAY_DEVICE>() };
            if (!EnumDisplayDevices(null, i, ref adapter, 0))
                break;

            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf<DEVMODE>() };
            var setting = EnumDisplaySettings(adapter.DeviceName, ENUM_CURRENT_SETTINGS, ref mode)
                ? new DisplaySetting(new Point(mode.dmPositionX, mode.dmPositionY), new Size(mode.dmPelsWidth, mode.dmPelsHeight))
                : new DisplaySetting(Point.Empty, Size.Empty);

            for (uint j = 0; ; j++)
            {
                var monitor = new DISPLAY_DEVICE { cb = Marshal.SizeOf<DISPLAY_DEVICE>() };
                if (!EnumDisplayDevices(adapter.DeviceName, j, ref monitor, 0))
                    break;
                displays.Add(new Display
                {
                    DisplayName = adapter.DeviceName,
                    DeviceName = monitor.DeviceName,
                    IsAvailable = (adapter.StateFlags & DISPLAY_DEVICE_ATTACHED_TO_DESKTOP) != 0
                                  && (monitor.StateFlags & DISPLAY_DEVICE_ACTIVE) != 0,
                    IsGDIPrimary = (adapter.StateFlags & DISPLAY_DEVICE_PRIMARY_DEVICE) != 0,
                    CurrentSetting = setting
                });
            }
        }
        return displays;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DISPLAY_DEVICE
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

    /// <summary>The display DEVMODEW, its position/orientation union flattened.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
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
    }

    [DllImport("user32.dll", EntryPoint = "EnumDisplayDevicesW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern bool EnumDisplayDevices(string? lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

    [DllImport("user32.dll", EntryPoint = "EnumDisplaySettingsW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);
}

/// <summary>A display's current desktop position and resolution.</summary>
public sealed record DisplaySetting(Point Position, Size Resolution);
