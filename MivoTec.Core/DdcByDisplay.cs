/*
 * VCP reads by GDI display name, on the display's first physical monitor, for the command-line
 * tools and the main app. It hands on to DdcChannel, which opens and closes the handles per call.
 */
using MivoTec.Core.Hardware;

namespace MivoTec;

public static class DdcByDisplay
{
    /// <summary>The unmasked current value and the maximum of one VCP code.</summary>
    public static bool TryReadVcp(string gdiName, byte code, out int current, out int max)
    {
        bool ok = DdcChannel.TryRead(gdiName, code, out VcpValue value);
        (current, max) = (value.RawCurrent, value.Maximum);
        return ok;
    }
}
