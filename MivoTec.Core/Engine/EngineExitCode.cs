/*
 * Process exit codes of MivoTec.Engine.exe, shared by the engine, the main app (which takes
 * NoMonitors as success) and the agent (which also reports a cancelled run).
 */
namespace MivoTec.Core.Engine;

public enum EngineExitCode
{
    Success = 0,

    /// <summary>At least one phase failed.</summary>
    Failed = 1,

    /// <summary>No DDC-capable monitor was found, so there was nothing to do.</summary>
    NoMonitors = 10,

    /// <summary>Another run held the engine mutex for too long.</summary>
    Busy = 11,

    LicenseFailed = 12,

    /// <summary>The agent stopped the run before it finished.</summary>
    Cancelled = 13,

    /// <summary>An exception escaped the run.</summary>
    Fatal = 99
}
