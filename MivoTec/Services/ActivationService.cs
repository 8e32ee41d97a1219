/*
 * Keeps a local license file current by checking it and, when needed, posting a license key with a
 * machine id and saving the returned license XML. ActivateIfNeededAsync is the entry point. A
 * valid license that is not close to expiry ends the check. One close to expiry triggers a silent
 * renewal using the key from the license INI. Without a valid license, it falls through to an
 * interactive activation with that key. ActivateWithKey does the HTTP exchange and the file
 * replacement, and its silent flag decides whether failures show a message box or only go to the
 * log.
 */
using IniParser;
using IniParser.Model;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace MivoTec.Services
{
    public class ActivationService
    {
        private readonly HttpClient _http;
        private readonly string _activateUrl = "https://license.vendor.example/api/mivotec/license/activate";
        private readonly string _licenseKeyIniPath = MivoTecPaths.licenseIniPath;
        private readonly string _licensePath = MivoTecPaths.licenseLicPath;

        public ActivationService()
        {
            _http = new HttpClient();
        }

        /// <summary>
        /// Called before the license file is written so the temp file and the move into that folder
        /// have a directory to land in.
        /// </summary>
        private void EnsureDirectoryExists(string path)
        {
            string? dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Writes a [License] section with an empty Key so the file exists for someone to fill in.
        /// An existing file is left untouched, and errors are swallowed, so callers check
        /// File.Exists again afterwards.
        /// </summary>
        private void EnsureLicenseIniExists()
        {
            try
            {
                string? dir = Path.GetDirectoryName(_licenseKeyIniPath);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                if (!File.Exists(_licenseKeyIniPath))
                {
                    var defaultIni = "[License]\nKey=\n";
                    File.WriteAllText(_licenseKeyIniPath, defaultIni, Encoding.UTF8);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null when the file is missing or unreadable, or has no License section or Key;
        /// callers treat null and whitespace alike.
        /// </summary>
        private string? TryReadLicenseKey()
        {
            try
            {
                EnsureLicenseIniExists();

                if (!File.Exists(_licenseKeyIniPath))
                    return null;

                var parser = new FileIniDataParser();
                IniData data = parser.ReadFile(_licenseKeyIniPath, Encoding.UTF8);
                return data["License"]?["Key"]?.Trim();
            }
            catch
            {
                return null;
            }
        }

        public async Task<bool> ActivateIfNeededAsync()
        {
            // A license that validates ends the check with true. An invalid one falls through to
            // the activation below, as if no license file existed.
            if (File.Exists(_licensePath))
            {
                var validator = new LicenseValidator();
                var result = validator.Validate(_licensePath);

                if (result.IsValid)
                {
                    // Renewal posts the INI key silently, so a failed request shows no error
                    // dialog, only the expiry warning further down.
                    if (result.IsExpiringSoon)
                    {
                        string? licenseKeyExpiring = TryReadLicenseKey();
                        if (!string.IsNullOrWhiteSpace(licenseKeyExpiring))
                        {
                            if (await ActivateWithKey(licenseKeyExpiring, silent: true))
                            {
                                // Revalidates the file just written. Only a license that no longer
                                // counts as expiring soon resets the countdown and skips the
                                // warning; otherwise the renewed result's Warning text is what
                                // gets shown.
                                var afterRenew = validator.Validate(_licensePath);
                                if (afterRenew.IsValid && !afterRenew.IsExpiringSoon)
                                {
                                    validator.ResetExpireDaysToDefault();
                                    return true;
                                }
                                result = afterRenew;
                            }
                        }

                        MessageBoxOK.Show(
                            string.IsNullOrWhiteSpace(result.Warning)
                                ? "Your MivoTec license will expire soon. Please renew in time."
                                : result.Warning);

                        validator.DecrementExpireDaysAfterWarningShown();
                    }

                    // A valid but expiring license still returns true, whether or not renewal
                    // worked.
                    return true;
                }
            }

            // Without the INI there is no key. Creating it yields an empty Key, which fails the
            // check below, so the result is still false, but the file is now ready to be edited.
            if (!File.Exists(_licenseKeyIniPath))
            {
                EnsureLicenseIniExists();
                if (!File.Exists(_licenseKeyIniPath))
                    return false;
            }

            var parser = new FileIniDataParser();
            IniData data;

            try
            {
                data = parser.ReadFile(_licenseKeyIniPath, Encoding.UTF8);
            }
            catch
            {
                return false;
            }

            string? licenseKey = data["License"]?["Key"]?.Trim();
            if (string.IsNullOrEmpty(licenseKey))
                return false;

            // Not silent, so the user sees any failure message from the request.
            return await ActivateWithKey(licenseKey, silent: false);
        }

        private async Task<bool> ActivateWithKey(string licenseKey, bool silent)
        {
            string machineId = MachineIdHelper.GetMachineId();

            // The request body is a JSON object with licenseKey and machineId properties.
            var jsonData = JsonSerializer.Serialize(new
            {
                licenseKey = licenseKey,
                machineId = machineId
            });

            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

            try
            {
                var response = await _http.PostAsync(_activateUrl, content);

                // On an error status, the body and response headers are shown or logged, false is
                // returned, and the license file on disk is not touched.
                if (!response.IsSuccessStatusCode)
                {
                    int status = (int)response.StatusCode;
                    string reason = response.ReasonPhrase ?? "No reason";

                    string body = await response.Content.ReadAsStringAsync();

                    string headersText = string.Join("\n",
                        response.Headers.Select(h => h.Key + ": " + string.Join(",", h.Value)));

                    if (!silent)
                    {
                        MessageBoxOK.Show($"Activation failed ({status} {reason}):\n{body}\n\nHeaders:\n{headersText}");
                    }
                    else
                    {
                        Log.Warning("Silent activation failed ({Status} {Reason}): {Body}", status, reason, body);
                        Log.Information("Headers:\n{Headers}", headersText);
                    }

                    return false;
                }

                var responseData = await response.Content.ReadFromJsonAsync<ActivateResponse>();

                EnsureDirectoryExists(_licensePath);

                var dir = Path.GetDirectoryName(_licensePath)!;
                // The XML goes to a uniquely named temp file in the license folder first. Only
                // then is the old license deleted and the temp file moved into place, so an
                // exception while writing leaves the previous license in place.
                var tmp = Path.Combine(dir, $"license.{Guid.NewGuid():N}.tmp");
                await File.WriteAllTextAsync(tmp, responseData.LicenseXml, Encoding.UTF8);
                if (File.Exists(_licensePath))
                {
                    File.Delete(_licensePath);
                }
                File.Move(tmp, _licensePath);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception lands here with the same connection message, including a timeout
                // or a failure while reading the response body.
                Log.Error(ex, "Unable to connect to the license server while validating license.");

                if (!silent)
                {
                    MessageBoxOK.Show("Error: Unable to connect to the license server.\nPlease verify that your device is connected to the internet.");
                }

                return false;
            }
        }

        /// <summary>
        /// Serilog setup helpers. ConfigureAppLogger replaces the global Log.Logger with an
        /// Information-level logger that has no sinks added here. CreateLicenseLogger builds a
        /// separate file logger for the caller to keep.
        /// </summary>
        public static class LoggingConfig
        {
            public static void ConfigureAppLogger()
            {
                Log.Logger = new LoggerConfiguration()
                    .MinimumLevel.Information()
                    .Enrich.FromLogContext()
                    .CreateLogger();
            }

            public static Serilog.ILogger CreateLicenseLogger()
            {
                var folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "QUASALIX Software",
                    "MivoTec",
                    "Logs");

                // Does nothing when the folder already exists, so repeated calls are harmless.
                Directory.CreateDirectory(folder);

                var licenseLogFile = Path.Combine(folder, "license.log");

                // Rolls by size rather than time: at 10 * 1024 * 1024 = 10,485,760 bytes a new
                // file starts, and up to 10 are retained. shared: true lets several processes
                // append to the same file, and the async wrapper moves writes off the calling
                // thread.
                return new LoggerConfiguration()
                    .MinimumLevel.Information()
                    .Enrich.FromLogContext()
                    .WriteTo.Async(a => a.File(
                        licenseLogFile,
                        rollingInterval: RollingInterval.Infinite,
                        fileSizeLimitBytes: 10 * 1024 * 1024,
                        retainedFileCountLimit: 10,
                        rollOnFileSizeLimit: true,
                        shared: true,
                        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}"))
                    .CreateLogger();
            }
        }
    }

    public class ActivateResponse
    {
        /// <summary>
        /// Defaults to an empty string, so a response without this property writes an empty license
        /// file rather than failing on null.
        /// </summary>
        public string LicenseXml { get; set; } = "";
    }
}
