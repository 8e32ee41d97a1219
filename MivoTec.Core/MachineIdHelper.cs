/*
 * Reads the first usable product UUID from WMI and returns it in upper case, or a fixed fallback
 * when there is none.
 */
using System;
using System.Management;

public static class MachineIdHelper
{
    public static string GetMachineId()
    {
        try
        {
            var searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct");
            foreach (var obj in searcher.Get())
            {
                var uuid = ((ManagementObject)obj)["UUID"]?.ToString();
                if (!string.IsNullOrEmpty(uuid) && uuid != "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF")
                    return uuid.ToUpper();
            }
        }
        catch { }
        // Any WMI failure, or no acceptable row, ends here, so callers never receive null.
        return "UNKNOWN";
    }
}
