/*
 * Builds the splash window from SplashOptions. The colors are written into the window's resources,
 * and then a background image is chosen. The order is a custom file from the search folders, then
 * the packaged light or dark image for the theme, then the packaged dark image. The parameterless
 * constructor reads the options from the ini file and falls back to an empty ini if reading
 * throws. After construction the host calls InitSteps and then ReportStep for each boot step.
 * ReportStep queues its work on the window's dispatcher, so any thread may call it. Image failures
 * are logged and never thrown.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Serilog;
using MivoTec.Core.Configuration;
using INI = IniParser.Model;

namespace MivoTec.Wpf;

public partial class SplashWindow : Window
{
    private static readonly ILogger _log = Log.ForContext<SplashWindow>();

    // Packaged splash images (project Images/).
    private const string PackBase = "pack://application:,,,/MivoTec.Wpf;component/Images/";
    /// <summary>
    /// Appended to PackBase to form the pack URIs of the packaged images.
    /// </summary>
    private const string LightFile = "Splash-L.png";
    private const string DarkFile  = "Splash-D.png";

    /// <summary>
    /// Designer / host convenience. Loads splash customization from the application ini file.
    /// </summary>
    public SplashWindow() : this(LoadOptions()) { }

    public SplashWindow(SplashOptions options)
    {
        InitializeComponent();
        ApplyColors(options);
        // A custom image that loads wins, and the packaged images are then not touched.
        string? applied = TrySetCustomImage(options.FileName);
        if (applied is not null)
        {
            _log.Information("Splash: using custom image {Path}", applied);
            return;
        }

        // If the theme image fails, the dark image is tried next, so in dark mode the same URI is
        // attempted twice.
        var primary = new Uri(PackBase + (options.IsLight ? LightFile : DarkFile), UriKind.Absolute);
        var fallback = new Uri(PackBase + DarkFile, UriKind.Absolute);
        if (!TrySetPackagedImage(primary) && !TrySetPackagedImage(fallback))
            _log.Warning("Splash: no image could be loaded (custom or packaged).");
    }

    /// <summary>Sets the segmented progress bar's step count and clears completion before any UI work.</summary>
    public void InitSteps(int stepCount, int startAt = 0)
    {
        // Runs on the calling thread, unlike ReportStep. Any exception from Configure is logged at
        // Debug level and swallowed, so a failed setup does not stop the boot.
        try { Steps.Configure(stepCount, startAt); }
        catch (Exception ex) { _log.Debug(ex, "Splash: InitSteps failed."); }
    }

    /// <summary>Advances the progress bar and updates the status caption.</summary>
    public void ReportStep(int step, string? text = null)
    {
        // May be called from a background thread — marshal to the UI thread.
        _ = Dispatcher.InvokeAsync(() =>
        {
            // AdvanceTo queues a further dispatcher call, so the bar moves in a later Render pass
            // than the caption update below.
            Steps.AdvanceTo(step);
            // A null or blank caption keeps the previous text, so a caller can advance the bar
            // without changing the caption.
            if (!string.IsNullOrWhiteSpace(text)) txtStep.Text = text;
        }, System.Windows.Threading.DispatcherPriority.Render);
    }

    private static SplashOptions LoadOptions()
    {
        try { return SplashOptions.Load(IniStore.Read(MivoTecPaths.IniFile)); }
        catch (Exception ex)
        {
            _log.Warning(ex, "Splash: could not read mivotec.ini; using defaults.");
            // An empty IniData gives Load no [Customize] values, so the window is built from the
            // fallback values.
            return SplashOptions.Load(new INI.IniData());
        }
    }

    private void ApplyColors(SplashOptions options)
    {
        var brush = new SolidColorBrush(options.ProgressColor);
        // Frozen brushes are immutable and can be shared across threads.
        brush.Freeze();
        var textBrush = new SolidColorBrush(options.TextColor);
        textBrush.Freeze();

        // Replacing the entries by key reaches the caption and the segments because they reference
        // these keys as DynamicResource.
        Resources["SplashProgressBrush"] = brush;
        Resources["SplashProgressColor"] = options.ProgressColor;
        Resources["SplashStepForeground"] = textBrush;
    }

    // --- Image ---

    /// <summary>
    /// Looks for the customized image by bare file name across the splash search folders
    /// (first match wins). Returns the resolved full path on success, null if
    /// nothing usable was found.
    /// </summary>
    private string? TrySetCustomImage(string fileName)
    {
        // Folders are tried in the order SplashSearchFolders yields them. The first file that
        // loads is used, and later folders are not checked.
        foreach (var folder in MivoTecPaths.SplashSearchFolders)
        {
            var candidate = Path.Combine(folder, fileName);
            if (TrySetImageFromFile(candidate))
                return candidate;
        }
        return null;
    }

    private bool TrySetImageFromFile(string path)
    {
        try
        {
            var info = new FileInfo(path);
            // Missing and zero-length files are rejected without opening them, so they log no
            // warning.
            if (!info.Exists || info.Length == 0) return false;

            // Stream + Freeze so the file handle is released and the image caches in memory.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var bi = new BitmapImage();
            bi.BeginInit();
            // With OnLoad, decoding happens inside EndInit. A corrupt file therefore throws here
            // and is caught below, and the brush keeps its previous image.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.StreamSource = stream;
            bi.EndInit();
            bi.Freeze();
            SplashBrush.ImageSource = bi;
            return true;
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Splash: custom image {Path} could not be loaded.", path);
            return false;
        }
    }

    /// <summary>
    /// Any exception while loading the resource is logged and turned into false, so the constructor
    /// can move on to the fallback URI.
    /// </summary>
    private bool TrySetPackagedImage(Uri uri)
    {
        try
        {
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.UriSource = uri;
            bi.EndInit();
            bi.Freeze();
            SplashBrush.ImageSource = bi;
            return true;
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Splash: packaged image {Uri} could not be loaded.", uri);
            return false;
        }
    }
}
