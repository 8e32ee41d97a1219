/*
 * Kept out of the build (README): GetSerialOrUnknown of MainWindow.6.xaml.cs, the last link of
 * the serial-keyed layout verification chain (MainWindow.4.xaml.other.cs), which nothing calls.
 */
namespace MivoTec
{
    public partial class MainWindow
    {
        // MainWindow.6.xaml.cs:293-296
        private string GetSerialOrUnknown(string devicePath)
        {
            return TryGetSerialFromCache(devicePath) ?? "UNKNOWN";
        }
    }
}
