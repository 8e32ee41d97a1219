/*
 * Phase result: a status plus an optional message. Skipped and Failed factories require a message.
 */
using MivoTec.Core.Hardware;

namespace MivoTec.Core.Engine;

public enum PhaseStatus
{
    Skipped,
    Unchanged,
    Applied,
    Failed
}

/// <summary>Per-phase result.</summary>
public sealed record PhaseOutcome(PhaseStatus Status, string? Message = null)
{
    public static PhaseOutcome Skipped(string reason) => new(PhaseStatus.Skipped, reason);

    public static PhaseOutcome Unchanged(string? message = null) => new(PhaseStatus.Unchanged, message);

    public static PhaseOutcome Applied(string? message = null) => new(PhaseStatus.Applied, message);

    public static PhaseOutcome Failed(string message) => new(PhaseStatus.Failed, message);

    /// <summary>
    /// Any ChangeResult other than Unchanged or Applied becomes Failed, with a default message when
    /// none is given.
    /// </summary>
    public static PhaseOutcome From(ChangeResult result, string? message = null) => result switch
    {
        ChangeResult.Unchanged => Unchanged(message),
        ChangeResult.Applied => Applied(message),
        _ => Failed(message ?? "Change was rejected by Windows.")
    };
}
