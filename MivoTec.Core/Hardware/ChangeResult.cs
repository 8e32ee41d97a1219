/*
 * Outcome of a topology or mode change: nothing to do, done, or refused by Windows.
 */
namespace MivoTec.Core.Hardware;

public enum ChangeResult
{
    Unchanged,
    Applied,
    Failed
}
