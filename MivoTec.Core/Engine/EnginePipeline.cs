/*
 * Runs one engine pass: reads mivotec.ini, runs the seven phases in order and reports each phase's
 * step before it starts. Once a phase sets StopRequested the remaining phases are skipped. Each
 * phase is timed into a PhaseReport; an exception fails that phase only. The outcomes become the
 * exit code, and the result is stored through LastRunStore with the DDC values per monitor.
 */
using System.Diagnostics;
using MivoTec.Core.Configuration;
using MivoTec.Core.Engine.Phases;
using Serilog;

namespace MivoTec.Core.Engine;

public sealed class EnginePipeline
{
    private static readonly ILogger _log = Log.ForContext<EnginePipeline>();

    private readonly IEnginePhase[] _phases =
    [
        new ExtendPhase(), new DiscoverPhase(), new ProfilesPhase(), new LayoutPhase(),
        new DdcPhase(), new PrimaryPhase(), new VerifyPhase()
    ];

    public async Task<EngineResult> RunAsync(EngineOptions options, IProgress<EngineProgress>? progress)
    {
        var startedAt = DateTimeOffset.Now;
        var context = new EngineContext(IniStore.Read(MivoTecPaths.IniFile), options.Reason, progress, CancellationToken.None);
        var reports = new List<PhaseReport>();
        _log.Information("Engine pipeline: start (reason {Reason}).", options.Reason);

        foreach (IEnginePhase phase in _phases)
        {
            if (context.StopRequested)
            {
                reports.Add(new PhaseReport(phase.Name, PhaseStatus.Skipped, 0, "Run stopped."));
                continue;
            }

            context.ReportProgress(phase.ProgressStep, phase.ProgressKey);
            var watch = Stopwatch.StartNew();
            PhaseOutcome outcome;
            try
            {
                outcome = await phase.RunAsync(context).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Phase {Phase} failed.", phase.Name);
                outcome = PhaseOutcome.Failed(ex.Message);
            }

            reports.Add(new PhaseReport(phase.Name, outcome.Status, watch.ElapsedMilliseconds, outcome.Message));
            _log.Information("Phase {Phase}: {Status} in {Ms} ms. {Message}", phase.Name, outcome.Status, watch.ElapsedMilliseconds, outcome.Message);
        }

        PhaseReport? failed = reports.FirstOrDefault(r => r.Status == PhaseStatus.Failed);
        EngineExitCode exitCode = failed is not null ? EngineExitCode.Failed
            : context.StopRequested ? EngineExitCode.NoMonitors
            : EngineExitCode.Success;
        context.ReportProgress(EngineProgress.LastStep, failed is null ? "Startup.Done" : "Startup.Failed");

        var result = new EngineResult
        {
            StartedAt = startedAt,
            Reason = options.Reason,
            ExitCode = exitCode,
            Error = failed is null ? null : $"{failed.Name}: {failed.Message}",
            Phases = reports
        };
        LastRunStore.Write(result, context.DdcResults);
        _log.Information("Engine pipeline: finished with {ExitCode}.", exitCode);
        return result;
    }
}
