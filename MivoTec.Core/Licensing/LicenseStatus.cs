/*
 * Describes the outcome of a license check: a state plus an optional user message, the UTC expiry,
 * the whole days left and the feature values. Only Valid and ExpiringSoon let the product run.
 */
namespace MivoTec.Core.Licensing;

/// <summary>Validity of the license on this machine.</summary>
public enum LicenseState
{
    Valid,

    /// <summary>Valid but close to expiry — the user should be told.</summary>
    ExpiringSoon,

    /// <summary>License file exists but failed signature, binding or expiry checks.</summary>
    Invalid,

    /// <summary>No license file found.</summary>
    Missing,

    /// <summary>Online activation failed.</summary>
    ActivationFailed
}

public sealed record LicenseStatus(
    LicenseState State,
    string? Message = null,
    DateTime? ExpirationUtc = null,
    int? DaysRemaining = null,
    IReadOnlyDictionary<string, string>? Features = null)
{
    public bool IsUsable => State is LicenseState.Valid or LicenseState.ExpiringSoon;
}
