/*
 * Starts the WPF application as a single instance. It sets up the Serilog file log, takes a named
 * system mutex, and then either runs the App or hands off to the copy that is already running. A
 * second start with /engine or --engine ends quietly; any other second start restores and focuses
 * the first copy's main window and then exits. On the way out the mutex is released and the log is
 * flushed, whether the app ended normally or with an exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Serilog;
using Serilog.Events;

namespace MivoTec;

public class Program
{
    private static readonly string LogFolder = MivoTecPaths.logFolder;
    /// <summary>
    /// Daily rolling inserts the date before ".log", for example MivoTec-20250101.log. Size
    /// rolling at 10,485,760 bytes adds a numbered suffix. Thirty files are kept.
    /// </summary>
    private static readonly string LogFile = Path.Combine(LogFolder, "MivoTec-.log");

    private static Mutex? _mutex;
    private const int SW_RESTORE = 9; // Wiederherstellen eines zuvor minimierten Fensters

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    /// <summary>
    /// Setting the field to null makes any later call do nothing, including the one in Main's
    /// finally block.
    /// </summary>
    public static void ReleaseAppMutex()
    {
        _mutex?.ReleaseMutex();
        _mutex?.Dispose();
        _mutex = null;
    }

    [STAThread]
    public static void Main(string[] args)
    {
        try
        {
            // Failure is ignored so that a log folder that cannot be created never stops the
            // application from starting.
            Directory.CreateDirectory(LogFolder);
        }
        catch { /* ignore */ }

        // The logger is set up before the mutex check so that even a second instance logs why it
        // exits.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .Enrich.FromLogContext()
            .WriteTo.File(
                LogFile,
                rollingInterval: RollingInterval.Day, // one file per day, date inserted before ".log"
                fileSizeLimitBytes: 10 * 1024 * 1024,
                retainedFileCountLimit: 30,
                rollOnFileSizeLimit: true,
                shared: true,                                        // >>> let another instancee write at the same time
                flushToDiskInterval: TimeSpan.FromSeconds(1),
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} " +
                                "(pid:{ProcessId} tid:{ThreadId}) " +
                                "{Message:lj}{NewLine}{Exception}")
            .CreateLogger();

        Log.Information("=== MivoTec bootstrap starting (args: {Args}) ===", args);

        try
        {
            // Single instance guard (uses mutex)
            bool isNewInstance;
            // Passing true requests initial ownership. isNewInstance is true only when this call
            // created the mutex, which means no other process holds the name.
            _mutex = new Mutex(true, "MivoTecSingleInstance", out isNewInstance);
            GC.KeepAlive(_mutex);

            if (!isNewInstance)
            {
                // An engine run request is dropped silently while another instance is running.
                if (args.Any(a => string.Equals(a, "/engine", StringComparison.OrdinalIgnoreCase) ||
                                  string.Equals(a, "--engine", StringComparison.OrdinalIgnoreCase)))
                {
                    Log.Warning("Engine request ignored because another instance is already running.");
                    return;
                }

                Log.Warning("Another instance detected, bringing to foreground and exiting.");
                // Falls die andere Instanz versteckt ist, diese einblenden:
                BringExistingInstanceToFront();
                return; // exit current instance
            }

            var app = new MivoTec.App();
            app.InitializeComponent();
            Log.Information("MivoTec application initialized; launching UI loop...");
            app.Run();
        }
        catch (Exception ex)
        {
            // Exceptions from startup and from the UI loop are logged but not rethrown, so the
            // process still ends through the finally block.
            Log.Fatal(ex, "Fatal error during application bootstrap");
        }
        finally
        {
            try
            {
                ReleaseAppMutex();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error releasing application");
            }
            Log.Information("=== MivoTec bootstrap finished ===");
            // Writes out events still buffered by the one-second flush interval before the process
            // exits.
            Log.CloseAndFlush();
        }
    }

    private static void BringExistingInstanceToFront()
    {
        try
        {
            var current = Process.GetCurrentProcess();
            var all = Process.GetProcessesByName(current.ProcessName);
            foreach (var p in all)
            {
                // Every other process with the same executable name is treated as the running
                // instance, and each one whose MainWindowHandle is zero is skipped.
                if (p.Id == current.Id) continue;
                IntPtr handle = p.MainWindowHandle;
                if (handle != IntPtr.Zero)
                {
                    ShowWindow(handle, SW_RESTORE);
                    SetForegroundWindow(handle);
                    Log.Information("Brought existing instance (pid={Pid}) to foreground", p.Id);
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to bring existing instance to front");
        }
    }
}
