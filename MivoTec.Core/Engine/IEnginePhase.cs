/*
 * One step of an engine run. The pipeline reports ProgressStep and ProgressKey before RunAsync.
 */
namespace MivoTec.Core.Engine;

public interface IEnginePhase
{
    string Name { get; }
    int ProgressStep { get; }
    string ProgressKey { get; }

    Task<PhaseOutcome> RunAsync(EngineContext context);
}
