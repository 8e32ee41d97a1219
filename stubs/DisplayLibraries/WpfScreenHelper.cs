/*
 * Stand-in for the WpfScreenHelper package (not served): Screen.AllScreens, one Screen per monitor
 * user32 enumerates on the desktop.
 */
using System.Runtime.InteropServices;

namespace WpfScreenHelper;

public sealed class Screen
{
    private Screen() { }

    public static IEnumerable<Screen> AllScreens
    {
        get
        {
            var screens = new List<Screen>();
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (IntPtr _, IntPtr _, IntPtr _, IntPtr _) =>
            {
                screens.Add(new Screen());
                return true;
            }, IntPtr.Zero);
            return screens;
        }
    }

    private delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdc, IntPtr lprcMonitor, IntPtr dwData);

    [DllImport("user32.dll")]
    private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);
}
