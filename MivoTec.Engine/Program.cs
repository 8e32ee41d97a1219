/*
 * Runs one engine pass per process and turns its outcome into the process exit code. A named mutex
 * keeps runs from overlapping. The command line is parsed into an EngineCommandLine, and RunAsync
 * then registers with and syncs from the management server, requires a usable licence and runs
 * EnginePipeline. With the splash option, the same RunAsync runs inside a WPF Application whose
 * Startup handler shows SplashWindow and feeds it progress, and the exit code comes back as the
 * return value of Application.Run. Any exception that escapes either path is logged and becomes
 * the Fatal exit code.
 */
using System.Globalization;
using System.IO;
using System.Windows;
using MivoTec.Core.Configuration;
using MivoTec.Core.Engine;
using MivoTec.Core.Licensing;
using MivoTec.Core.Localization;
using MivoTec.Core.Logging;
using MivoTec.Wpf;
using Serilog;
using Serilog.Events;

namespace MivoTec.Engine;

/// <summary>MivoTec.Engine.exe: entry "MivoTec.Engine.exe --reason:boot"; optionally --splash.</summary>
internal static class Program
{
    /// <summary>
    /// The Local\ prefix scopes the mutex to the current Windows session, so only runs in the same
    /// session wait on each other.
    /// </summary>
    private const string MutexName = @"Local\MivoTec.Engine";
    /// <summary>
    /// A second run waits up to 60 seconds for the first to finish, then gives up and exits with
    /// Busy.
    /// </summary>
    private static readonly TimeSpan MutexWait = TimeSpan.FromSeconds(60);

    [STAThread]
    private static int Main(string[] args)
    {
        LoggingSetup.Configure("MivoTec-Engine", LogEventLevel.Debug);
        var options = EngineCommandLine.Parse(args);
        Log.Information("=== MivoTec Engine starting (args: {Args}) ===", args);
        LogBuildInfo();

        using var mutex = new Mutex(false, MutexName);
        var locked = false;
        try
        {
            try
            {
                locked = mutex.WaitOne(MutexWait);
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex still passes ownership to this thread, so it counts as
                // acquired and must be released in finally.
                locked = true;
            }

            if (!locked)
            {
                Log.Warning("Another Engine run did not finish within {Seconds} s; this request is skipped.", MutexWait.TotalSeconds);
                return (int)EngineExitCode.Busy;
            }

            // Both paths run on this STA thread; without a splash it blocks synchronously until
            // RunAsync completes.
            return options.ShowSplash ? RunWithSplash(options) : RunAsync(options, null).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "Engine terminated unexpectedly.");
            return (int)EngineExitCode.Fatal;
        }
        finally
        {
            // ReleaseMutex throws if this thread does not own the mutex, so it is called only
            // after a successful wait.
            if (locked)
                mutex.ReleaseMutex();
            Log.Information("=== MivoTec Engine finished ===");
            // Flushing last lets the Fatal and finish messages reach the sinks before the process
            // exits.
            Log.CloseAndFlush();
        }
    }

    private static void LogBuildInfo()
    {
        try
        {
            var exe = Environment.ProcessPath;
            // With a separate core DLL, we log its build time - that shows whether the package was
            // copied over cleanly. Embedded builds: the entry assembly is the timestamp source.
            var corePath = typeof(EnginePipeline).Assembly.Location;
            Log.Information("Engine: {Exe}", exe);
            // When the core assembly has no file location, "(embedded)" is logged and
            // DateTime.MinValue is shown as the time.
            Log.Information("Core: {Core} (built {Time:yyyy-MM-dd HH:mm:ss})", string.IsNullOrEmpty(corePath) ? "(embedded)" : corePath,
                string.IsNullOrEmpty(corePath) ? DateTime.MinValue : File.GetLastWriteTime(corePath));
        }
        catch (Exception ex)
        {
            // Build info is only diagnostic, so a failure here is logged at Debug and never stops
            // the run.
            Log.Debug(ex, "Could not determine build info.");
        }
    }

    private static int RunWithSplash(EngineCommandLine options)
    {
        // With explicit shutdown, closing the splash does not end Run; only the app.Shutdown call
        // in finally does.
        var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        app.Startup += async (_, _) =>
        {
            SplashWindow? splash = null;
            // Starts as Fatal so that a failure before RunAsync returns still yields the Fatal
            // exit code.
            var exitCode = (int)EngineExitCode.Fatal;
            try
            {
                var language = LoadLanguage();
                splash = new SplashWindow();
                splash.InitSteps(10, 0);
                splash.ReportStep(0, language.T("Startup.Starting"));
                splash.Show();

                // Progress captures the UI synchronization context at construction, so ReportStep
                // runs on the UI thread even when the pipeline reports from another thread.
                var progress = new Progress<EngineProgress>(p => splash.ReportStep(p.Step, language.T(p.LanguageKey)));
                exitCode = await RunAsync(options, progress);
                await Task.Delay(250); // let the last message be seen
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Engine run with splash failed.");
            }
            finally
            {
                // Errors while closing are ignored so that Shutdown is always reached with the
                // exit code.
                try { splash?.Close(); } catch { /* ok */ }
                app.Shutdown(exitCode); // the exit code is the return value of Application.Run
            }
        };
        return app.Run();
    }

    private static async Task<int> RunAsync(EngineCommandLine options, IProgress<EngineProgress>? progress)
    {
        progress?.Report(new EngineProgress(0, "Startup.LoadingConfiguration"));

        // A run with /server and /group on the command line registers them before the first sync.
        if (!string.IsNullOrWhiteSpace(options.Server) && !string.IsNullOrWhiteSpace(options.Group))
            ManagementSync.Register(options.Server, options.Group);

        // Sync before the activation.
        await ManagementSync.SyncAsync();

        // No usable activation, no run: the exit code reports the licence failure.
        var license = await new LicenseService().EnsureActivatedAsync();
        // When the licence is unusable, only the sync has run. The failure is written to
        // LastRunStore with the service's message, and the splash gets its final failure step.
        if (!license.IsUsable)
        {
            Log.Error("License not usable ({State}): {Message}", license.State, license.Message);
            LastRunStore.Write(new EngineResult
            {
                StartedAt = DateTimeOffset.Now,
                Reason = options.Reason,
                ExitCode = EngineExitCode.LicenseFailed,
                Error = license.Message
            }, null);
            progress?.Report(new EngineProgress(9, "Startup.Failed"));
            return (int)EngineExitCode.LicenseFailed;
        }
        // A licence close to expiry still lets the pipeline run; it only adds a warning.
        if (license.State == LicenseState.ExpiringSoon)
            Log.Warning("License: {Message}", license.Message);

        var pipeline = new EnginePipeline();
        var result = await pipeline.RunAsync(new EngineOptions(options.Reason), progress);
        return (int)result.ExitCode;
    }

    /// <summary>Loads the language if known (the progress may use localized texts).</summary>
    private static Language LoadLanguage()
    {
        var language = new Language();
        string? code = null;
        try
        {
            code = IniValues.Get(IniStore.Read(MivoTecPaths.IniFile), "Settings", "Language");
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "Could not read the language from mivotec.ini.");
        }

        // The ini language takes precedence; if it is missing or unreadable, the current UI
        // culture name is used.
        language.SetLanguage(code ?? CultureInfo.CurrentUICulture.Name);
        return language;
    }
}

/// <summary>Command-line arguments: /splash, /reason:&lt;reason&gt;, /server:&lt;address&gt;, /group:&lt;name&gt;.</summary>
internal sealed record EngineCommandLine(bool ShowSplash, string Reason, string? Server, string? Group)
{
    /// <summary>
    /// Arguments that do not start with a slash after normalising are ignored, as are unknown keys.
    /// Keys are case-insensitive, and a later duplicate overrides an earlier one. For example,
    /// "--Reason:Boot" becomes "/Reason:Boot", which gives the key "reason" and the reason "boot".
    /// </summary>
    public static EngineCommandLine Parse(IEnumerable<string> args)
    {
        var splash = false;
        var reason = "manual";
        string? server = null;
        string? group = null;

        foreach (var raw in args)
        {
            var arg = raw.Trim();
            // Accept "--server:..." alongside "/server:...".
            if (arg.StartsWith("--"))
                arg = "/" + arg[2..];
            if (!arg.StartsWith('/'))
                continue;
            var colon = arg.IndexOf(':');
            // The key runs up to the first colon only, so "/server:host:8080" gives the key
            // "server" and the value "host:8080".
            var key = (colon > 0 ? arg[1..colon] : arg[1..]).ToLowerInvariant();
            // Without a colon the value is null; otherwise it is trimmed and stripped of
            // surrounding quotes.
            var value = colon > 0 ? arg[(colon + 1)..].Trim().Trim('"') : null;
            switch (key)
            {
                case "splash": splash = true; break;
                case "reason":
                {
                    // A bare "/reason" (no value) keeps the current reason.
                    if (string.IsNullOrWhiteSpace(value))
                        break;
                    reason = value!.ToLowerInvariant();
                    break;
                }
                // A bare "/server:" stores an empty string, which RunAsync treats like a missing
                // server and skips registration.
                case "server": server = value; break;
                case "group": group = value; break;
            }
        }

        return new EngineCommandLine(splash, reason, server, group);
    }
}
