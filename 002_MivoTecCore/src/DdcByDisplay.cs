/*
 * VCP reads and writes by GDI display name, on the display's first physical monitor, for the
 * command-line tools and the main app. It hands on to DdcChannel, which opens and closes the
 * handles per call.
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

    /// <summary>Brightness and contrast as percents; false unless both were read.</summary>
    public static bool TryReadBrightnessContrast(string gdiName, out int brightness, out int contrast)
    {
        BrightnessContrast read = DdcChannel.ReadBrightnessContrast(gdiName);
        (brightness, contrast) = (read.Brightness ?? 0, read.Contrast ?? 0);
        return read.Brightness is not null && read.Contrast is not null;
    }

    public static bool TrySetBrightnessContrast(string gdiName, int brightness, int contrast) =>
        DdcChannel.TrySetBrightnessContrast(gdiName, brightness, contrast);
}
