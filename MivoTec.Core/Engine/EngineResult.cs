/*
 * Outcome of one engine run as stored in lastrun.json: when and why it ran, the exit code, the
 * first error, the phase reports and the brightness and contrast written per monitor.
 */
namespace MivoTec.Core.Engine;

public sealed record EngineResult
{
    public DateTimeOffset StartedAt { get; init; }
    public string Reason { get; init; } = "manual";
    public EngineExitCode ExitCode { get; init; }
    public string? Error { get; init; }
    public IReadOnlyList<PhaseReport> Phases { get; init; } = [];
    public IReadOnlyList<MonitorResult> Monitors { get; init; } = [];
}

/// <summary>Brightness and contrast sent to one monitor; null when not written.</summary>
public sealed record MonitorResult(string? Serial, int? Brightness, int? Contrast);
