/*
 * Builds the startup splash window. It picks a background image, can recolor the progress caption,
 * and lets startup code drive a step indicator. An image file placed in the common application
 * data folder wins. Otherwise the light or dark packaged image is chosen from the saved settings
 * or the Windows apps theme, with the dark image as the fallback on any failure. After
 * construction, callers use InitSteps once and then ReportStep for each stage; ReportStep may be
 * called from any thread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MivoTec.Controls;
using Serilog;

namespace MivoTec
{
    public partial class SplashWindow : Window
    {
        private static readonly ILogger _log = Log.ForContext<SplashWindow>();
        private const string PackBase = "pack://application:,,,/Images/";
        private const string LightFile = "Splash-SG-L-26.01a.png";
        private const string DarkFile = "Splash-SG-D-26.01a.png";

        public SplashWindow()
        {
            InitializeComponent();

            // Sanity
            if (SplashBrush == null)
            {
                _log.Warning("[Splash] SplashBrush is null (check XAML name).");
                return;
            }

            var fallbackDark = new Uri(PackBase + DarkFile, UriKind.Absolute);

            // 0) PRIORITY: Custom splash image from %ProgramData%\QUASALIX Software\MivoTec\Hidden\Splash.png
            var customPath = GetCustomSplashPath();
            var loadedCustom = TrySetSplashImageFromFile(customPath);
            if (loadedCustom)
            {
                _log.Information($"[Splash] Using custom splash image: {customPath}");
            }

            if (!loadedCustom)
            {
                try
                {
                    // Load settings and resolve image via Settings.Mode/WindowsMode
                    var s = MivoTecSettings.Load(MivoTecPaths.iniFilePath);
                    var effectiveMode = DetermineEffectiveMode(s); // "light" | "dark"
                    var assetUri = ResolveSplashAssetUri(effectiveMode); // returns pack:// Uri

                    // If the chosen packaged image cannot be loaded, the dark one is tried. Its
                    // result is not checked, so when that also fails the brush keeps its previous
                    // image.
                    if (!TrySetSplashImage(assetUri))
                    {
                        _log.Warning($"[Splash] Could not load '{assetUri}'. Falling back to '{fallbackDark}'.");
                        TrySetSplashImage(fallbackDark);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while loading the settings or resolving the mode ends with the
                    // dark image.
                    _log.Warning($"[Splash] Exception. Falling back to dark. {ex}");
                    TrySetSplashImage(fallbackDark);
                }
            }

            // OPTIONAL: progress text color override via splash.ini
            ApplySplashIniOverrides();
        }

        /// <summary>
        /// Returns true only after the image at filePath has been decoded and set. An empty or
        /// whitespace path, a missing file, a zero-length file or any read or decode error returns
        /// false, and the caller then falls back to the packaged images.
        /// </summary>
        private bool TrySetSplashImageFromFile(string? filePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath))
                    return false;

                if (!File.Exists(filePath))
                    return false;

                var fi = new FileInfo(filePath);
                if (fi.Length <= 0)
                    return false;

                if (SplashBrush is null)
                {
                    _log.Warning("[Splash] SplashBrush is null (check XAML x:Name=\"SplashBrush\")");
                    return false;
                }

                // Load the custom deployed image fully into memory so the file can be replaced/removed later.
                using var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                // FileShare.ReadWrite lets the file open even while another process has it open
                // for writing. With the OnLoad cache option the pixels are read during EndInit, so
                // disposing the stream at the end of the method does not affect the image.
                var bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad; // keeps no file-handle locks
                bmp.StreamSource = fs;
                bmp.EndInit();
                // Freezing makes the bitmap read-only so it can be used from any thread.
                bmp.Freeze();

                SplashBrush.ImageSource = bmp;
                return true;
            }
            catch (Exception ex)
            {
                _log.Warning($"[Splash] Custom splash exception: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Reads the caption color from splash.ini in the common application data folder. A missing
        /// file, a missing key or a color that does not parse leaves the current
        /// SplashStepForeground resource unchanged.
        /// </summary>
        private void ApplySplashIniOverrides()
        {
            var iniSplash = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"QUASALIX Software\MivoTec\splash.ini");

            if (!File.Exists(iniSplash)) return;

            // An unparsable file reads as empty.
            var data = MivoTec.Core.Configuration.IniStore.Read(iniSplash);

            // expect: [Settings] ProgressTextColor = #RRGGBB or #AARRGGBB
            var hex = data["Settings"]?["ProgressTextColor"];
            if (string.IsNullOrWhiteSpace(hex)) return;

            if (TryParseHexColor(hex.Trim(), out var c))
            {
                var brush = new SolidColorBrush(c);
                if (brush.CanFreeze) brush.Freeze();
                Resources["SplashStepForeground"] = brush;
            }
        }

        /// <summary>
        /// Accepts six or eight hex digits, with a leading #, 0x or neither; six digits get full
        /// opacity. For example, "0x80FF0000" becomes "#80FF0000", giving A=0x80, R=0xFF, G=0, B=0,
        /// while "336699" becomes "#FF336699". Three-digit short forms and any other length return
        /// false and leave color at its default.
        /// </summary>
        private static bool TryParseHexColor(string input, out System.Windows.Media.Color color)
        {
            color = default;

            string s = input.Trim();
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                s = "#" + s[2..];
            if (!s.StartsWith("#"))
                s = "#" + s;

            if (s.Length == 7) s = "#FF" + s[1..];
            if (s.Length != 9) return false;

            // The eight digits are read as one 32-bit number in AARRGGBB order and then split into
            // bytes by shifting.
            if (!uint.TryParse(s[1..], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                return false;

            byte a = (byte)((v >> 24) & 0xFF);
            byte r = (byte)((v >> 16) & 0xFF);
            byte g = (byte)((v >> 8) & 0xFF);
            byte b = (byte)(v & 0xFF);

            color = System.Windows.Media.Color.FromArgb(a, r, g, b);
            return true;
        }

        private static string GetCustomSplashPath()
        {
            var programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return Path.Combine(programData, "QUASALIX Software", "MivoTec", "Hidden", "Splash.png");
        }

        /// <summary>
        /// Initialise the SG-dots progress indicator.
        /// </summary>
        public void InitSteps(int stepCount, int startAt = 0)
        {
            try { Steps?.Configure(stepCount, startAt); }
            catch { /* best-effort */ }
        }

        /// <summary>
        /// Advance the SG-dots progress indicator to a step and optionally
        /// override the fallback caption text. Dispatched on UI thread.
        /// </summary>
        public void ReportStep(int stepIndex0Based, string? text = null)
        {
            try
            {
                // InvokeAsync queues the update on the window's UI thread and returns at once, so
                // a background thread can report progress without waiting. A null or whitespace
                // text keeps the current caption.
                Dispatcher.InvokeAsync(() =>
                {
                    Steps?.AdvanceTo(stepIndex0Based);
                    if (!string.IsNullOrWhiteSpace(text) && txtStep != null)
                        txtStep.Text = text!;
                }, System.Windows.Threading.DispatcherPriority.Render);
            }
            catch { /* best-effort */ }
        }

        private bool TrySetSplashImage(Uri uri)
        {
            try
            {
                // Opening the resource stream first checks that the packaged image exists. The
                // stream is then disposed and the bitmap loads from the URI itself. A missing
                // resource ends in false, either here or in the catch.
                var res = Application.GetResourceStream(uri);
                if (res?.Stream == null) return false;
                res.Stream.Dispose();

                var bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.UriSource = uri;
                bmp.EndInit();
                bmp.Freeze();

                SplashBrush.ImageSource = bmp;
                return true;
            }
            catch (Exception ex)
            {
                _log.Error($"[Splash] Failed to load image '{uri}': {ex.Message}");
                return false;
            }
        }

        private static string DetermineEffectiveMode(MivoTecSettings s)
        {
            // 1) WindowsMode has priority
            if (s.WindowsMode)
            {
                // Windows Apps: 1=light, 0=dark
                return IsWindowsAppsThemeLight() ? "light" : "dark";
            }

            // 2) Otherwise manual mode: "light" or "dark"
            return NormalizeMode(s.Mode);
        }

        private static string NormalizeMode(string? modeRaw)
        {
            // Null, empty and unknown values all map to dark. For example, " Licht " is trimmed
            // and lowered to "licht", which gives light.
            var m = (modeRaw ?? string.Empty).Trim().ToLowerInvariant();

            return m switch
            {
                "light" or "bright" or "white" or "licht" => "light",
                "dark" or "black" or "night" or "donker" => "dark",
                _ => "dark"
            };
        }

        private static Uri ResolveSplashAssetUri(string effectiveMode)
        {
            // expected: Images/Splash-SG-L-26.01a.png, Images/Splash-SG-D-26.01a.png
            string file = string.Equals(effectiveMode, "light", StringComparison.OrdinalIgnoreCase)
                ? LightFile
                : DarkFile;
            return new Uri(PackBase + file, UriKind.Absolute);
        }

        /// <summary>
        /// AppsUseLightTheme must equal 1 for light. A missing key or value, a value that does not
        /// convert to an integer, or a registry error all count as dark.
        /// </summary>
        private static bool IsWindowsAppsThemeLight()
        {
            try
            {
                using var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
                var v = key?.GetValue("AppsUseLightTheme");
                if (v == null) return false;
                return Convert.ToInt32(v, CultureInfo.InvariantCulture) == 1;
            }
            catch
            {
                return false;
            }
        }
    }
}
