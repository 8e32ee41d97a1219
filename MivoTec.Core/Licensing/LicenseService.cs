/*
 * Checks and obtains the machine-bound license. EnsureActivatedAsync first calls Validate, which
 * reads the installed public key and the signed license XML, checks the signature and expiry, and
 * compares the bound machine id with this machine. It also counts the days left against a warning
 * window read from the settings file. When the license is unusable or near expiry, it reads the
 * key from that settings file and posts it with the machine id to the activation server. The
 * returned XML replaces the old file and is validated again. The settings file also stores the
 * last warning date, so ShouldShowExpiryWarning and MarkExpiryWarningShown limit the warning to
 * once per local day.
 */
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Xml.Linq;
using IniParser.Model;
using MivoTec.Core.Configuration;
using Serilog;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace MivoTec.Core.Licensing;

/// <summary>
/// The key in license.ini is used to activate online. The server returns a signed
/// license.xml that is bound to this machine via MachineId and carries the expiry.
/// </summary>
public sealed class LicenseService
{
    private const string ActivateUrl =
        "https://license.vendor.example/api/mivotec/license/activate";

    /// <summary>
    /// The section and keys in the settings file: the activation key, the warning window in days,
    /// the local date (yyyy-MM-dd) when the warning was last shown, and the activation address
    /// (ActivateUrl when absent).
    /// </summary>
    private const string Section = "License";
    private const string KeyKey = "Key";
    private const string ActivationUrlKey = "ActivationUrl";
    private const string ExpireDaysKey = "ExpireDays";
    private const string LastWarningKey = "LastExpiryWarning";
    /// <summary>
    /// Warning window used when ExpireDays is absent, cannot be parsed or lies outside 0 to 365.
    /// </summary>
    private const int DefaultWarningDays = 14;

    private static readonly ILogger _log = Log.ForContext<LicenseService>();
    /// <summary>
    /// One client is shared by all activations so connections are reused. Its 20 second timeout is
    /// not tied to the caller's token, so ActivateAsync catches it as an ordinary failure.
    /// </summary>
    private static readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(20) };

    /// <summary>
    /// Ensures a usable license for this machine. Prefers the existing signed
    /// license.xml; otherwise activates against the server using the key in
    /// license.ini. Never throws.
    /// </summary>
    public async Task<LicenseStatus> EnsureActivatedAsync(CancellationToken cancellationToken = default)
    {
        LicenseStatus current = Validate();
        if (current.IsUsable)
        {
            // A near-expiry license is returned unchanged unless a key is configured. If one is, a
            // re-activation is tried so that a renewed license replaces the file without any user
            // action.
            if (current.State == LicenseState.ExpiringSoon && ReadKey() is { } expiringKey)
            {
                // Quietly pick up a renewal (new expiry date) when the user has one.
                (bool refreshed, string? refreshError) = await ActivateAsync(expiringKey, cancellationToken).ConfigureAwait(false);
                if (refreshed)
                {
                    // Revalidates from disk because ActivateAsync only writes the new file. If the
                    // new file is not usable, the older status, which is still usable, is
                    // returned.
                    LicenseStatus updated = Validate();
                    if (updated.IsUsable)
                    {
                        return updated;
                    }
                }
                else
                {
                    _log.Warning("Silent license refresh failed: {Error}", refreshError);
                }
            }

            return current;
        }

        // From here the license is Missing or Invalid, so activation is the only way to get a
        // usable status.
        string? key = ReadKey();
        if (key is null)
        {
            _log.Warning("License not usable ({State}: {Message}) and no Key in license.ini.", current.State, current.Message);
            return current with { Message = current.Message + " No license key is configured in license.ini." };
        }

        (bool ok, string? error) = await ActivateAsync(key, cancellationToken).ConfigureAwait(false);
        // Success only means a file was written, so the result comes from validating it. A failed
        // activation replaces the earlier state with ActivationFailed and the server or network
        // message.
        return ok
            ? Validate()
            : new LicenseStatus(LicenseState.ActivationFailed, error);
    }

    /// <summary>Validates the signed license.xml for this machine without touching the network.</summary>
    public LicenseStatus Validate()
    {
        // Without the public key no signature can be checked, so this counts as Invalid rather
        // than Missing.
        string? publicKey = ReadPublicKey();
        if (publicKey is null)
        {
            return new LicenseStatus(LicenseState.Invalid, "Public key not found. Please reinstall the software.");
        }

        string licenseFile = MivoTecPaths.LicenseFile;
        if (!File.Exists(licenseFile))
        {
            return new LicenseStatus(LicenseState.Missing, "License file not found.");
        }

        try
        {
            string xml = File.ReadAllText(licenseFile);
            global::Standard.Licensing.License license = global::Standard.Licensing.License.Load(xml);

            // The licensing library checks expiry and signature. An expired license ends here as
            // Invalid, which is why daysRemaining below is normally zero or more.
            IList<IValidationFailure> failures = license
                .Validate()
                .ExpirationDate(DateTime.UtcNow)
                .And()
                .Signature(publicKey)
                .AssertValidLicense()
                .ToList();

            if (failures.Count > 0)
            {
                return new LicenseStatus(LicenseState.Invalid, string.Join(", ", failures.Select(f => f.Message)));
            }

            XDocument doc = XDocument.Parse(xml);
            // The machine id may be stored as a feature or as an additional attribute; the feature
            // wins when both exist.
            string? boundMachine = FindNamedValue(doc, "Feature", "MachineId") ?? FindNamedValue(doc, "Attribute", "MachineId");
            string currentMachine = MachineIdHelper.GetMachineId();
            _log.Debug("License binding: bound={Bound}, current={Current}", boundMachine, currentMachine);
            // A license with no binding at all is rejected too, and the comparison ignores case.
            if (string.IsNullOrEmpty(boundMachine) || !string.Equals(boundMachine, currentMachine, StringComparison.OrdinalIgnoreCase))
            {
                return new LicenseStatus(LicenseState.Invalid, "License is bound to a different machine.");
            }

            DateTime expiration = ToUtc(license.Expiration);
            // Floor counts whole days left: an expiry 10.6 days away gives 10, and anything under
            // one day gives 0.
            int daysRemaining = (int)Math.Floor((expiration - DateTime.UtcNow).TotalDays);
            // With the default window of 14, 10 days left gives ExpiringSoon and 15 gives Valid. A
            // window of 0 warns only during the final day.
            bool expiringSoon = daysRemaining >= 0 && daysRemaining <= ReadWarningDays();

            // Features with empty text are skipped, and when a name repeats, the last element's
            // value is kept.
            Dictionary<string, string> features = doc
                .Descendants()
                .Where(e => e.Name.LocalName == "Feature" && e.Attribute("name") is not null && e.Value.Trim().Length > 0)
                .GroupBy(e => e.Attribute("name")!.Value)
                .ToDictionary(g => g.Key, g => g.Last().Value.Trim());

            return new LicenseStatus(
                expiringSoon ? LicenseState.ExpiringSoon : LicenseState.Valid,
                expiringSoon ? $"The MivoTec license expires in {daysRemaining} day(s), on {expiration:dd-MM-yyyy}." : null,
                expiration,
                daysRemaining,
                features);
        }
        catch (Exception ex)
        {
            // Any parse or I/O failure is reported as Invalid with the exception message instead
            // of being thrown.
            _log.Warning(ex, "License validation failed.");
            return new LicenseStatus(LicenseState.Invalid, ex.Message);
        }
    }

    /// <summary>
    /// True when the license is expiring soon and the warning has not been
    /// shown yet today.
    /// </summary>
    public bool ShouldShowExpiryWarning(LicenseStatus status)
    {
        if (status.State != LicenseState.ExpiringSoon)
        {
            return false;
        }

        // Both dates are local yyyy-MM-dd strings, so an exact match means the warning already ran
        // today. A missing value or a missing file always allows the warning.
        return !string.Equals(ReadLicenseIni(LastWarningKey), Today(), StringComparison.Ordinal);
    }

    /// <summary>Records that the warning was shown, so it is not repeated today.</summary>
    public void MarkExpiryWarningShown()
    {
        try
        {
            // A failure to save is only logged, so the warning may show again later the same day.
            IniStore.Update(MivoTecPaths.LicenseIniFile, data => SetValue(data, LastWarningKey, Today()));
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Could not record the expiry warning date.");
        }
    }

    /// <summary>
    /// Returns a success flag plus a message for the user. On success the signed XML is on disk but
    /// has not yet been validated.
    /// </summary>
    private async Task<(bool Ok, string? Error)> ActivateAsync(string licenseKey, CancellationToken ct)
    {
        try
        {
            var request = new { LicenseKey = licenseKey, MachineId = MachineIdHelper.GetMachineId() };
            string url = ReadLicenseIni(ActivationUrlKey) ?? ActivateUrl;
            using HttpResponseMessage response = await _http.PostAsJsonAsync(url, request, ct).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                string body = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
                _log.Warning("Activation failed: HTTP {Code} {Reason}: {Body}",
                    (int)response.StatusCode, response.ReasonPhrase, body);
                // Trim removes the trailing space when the response body is empty.
                return (false, $"Activation failed ({(int)response.StatusCode} {response.ReasonPhrase}). {body}".Trim());
            }

            ActivateResponse? payload = await response.Content.ReadFromJsonAsync<ActivateResponse>(ct).ConfigureAwait(false);
            // A null payload or a blank LicenseXml ends here and leaves the existing license file
            // untouched.
            if (string.IsNullOrWhiteSpace(payload?.LicenseXml))
            {
                return (false, "Activation failed: the license server returned no license.");
            }

            string path = MivoTecPaths.LicenseFile;
            string tmp = path + ".tmp";
            // The XML is written to a temporary file first and then moved over the target, so a
            // failed write never leaves a partial license file for Validate to read.
            await File.WriteAllTextAsync(tmp, payload.LicenseXml, ct).ConfigureAwait(false);
            File.Move(tmp, path, overwrite: true);
            _log.Information("License activated and written to {Path}.", path);
            return (true, null);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _log.Error(ex, "Unable to reach the license server.");
            return (false, "Unable to connect to the license server. Please verify the internet connection.");
        }
    }

    /// <summary>
    /// JSON body of a successful activation; only LicenseXml is read.
    /// </summary>
    private sealed class ActivateResponse
    {
        public string LicenseXml { get; set; } = "";
    }

    private static string? ReadPublicKey()
    {
        try
        {
            string path = MivoTecPaths.PublicKeyFile;
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
        catch
        {
            // Any read failure is treated like a missing key file.
            return null;
        }
    }

    /// <summary>
    /// Returns null when the file was missing. In that case it first creates the file with an empty
    /// Key entry, so the user has a place to enter a key.
    /// </summary>
    private static string? ReadKey()
    {
        try
        {
            string path = MivoTecPaths.LicenseIniFile;
            if (!File.Exists(path))
            {
                // Create license.ini with an empty Key entry.
                IniStore.Update(path, data => SetValue(data, KeyKey, ""));
                return null;
            }

            return ReadLicenseIni(KeyKey);
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Could not read license.ini.");
            return null;
        }
    }

    private static int ReadWarningDays()
    {
        // For example, an absent value or "abc" gives 14, "400" gives 14 and "30" gives 30.
        if (!int.TryParse(ReadLicenseIni(ExpireDaysKey), NumberStyles.Integer, CultureInfo.InvariantCulture, out int days)
            || days < 0 || days > 365)
        {
            return DefaultWarningDays;
        }

        return days;
    }

    private static string? ReadLicenseIni(string key)
    {
        string path = MivoTecPaths.LicenseIniFile;
        // A missing file yields null, which callers treat as an unset value.
        return !File.Exists(path) ? null : IniValues.Get(IniStore.Read(path), Section, key);
    }

    private static void SetValue(IniData data, string key, string value)
    {
        // Adds the section when needed, so the write also works on a new or hand-edited file.
        if (!data.Sections.ContainsSection(Section))
        {
            data.Sections.AddSection(Section);
        }

        data[Section][key] = value;
    }

    /// <summary>
    /// Returns the first element whose local name matches, ignoring XML namespaces, and whose name
    /// attribute matches without regard to case. Returns null when none matches.
    /// </summary>
    private static string? FindNamedValue(XDocument doc, string elementName, string name)
    {
        return doc.Descendants()
            .FirstOrDefault(e => e.Name.LocalName == elementName &&
                string.Equals((string?)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase))
            ?.Value
            .Trim();
    }

    /// <summary>
    /// An expiry without a kind is taken as already UTC, not converted from local time.
    /// </summary>
    private static DateTime ToUtc(DateTime value) => value.Kind switch
    {
        DateTimeKind.Utc => value,
        DateTimeKind.Local => value.ToUniversalTime(),
        _ => DateTime.SpecifyKind(value, DateTimeKind.Utc)
    };

    /// <summary>
    /// Uses the local calendar date, so the once-a-day warning follows the user's day rather than
    /// UTC.
    /// </summary>
    private static string Today() => DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
}
