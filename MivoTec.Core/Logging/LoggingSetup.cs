/*
 * Replaces Serilog's global logger once per process with a daily file logger in the product's log
 * folder. A lock and a flag make repeat or concurrent calls do nothing after the first success. A
 * nested enricher adds the process and thread IDs that the output template prints on every line.
 */
using MivoTec.Core.Configuration;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace MivoTec.Core.Logging;

/// <summary>
/// Wires up Serilog's static <see cref="Log.Logger"/>.
///
/// One call per process at startup. A daily-rolling file sink writes to
/// <c>{MivoTecPaths.LogFolder}\{filePrefix}-YYYYMMDD.log</c>.
/// </summary>
public static class LoggingSetup
{
    private static readonly object _sync = new();
    /// <summary>
    /// Set only after the logger is built, so a failed attempt leaves it false and a later call
    /// tries again.
    /// </summary>
    private static bool _configured;

    /// <summary>
    /// The ProcessId and ThreadId tokens here are filled by ProcessThreadEnricher below.
    /// </summary>
    public const string OutputTemplate =
        "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} (pid:{ProcessId} tid:{ThreadId}) [{Level:u3}] {SourceContext}: {Message:lj}{NewLine}{Exception}";

    public static void Configure(string filePrefix, LogEventLevel minimumLevel = LogEventLevel.Debug)
    {
        lock (_sync)
        {
            if (_configured) return;

            try
            {
                var logFolder = MivoTecPaths.LogFolder;
                Directory.CreateDirectory(logFolder);

                // Log.Logger is assigned only after the whole chain succeeds, so an exception
                // anywhere above leaves the previous global logger in place.
                Log.Logger = new LoggerConfiguration()
                    .MinimumLevel.Is(minimumLevel)
                    .Enrich.FromLogContext()
                    .Enrich.With(new ProcessThreadEnricher())
                    .WriteTo.File(
                        Path.Combine(logFolder, $"{filePrefix}-.log"),
                        rollingInterval: RollingInterval.Day,
                        outputTemplate: OutputTemplate,
                        fileSizeLimitBytes: 10 * 1024 * 1024,   // 10 MB per-file backstop
                        rollOnFileSizeLimit: true,
                        shared: true,                            // tolerates other writer processes
                        flushToDiskInterval: TimeSpan.FromSeconds(1),
                        retainedFileCountLimit: 30)              // belt-and-suspenders with LogRetention
                    .CreateLogger();

                _configured = true;
                // Goes through the logger just assigned, so the sink's first output confirms where
                // logs are going.
                Log.Information("Logging configured for {Prefix} in {Folder}", filePrefix, logFolder);
            }
            catch
            {
                // Logging MUST NOT take down the app. If anything in the constructor
                // throws (permissions, bad path, etc.) fall open to a no-op logger so
                // callers using `Serilog.Log.Information(...)` keep working.
            }
        }
    }

    /// <summary>
    /// Stamps every log line with our process + thread IDs.
    /// </summary>
    private sealed class ProcessThreadEnricher : ILogEventEnricher
    {
        /// <summary>
        /// Read once and cached in a static field, since it cannot change within a process; the
        /// thread ID is read for each event instead.
        /// </summary>
        private static readonly int ProcessId = System.Environment.ProcessId;

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // AddPropertyIfAbsent leaves untouched any value the event already carries, for
            // example one pushed through LogContext.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("ProcessId", ProcessId));
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("ThreadId", Environment.CurrentManagedThreadId));
        }
    }
}
