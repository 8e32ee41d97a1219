/*
 * Makes sure the local license INI holds a license key, copying one from the first usable network
 * source when it has none. EnsureLicenseKeyIniAsync checks the local key first. It then tries the
 * sources in list order, stops at the first non-blank key, and writes it into the [License]
 * section via WriteKeyToLocalIni. Read failures count as no key; cancellation checks and errors
 * while writing propagate to the caller.
 */
using IniParser;
using IniParser.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MivoTec.Services
{
    public sealed class LicenseKeyProvisioner
    {
        private readonly string _licenseIniPath;
        private readonly IReadOnlyList<string> _networkSources;

        /// <summary>
        /// Both arguments are required, and the source list must have at least one entry, or
        /// construction throws.
        /// </summary>
        public LicenseKeyProvisioner(string licenseIniPath, IReadOnlyList<string> networkSources)
        {
            _licenseIniPath = licenseIniPath ?? throw new ArgumentNullException(nameof(licenseIniPath));
            _networkSources = networkSources ?? throw new ArgumentNullException(nameof(networkSources));

            if (_networkSources.Count == 0)
                throw new ArgumentException("At least one network source is required.", nameof(networkSources));
        }

        public async Task<bool> EnsureLicenseKeyIniAsync(CancellationToken ct = default)
        {
            var localKey = TryReadLocalKey();
            if (!string.IsNullOrWhiteSpace(localKey))
                return true;

            foreach (var sourcePath in _networkSources)
            {
                // Checked before each source. A cancellation during a read is swallowed inside the
                // helper, so it surfaces at the next check, or not at all after the last source.
                ct.ThrowIfCancellationRequested();

                var key = await TryReadKeyFromNetworkSourceAsync(sourcePath, ct).ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(key))
                    continue;

                WriteKeyToLocalIni(key.Trim());
                return true;
            }

            return false;
        }

        private string? TryReadLocalKey()
        {
            try
            {
                if (!File.Exists(_licenseIniPath))
                    return null;

                var parser = new FileIniDataParser();
                var data = parser.ReadFile(_licenseIniPath, Encoding.UTF8);
                return data["License"]?["Key"]?.Trim();
            }
            catch
            {
                return null;
            }
        }

        private async Task<string?> TryReadKeyFromNetworkSourceAsync(string sourcePath, CancellationToken ct)
        {
            try
            {
                if (!File.Exists(sourcePath))
                    return null;

                var content = await File.ReadAllTextAsync(sourcePath, Encoding.UTF8, ct).ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(content))
                    return null;

                // Two formats are accepted. Text mentioning [License] anywhere is parsed as INI,
                // and only its Key is used. Any other text is taken whole as the key, so a file
                // holding ABC-123 and a newline yields ABC-123.
                if (content.IndexOf("[License]", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var parser = new FileIniDataParser();
                    // The text already read is parsed from memory instead of opening the file a
                    // second time.
                    using var ms = new MemoryStream(Encoding.UTF8.GetBytes(content));
                    using var sr = new StreamReader(ms, Encoding.UTF8);
                    var data = parser.ReadData(sr);
                    return data["License"]?["Key"]?.Trim();
                }

                return content.Trim();
            }
            catch
            {
                return null;
            }
        }

        private void WriteKeyToLocalIni(string key)
        {
            var dir = Path.GetDirectoryName(_licenseIniPath);
            if (!string.IsNullOrWhiteSpace(dir))
                Directory.CreateDirectory(dir);

            var parser = new FileIniDataParser();

            IniData data;
            try
            {
                // A readable existing INI keeps its other sections and keys. An unreadable one is
                // replaced by an empty IniData, so its previous contents are not carried over.
                data = File.Exists(_licenseIniPath)
                    ? parser.ReadFile(_licenseIniPath, Encoding.UTF8)
                    : new IniData();
            }
            catch
            {
                data = new IniData();
            }

            if (data.Sections.GetSectionData("License") == null)
                data.Sections.AddSection("License");

            data["License"]["Key"] = key;

            // Writes a .tmp file beside the target, then swaps it in. File.Replace is used when
            // the target exists, with no backup file and metadata errors ignored; otherwise a
            // plain move is used.
            var tmp = _licenseIniPath + ".tmp";
            parser.WriteFile(tmp, data, Encoding.UTF8);

            if (File.Exists(_licenseIniPath))
                File.Replace(tmp, _licenseIniPath, null, true);
            else
                File.Move(tmp, _licenseIniPath);
        }
    }
}
