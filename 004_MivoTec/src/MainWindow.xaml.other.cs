/*
 * Kept out of the build (README): members of MainWindow.xaml.cs that another MainWindow file
 * defines again, moved here so the build holds one definition of each.
 */
namespace MivoTec
{
    public partial class MainWindow
    {
        // MainWindow.xaml.cs:43, the other form of _fwUpdater (MainWindow.cs keeps the FirmwareUpdater one).
        private readonly FirmwareUpdateManager _fwUpdater = new FirmwareUpdateManager();

        // MainWindow.xaml.cs:60 and :62, repeated in MainWindow.cs (window drag state).
        private bool isDragging = false;
        private Point offset;

        // MainWindow.xaml.cs:309-323: this form of PendingUpdate has no user (MainWindow.6 holds the
        // one QueuePendingForSlider fills), and PendingMonitorUpdate is kept in MainWindow.6's int?
        // form, which the DDC writes take.
        private sealed class PendingUpdate
        {
            public double? Brightness;
            public double? Contrast;
            public bool BrightnessDirty;
            public bool ContrastDirty;
        }

        private sealed class PendingMonitorUpdate
        {
            public double? Brightness;
            public double? Contrast;
            public bool BrightnessDirty;
            public bool ContrastDirty;
        }
    }
}
