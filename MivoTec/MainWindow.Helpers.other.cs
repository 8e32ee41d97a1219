/*
 * Kept out of the build (README): GetSerialOrUnknown of MainWindow.Helpers.cs, the last link of
 * the serial-keyed layout verification chain (MainWindow.Settings.other.cs), which nothing calls.
 */
namespace MivoTec
{
    public partial class MainWindow
    {
        private string GetSerialOrUnknown(string devicePath)
        {
            return TryGetSerialFromCache(devicePath) ?? "UNKNOWN";
        }
    }
}
