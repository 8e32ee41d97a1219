/*
 * Starts the app as a single instance per session, or hands off to a helper executable when
 * /engine or --engine appears among the arguments. Main sets up logging first and checks the
 * switch before creating the named mutex, so forwarding never takes the single-instance lock. Only
 * the process that created the mutex runs the WPF App; later launches look for a same-named
 * process in their session and restore its window. The static mutex is shared with
 * ReleaseAppMutex, which Main's finally block always calls, so every path releases it, flushes the
 * log and returns an exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using MivoTec.Core.Configuration;
using MivoTec.Core.Engine;
using MivoTec.Core.Ipc;
using MivoTec.Core.Logging;
using Serilog;
using Serilog.Events;

namespace MivoTec;

/// <summary>
/// Entry point. Enforces a single instance per session: a second launch
/// brings the already-running instance to the foreground instead of opening
/// another window, then exits. The /engine switch forwards to the engine
/// executable instead.
/// </summary>
public static class Program
{
    private const string SingleInstanceName = "MivoTecSingleInstance";
    /// <summary>
    /// Holds the mutex for the first instance's whole lifetime; it is null before Main creates it
    /// and after ReleaseAppMutex runs.
    /// </summary>
    private static Mutex? _mutex;

    [DllImport("user32.dll")] private static extern bool SetForegroundWindow(IntPtr hWnd);
    [DllImport("user32.dll")] private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    private const int SW_RESTORE = 9;

    /// <summary>
    /// Releases and disposes the single-instance mutex. Safe to call more than once.
    /// </summary>
    public static void ReleaseAppMutex()
    {
        try
        {
            // ReleaseMutex throws ApplicationException when the calling thread does not own the
            // mutex, as for a second launch that opened it without ownership; catching it keeps
            // Dispose below from being skipped.
            _mutex?.ReleaseMutex();
        }
        catch (ApplicationException)
        {
            // Mutex already released — nothing to do.
        }
        _mutex?.Dispose();
        // Nulling the field makes a repeated call a no-op, since both statements above use
        // null-conditional access.
        _mutex = null;
    }

    /// <summary>
    /// WPF requires its UI thread to be a single-threaded apartment.
    /// </summary>
    [STAThread]
    public static int Main(string[] args)
    {
        LoggingSetup.Configure("MivoTec", LogEventLevel.Debug);
        Log.Information("=== MivoTec starting (args: {Args}) ===", args);

        try
        {
            // /engine: hand the work to the engine executable and return its exit code.
            if (args.Any(a => a.Equals("/engine", StringComparison.OrdinalIgnoreCase) ||
                              a.Equals("--engine", StringComparison.OrdinalIgnoreCase)))
            {
                return ForwardToEngine();
            }

            // Single-instance gate: any launch that finds the mutex held
            // brings the existing instance forward and exits 0.
            _mutex = new Mutex(initiallyOwned: true, SingleInstanceName, out bool isFirst);
            if (!isFirst)
            {
                Log.Information("Another instance is running; bringing it to the foreground.");
                BringExistingInstanceToFront();
                return 0;
            }

            var app = new App();
            app.InitializeComponent();
            // Run blocks until the app shuts down and returns its exit code, which keeps the mutex
            // held for that whole time.
            return app.Run();
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "Fatal error during application bootstrap.");
            // Any bootstrap exception yields exit code 2, the same code ForwardToEngine returns
            // for its own failures.
            return 2;
        }
        finally
        {
            // Runs on every return path: after forwarding the field is still null, and after a
            // second launch the release attempt fails harmlessly before the handle is disposed.
            ReleaseAppMutex();
            Log.Information("=== MivoTec finished ===");
            Log.CloseAndFlush();
        }
    }

    /// <summary>
    /// `/engine` path: launch the engine executable, wait for it and propagate its
    /// exit code.
    /// </summary>
    private static int ForwardToEngine()
    {
        var enginePath = EngineLauncher.EngineExe;
        if (!File.Exists(enginePath))
        {
            Log.Error("/engine requested, but {Exe} was not found.", enginePath);
            return 2;
        }

        Log.Information("/engine forwarded to {Exe}.", enginePath);
        // The engine always gets these fixed arguments; none of the user's own arguments are
        // passed on.
        var psi = new ProcessStartInfo(enginePath, "/splash /reason:manual")
        {
            WorkingDirectory = MivoTecPaths.AppBaseFolder,
            UseShellExecute = false
        };
        using var proc = Process.Start(psi);
        if (proc is null) return 2;
        // This thread blocks until the engine ends; any exit code other than 10 passes through
        // unchanged, so 3 returns 3.
        proc.WaitForExit();
        // Exit code 10 is reported as success.
        return proc.ExitCode == (int)EngineExitCode.NoMonitors ? (int)EngineExitCode.Success : proc.ExitCode;
    }

    /// <summary>
    /// Brings the already-running instance's main window to the foreground.
    /// Best-effort: a failure here is logged, never fatal.
    /// </summary>
    private static void BringExistingInstanceToFront()
    {
        try
        {
            var current = Process.GetCurrentProcess();
            // Only processes with this executable's own process name are candidates.
            foreach (var process in Process.GetProcessesByName(current.ProcessName))
            {
                // Skips itself and copies in other user sessions, matching the per-session scope
                // of a mutex name without a Global\ prefix.
                if (process.Id == current.Id || process.SessionId != current.SessionId)
                    continue;

                IntPtr handle = process.MainWindowHandle;
                // A process without a main window, for example one still starting, has a zero
                // handle and is skipped; every matching process that has a window is restored.
                if (handle != IntPtr.Zero)
                {
                    // Restoring first un-minimizes the window, because bringing it to the
                    // foreground alone would leave a minimized window minimized.
                    ShowWindow(handle, SW_RESTORE);
                    SetForegroundWindow(handle);
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Could not bring the existing instance to the foreground.");
        }
    }
}
