/*
 * Stage number and language key reported to the user interface.
 */
namespace MivoTec.Core.Engine;

/// <summary>One pipeline stage reached.</summary>
public readonly record struct EngineProgress(int Step, string LanguageKey)
{
    public const int LastStep = 9;
}
