/*
 * Starts the engine executable (EngineLauncher.EngineExe) as a child process with /reason:<reason>,
 * and /splash when [Agent] Splash is on. Request starts a run now and drops a pending debounced
 * request; while a run is going, a plain request is dropped (that run covers it) and an urgent one
 * starts another, which the engine's own mutex makes wait for the first. RequestDebounced
 * coalesces a burst: each call restarts the [Agent] Delay wait, and one run with the last reason
 * starts when the wait ends. Completed is raised (on any thread) when a run ends, with the
 * engine's exit code, or EngineExitCode.Cancelled when Dispose stopped the run (the engine's
 * process tree is killed). A run that cannot start is logged and raises nothing.
 */
using System.Diagnostics;
using MivoTec.Core.Configuration;
using MivoTec.Core.Engine;
using MivoTec.Core.Ipc;
using Serilog;

namespace MivoTec.Agent;

internal sealed record EngineRunCompleted(int ExitCode, string Reason);

internal sealed class EngineRunner : IDisposable
{
    private static readonly ILogger _log = Log.ForContext<EngineRunner>();

    private readonly Func<AgentSettings> _settings;
    private readonly CancellationTokenSource _cts = new();
    private readonly object _sync = new();
    private System.Threading.Timer? _debounce;
    private string _debouncedReason = "";
    private int _running;

    public EngineRunner(Func<AgentSettings> settings)
    {
        _settings = settings;
    }

    public event Action<EngineRunCompleted>? Completed;

    public bool IsRunning => Volatile.Read(ref _running) > 0;

    public void Request(string reason, bool urgent = false)
    {
        lock (_sync)
        {
            _debounce?.Dispose();
            _debounce = null;
        }
        if (IsRunning && !urgent)
        {
            _log.Information("Engine already running; request ({Reason}) dropped.", reason);
            return;
        }
        _ = RunAsync(reason, _cts.Token);
    }

    public void RequestDebounced(string reason)
    {
        lock (_sync)
        {
            _debouncedReason = reason;
            _debounce?.Dispose();
            _debounce = new System.Threading.Timer(_ => Request(_debouncedReason), null, _settings().Delay, Timeout.InfiniteTimeSpan);
        }
    }

    private async Task RunAsync(string reason, CancellationToken ct)
    {
        var startInfo = new ProcessStartInfo
        {
            FileName = EngineLauncher.EngineExe,
            WorkingDirectory = MivoTecPaths.AppBaseFolder,
            UseShellExecute = false
        };
        if (_settings().Splash)
            startInfo.ArgumentList.Add("/splash");
        startInfo.ArgumentList.Add("/reason:" + reason);

        int? exitCode = null;
        Interlocked.Increment(ref _running);
        try
        {
            // Without shell execute, Start returns a process or throws.
            using Process process = Process.Start(startInfo)!;
            _log.Information("Engine started ({Reason}).", reason);
            try
            {
                await process.WaitForExitAsync(ct).ConfigureAwait(false);
                exitCode = process.ExitCode;
            }
            catch (OperationCanceledException)
            {
                process.Kill(entireProcessTree: true);
                exitCode = (int)EngineExitCode.Cancelled;
            }
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Could not run {Exe}.", EngineLauncher.EngineExe);
        }
        finally
        {
            Interlocked.Decrement(ref _running);
        }

        if (exitCode is int code)
        {
            _log.Information("Engine run ({Reason}) ended with {ExitCode}.", reason, code);
            Completed?.Invoke(new EngineRunCompleted(code, reason));
        }
    }

    public void Dispose()
    {
        lock (_sync)
        {
            _debounce?.Dispose();
            _debounce = null;
        }
        _cts.Cancel();
    }
}
