/*
 * Writes a VCP value to a monitor through the Windows display and DDC/CI APIs. It works either
 * directly on a physical-monitor handle the caller already holds, or by GDI display name. The
 * by-name path enumerates display monitors to find the HMONITOR whose device name matches, then
 * asks for its physical monitors: first their count, then an array of that size. It writes to the
 * first physical monitor and, in a finally block, destroys all the physical handles it obtained. A
 * handle passed to TrySetVcpOnPhysicalHandle is never released here.
 */
using System;
using System.Runtime.InteropServices;

namespace MivoTec.SetVcpCli;

internal static class LowLevelVcpWriter
{
    [DllImport("user32.dll")]
    private static extern bool EnumDisplayMonitors(
        IntPtr hdc,
        IntPtr lprcClip,
        MonitorEnumProc lpfnEnum,
        IntPtr dwData);

    [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFOEX lpmi);

    [DllImport("dxva2.dll", SetLastError = true)]
    private static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(
        IntPtr hMonitor,
        out uint numberOfPhysicalMonitors);

    [DllImport("dxva2.dll", SetLastError = true)]
    private static extern bool GetPhysicalMonitorsFromHMONITOR(
        IntPtr hMonitor,
        uint physicalMonitorArraySize,
        [Out] PHYSICAL_MONITOR[] physicalMonitorArray);

    [DllImport("dxva2.dll", SetLastError = true)]
    private static extern bool DestroyPhysicalMonitors(
        uint physicalMonitorArraySize,
        [In] PHYSICAL_MONITOR[] physicalMonitorArray);

    [DllImport("dxva2.dll", SetLastError = true)]
    private static extern bool SetVCPFeature(
        IntPtr hMonitor,
        byte bVCPCode,
        uint dwNewValue);

    public static bool TrySetVcpOnPhysicalHandle(IntPtr physicalHandle, byte code, uint value)
    {
        // A zero handle is reported as failure without calling into dxva2.
        if (physicalHandle == IntPtr.Zero) return false;
        return SetVCPFeature(physicalHandle, code, value);
    }

    public static bool TrySetVcpOnDisplay(string gdiDisplayName, byte code, uint value)
    {
        PHYSICAL_MONITOR[]? mons = null;
        try
        {
            mons = GetPhysicalMonitors(gdiDisplayName);
            if (mons == null || mons.Length == 0) return false;

            // Only the first physical monitor behind the display is written; any others are still
            // destroyed in the finally block.
            return SetVCPFeature(mons[0].hPhysicalMonitor, code, value);
        }
        finally
        {
            // Runs on every exit path, including the early return for an empty array and an
            // exception from SetVCPFeature.
            ReleasePhysicalMonitorsSafe(mons);
        }
    }

    private static PHYSICAL_MONITOR[] GetPhysicalMonitors(string gdiDisplayName)
    {
        var hmon = GetHMonitorForDisplay(gdiDisplayName);
        if (hmon == IntPtr.Zero) return Array.Empty<PHYSICAL_MONITOR>();

        // A failed count query and a count of zero both come back as an empty array, which
        // TrySetVcpOnDisplay treats as nothing to write.
        if (!GetNumberOfPhysicalMonitorsFromHMONITOR(hmon, out var count) || count == 0)
            return Array.Empty<PHYSICAL_MONITOR>();

        var arr = new PHYSICAL_MONITOR[count];
        if (!GetPhysicalMonitorsFromHMONITOR(hmon, count, arr))
            return Array.Empty<PHYSICAL_MONITOR>();

        return arr;
    }

    private static IntPtr GetHMonitorForDisplay(string gdiDisplayName)
    {
        if (string.IsNullOrWhiteSpace(gdiDisplayName)) return IntPtr.Zero;

        var found = IntPtr.Zero;

        // EnumDisplayMonitors calls this synchronously for each monitor; returning false stops the
        // enumeration at the first match, and returning true keeps searching.
        bool Callback(IntPtr hMon, IntPtr hdc, ref RECT rect, IntPtr data)
        {
            // cbSize must be set to the extended struct's size so that GetMonitorInfo also fills
            // szDevice.
            var mi = new MONITORINFOEX { cbSize = Marshal.SizeOf<MONITORINFOEX>() };
            if (GetMonitorInfo(hMon, ref mi))
            {
                if (string.Equals(mi.szDevice, gdiDisplayName, StringComparison.OrdinalIgnoreCase))
                {
                    found = hMon;
                    return false;
                }
            }
            return true;
        }

        // Holding the delegate in a local keeps it reachable while the native enumeration is
        // calling it.
        var cb = new MonitorEnumProc(Callback);
        EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, cb, IntPtr.Zero);
        // Stays zero when no monitor's device name matches, or when enumeration fails.
        return found;
    }

    private static void ReleasePhysicalMonitorsSafe(PHYSICAL_MONITOR[]? mons)
    {
        try
        {
            // Skips the native call for null or empty arrays, which occur when lookup failed
            // before any handles were acquired; exceptions are swallowed so that cleanup cannot
            // replace the result being returned.
            if (mons != null && mons.Length > 0)
            {
                DestroyPhysicalMonitors((uint)mons.Length, mons);
            }
        }
        catch
        {
        }
    }

    private delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdc, ref RECT lprcMonitor, IntPtr dwData);

    [StructLayout(LayoutKind.Sequential)]
    private struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    private struct MONITORINFOEX
    {
        public int cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public uint dwFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szDevice;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct PHYSICAL_MONITOR
    {
        public IntPtr hPhysicalMonitor;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szPhysicalMonitorDescription;
    }
}
