/*
 * Kept out of the build (README): members of MainWindow.xaml.cs that another MainWindow file
 * defines again, moved here so the build holds one definition of each.
 */
namespace MivoTec
{
    public partial class MainWindow
    {
        // The other form of _fwUpdater (MainWindow.Handlers.cs keeps the FirmwareUpdater one).
        private readonly FirmwareUpdateManager _fwUpdater = new FirmwareUpdateManager();

        // Repeated in MainWindow.Handlers.cs (window drag state).
        private bool isDragging = false;
        private Point offset;

        // This form of PendingUpdate has no user (MainWindow.Helpers.cs holds the
        // one QueuePendingForSlider fills), and PendingMonitorUpdate is kept in MainWindow.Helpers.cs's int?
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
