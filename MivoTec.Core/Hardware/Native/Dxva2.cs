/*
 * The DXVA2 monitor-configuration calls behind DDC/CI: opening the physical monitors of an
 * HMONITOR and reading or writing one VCP code on such a monitor. Strings are UTF-16 on every OS.
 */
using System.Runtime.InteropServices;

namespace MivoTec.Core.Hardware.Native;

internal static class Dxva2
{
    /// <summary>One physical monitor behind an HMONITOR: its handle and a 128-character description.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PHYSICAL_MONITOR
    {
        public IntPtr hPhysicalMonitor;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szPhysicalMonitorDescription;
    }

    [DllImport("dxva2.dll", SetLastError = true)]
    public static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, out uint numberOfPhysicalMonitors);

    [DllImport("dxva2.dll", SetLastError = true)]
    public static extern bool GetPhysicalMonitorsFromHMONITOR(
        IntPtr hMonitor, uint physicalMonitorArraySize, [Out] PHYSICAL_MONITOR[] physicalMonitorArray);

    [DllImport("dxva2.dll", SetLastError = true)]
    public static extern bool DestroyPhysicalMonitors(uint physicalMonitorArraySize, PHYSICAL_MONITOR[] physicalMonitorArray);

    /// <summary>codeType is MC_VCP_CODE_TYPE (0 = set parameter, 1 = momentary).</summary>
    [DllImport("dxva2.dll", SetLastError = true)]
    public static extern bool GetVCPFeatureAndVCPFeatureReply(
        IntPtr hMonitor, byte bVCPCode, out uint codeType, out uint currentValue, out uint maximumValue);

    [DllImport("dxva2.dll", SetLastError = true)]
    public static extern bool SetVCPFeature(IntPtr hMonitor, byte bVCPCode, uint dwNewValue);
}
