namespace MivoTec.Core.Engine;

/// <summary>Which trigger started the run.</summary>
public sealed record EngineOptions(string Reason = "manual");
