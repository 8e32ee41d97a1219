namespace MivoTec.Core.Engine;

/// <summary>
/// One executed (or deliberately skipped) phase, recorded for the structured outcome.
/// </summary>
public sealed record PhaseReport(string Name, PhaseStatus Status, long DurationMs, string? Message);
