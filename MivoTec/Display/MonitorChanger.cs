/*
 * Moves a display's desktop origin or makes it the primary display, using the ANSI user32 display
 * functions through P/Invoke. SetAsPrimaryMonitor picks an adapter by its enumeration index. It
 * reads that adapter's current mode, sets its position to (0,0), stages the change, then commits
 * all staged changes with a second call. MoveMonitor searches adapters by device name and applies
 * a new position in a single call. Both methods return nothing, and both stop quietly when a
 * lookup fails.
 */
using System.Runtime.InteropServices;
using Serilog;

namespace MivoTec.Display;

public static class MonitorChanger
{
    /// <summary>
    /// Passed as the mode number to EnumDisplaySettings so it returns the mode now in use rather
    /// than an entry from the adapter's mode list.
    /// </summary>
    private const int ENUM_CURRENT_SETTINGS = -1;
    /// <summary>
    /// dmFields bit that tells ChangeDisplaySettingsEx to read dmPosition.
    /// </summary>
    private const uint DM_POSITION = 0x00000020;
    private const int DISP_CHANGE_SUCCESSFUL = 0;

    /// <summary>
    /// Values combine bitwise; CDS_NORESET writes the change to the registry without applying it,
    /// so a later call must commit it.
    /// </summary>
    [Flags]
    public enum ChangeDisplaySettingsFlags : uint
    {
        CDS_NONE = 0x00000000,
        CDS_UPDATEREGISTRY = 0x00000001,
        CDS_SET_PRIMARY = 0x00000010,
        CDS_NORESET = 0x10000000
    }

    [Flags]
    public enum DisplayDeviceStateFlags : int
    {
        AttachedToDesktop = 0x1,
        PrimaryDevice = 0x4
    }

    /// <summary>
    /// ANSI DEVMODE through dmDisplayFrequency; dmPosition sits where the display union begins.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public uint dmFields;
        public POINTL dmPosition;
        public uint dmDisplayOrientation;
        public uint dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;

        public short dmLogPixels;
        public uint dmBitsPerPel;
        public uint dmPelsWidth;
        public uint dmPelsHeight;
        public uint dmDisplayFlags;
        public uint dmDisplayFrequency;
    }

    /// <summary>
    /// Callers must put the struct size in cb before EnumDisplayDevices fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DISPLAY_DEVICE
    {
        public int cb;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        public DisplayDeviceStateFlags StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;
    }
    
    /// <summary>
    /// Two 32-bit signed coordinates, laid out like the Win32 POINTL.
    /// </summary>
    public struct POINTL
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// id is the zero-based adapter index that EnumDisplayDevices takes with a null device name; an
    /// index with no adapter, or an unreadable mode, changes nothing.
    /// </summary>
    public static void SetAsPrimaryMonitor(uint id)
    {
        var d = new DISPLAY_DEVICE();
        DEVMODE dm = new DEVMODE {dmSize = (short)Marshal.SizeOf<DEVMODE>()};
        
        d.cb = Marshal.SizeOf(d);
        
        if (NativeMethods.EnumDisplayDevices(null, id, ref d, 0) == false)
        {
            return;
        }
        
        if (NativeMethods.EnumDisplaySettings(d.DeviceName, ENUM_CURRENT_SETTINGS, ref dm) == false)
        {
            return;
        }

        // The primary display is the one whose origin is (0,0). dmFields keeps the bits that
        // EnumDisplaySettings filled in.
        dm.dmPosition.x = 0;
        dm.dmPosition.y = 0;
        
        // CDS_SET_PRIMARY with CDS_NORESET only records the change, and the next call applies it.
        NativeMethods.ChangeDisplaySettingsEx(d.DeviceName, ref dm, IntPtr.Zero, ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY | ChangeDisplaySettingsFlags.CDS_SET_PRIMARY | ChangeDisplaySettingsFlags.CDS_NORESET, IntPtr.Zero);
        // A null device and null mode tell ChangeDisplaySettingsEx to apply the changes staged in
        // the registry.
        NativeMethods.ChangeDisplaySettingsEx(null, IntPtr.Zero, IntPtr.Zero, ChangeDisplaySettingsFlags.CDS_NONE, IntPtr.Zero); // try to flush
    }

    /// <summary>
    /// Name matching ignores case and is ordinal; if no adapter matches, the loop ends when
    /// EnumDisplayDevices returns false.
    /// </summary>
    public static void MoveMonitor(string deviceName, int newX, int newY)
    {
        DISPLAY_DEVICE d = new DISPLAY_DEVICE {cb = Marshal.SizeOf<DISPLAY_DEVICE>()};
        DEVMODE dm = new DEVMODE {dmSize = (short)Marshal.SizeOf<DEVMODE>()};

        // enumerate display adapters
        for (uint id = 0; NativeMethods.EnumDisplayDevices(null, id, ref d, 0); id++)
        {
            // found it
            if (string.Equals(d.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase) == false)
            {
                // Sets cb back to the struct size so the next EnumDisplayDevices call gets a valid
                // size.
                d.cb = Marshal.SizeOf<DISPLAY_DEVICE>();
                continue;
            }

            if (NativeMethods.EnumDisplaySettings(d.DeviceName, ENUM_CURRENT_SETTINGS, ref dm))
            {
                // set the new position
                dm.dmPosition.x = newX;
                dm.dmPosition.y = newY;
                // Only the position bit is sent, so the call ignores the mode's other members.
                dm.dmFields = DM_POSITION;

                // Without CDS_NORESET the new position applies at once and is also saved to the
                // registry.
                NativeMethods.ChangeDisplaySettingsEx(d.DeviceName, ref dm, IntPtr.Zero, ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY, IntPtr.Zero);
            }

            // Ends the search at the first match, even when the mode could not be read.
            break;
        }
    }
    
    /// <summary>
    /// The IntPtr overload allows IntPtr.Zero in place of a mode for the commit call.
    /// </summary>
    private static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern bool EnumDisplayDevices(
            string lpDevice, 
            uint iDevNum, 
            ref DISPLAY_DEVICE lpDisplayDevice, 
            uint dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern bool EnumDisplaySettings(
            string lpszDeviceName, 
            int iModeNum, 
            ref DEVMODE lpDevMode);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int ChangeDisplaySettingsEx(
            string lpszDeviceName, 
            ref DEVMODE lpDevMode, 
            IntPtr hwnd, 
            ChangeDisplaySettingsFlags dwflags, 
            IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int ChangeDisplaySettingsEx(
            string lpszDeviceName, 
            IntPtr lpDevMode, 
            IntPtr hwnd, 
            ChangeDisplaySettingsFlags dwflags, 
            IntPtr lParam);
    }
}
