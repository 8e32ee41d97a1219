// Stand-in for the Standard.Licensing package: only the members MivoTec calls
// (the validation chain Validate().ExpirationDate(now).And().Signature(key).AssertValidLicense()).
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Standard.Licensing.Validation;

/// <summary>One failed check.</summary>
public interface IValidationFailure
{
    string Message { get; }
}

/// <summary>A chain waiting for its next check.</summary>
public interface IStartValidationChain
{
    /// <summary>Fails when the licence's expiry is at or before <paramref name="now"/> (UTC).</summary>
    IValidationChain ExpirationDate(DateTime now);

    /// <summary>
    /// Fails unless the licence's <c>&lt;Signature&gt;</c> verifies against the public key, given as
    /// base64 of a DER SubjectPublicKeyInfo (ECDSA, SHA-512, DER signature).
    /// </summary>
    IValidationChain Signature(string publicKey);
}

/// <summary>A chain holding at least one check.</summary>
public interface IValidationChain
{
    /// <summary>Starts the next check.</summary>
    IStartValidationChain And();

    /// <summary>Runs every check; an empty result means the licence is valid. Never throws.</summary>
    IEnumerable<IValidationFailure> AssertValidLicense();
}

public static class LicenseValidationExtensions
{
    /// <summary>Starts a validation chain for the licence.</summary>
    public static IStartValidationChain Validate(this License license)
    {
        ArgumentNullException.ThrowIfNull(license);
        return new ValidationChain(license);
    }
}

internal sealed record ValidationFailure(string Message) : IValidationFailure;

internal sealed class ValidationChain : IStartValidationChain, IValidationChain
{
    private readonly License _license;
    private readonly List<Func<IValidationFailure?>> _checks = new();

    public ValidationChain(License license)
    {
        _license = license;
    }

    public IValidationChain ExpirationDate(DateTime now)
    {
        _checks.Add(() => CheckExpiration(now));
        return this;
    }

    public IValidationChain Signature(string publicKey)
    {
        _checks.Add(() => CheckSignature(publicKey));
        return this;
    }

    public IStartValidationChain And() => this;

    public IEnumerable<IValidationFailure> AssertValidLicense()
    {
        var failures = new List<IValidationFailure>();
        foreach (Func<IValidationFailure?> check in _checks)
        {
            if (check() is { } failure)
            {
                failures.Add(failure);
            }
        }
        return failures;
    }

    private IValidationFailure? CheckExpiration(DateTime now)
    {
        DateTime expiration;
        try
        {
            expiration = _license.Expiration;
        }
        catch (Exception)
        {
            // Not a date (or out of range): reported, never thrown.
            return new ValidationFailure("License expiration date is not a valid date!");
        }

        DateTime nowUtc = now.Kind == DateTimeKind.Local ? now.ToUniversalTime() : now;
        return expiration <= nowUtc
            ? new ValidationFailure("Licensing for this product has expired!")
            : null;
    }

    private IValidationFailure? CheckSignature(string publicKey)
    {
        var failure = new ValidationFailure("License signature validation error!");
        try
        {
            string? signatureText = _license.Child("Signature")?.Value.Trim();
            if (string.IsNullOrEmpty(signatureText) || string.IsNullOrWhiteSpace(publicKey))
            {
                return failure;
            }

            byte[] signature = Convert.FromBase64String(signatureText);
            byte[] keyInfo = Convert.FromBase64String(publicKey.Trim());

            // The signed bytes: the <License> element without its <Signature> children, written
            // without formatting, as UTF-8 (no byte-order mark).
            var unsigned = new XElement(_license.Root);
            unsigned.Elements().Where(e => e.Name.LocalName == "Signature").Remove();
            byte[] data = new UTF8Encoding(false).GetBytes(unsigned.ToString(SaveOptions.DisableFormatting));

            using ECDsa key = ECDsa.Create();
            key.ImportSubjectPublicKeyInfo(keyInfo, out _);
            bool ok = key.VerifyData(data, signature, HashAlgorithmName.SHA512, DSASignatureFormat.Rfc3279DerSequence);
            return ok ? null : failure;
        }
        catch (Exception)
        {
            // Bad base64, a key that cannot be imported, a malformed signature, or no ECDSA on this
            // platform: reported, never thrown.
            return failure;
        }
    }
}
