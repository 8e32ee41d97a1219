/*
 * Result of ForceRules.Decide for the pair (A, B): no rule applies, A goes left, or B goes left.
 */
namespace MivoTec.Core.Configuration;

public enum ForceDecision
{
    None,
    ALeft,
    BLeft
}
