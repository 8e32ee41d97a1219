using Microsoft.Win32;
using System;
using System.IO;

namespace MivoTec
{
    /// <summary>
    /// Centralized, registry-driven path layer.
    /// Reads HKLM\SOFTWARE\QUASALIX Software\MivoTec once and caches the values.
    /// </summary>
    public static class MivoTecPaths
    {
        private const string RegSubKey = @"SOFTWARE\QUASALIX Software\MivoTec";

        // ──────────────────────────────────────────────
        //  Resolution helpers
        // ──────────────────────────────────────────────

        /// <summary>
        /// Resolves a folder path from the registry, expanding environment variables,
        /// normalising the path, and verifying the directory is (or can be) created.
        /// Falls back to a sensible default if the sanity check fails.
        /// </summary>
        private static string ResolveFolder(string regValueName, string defaultFolder)
        {
            // Expand returns null for blank input, so an empty or whitespace-only registry value
            // selects the default.
            var raw = Expand(ReadRegValue(regValueName));
            var path = !string.IsNullOrWhiteSpace(raw) ? raw : defaultFolder;

            // Invariant: iniPath must NEVER sit inside CommonApplicationData / ProgramData.
            // Under a virtual (MDT) environment HKLM\...\WOW6432Node isn't accessible with
            // elevation and the Registry64 view also misses the value, so ReadRegValue
            // returns null and we fall through to defaultFolder. Now that defaultFolder for
            // iniPath is UserDataPath above this guard is belt-and-suspenders, but we keep
            // it so that any future default regression cannot place mivotec.ini
            // in a ProgramData folder.
            if (string.Equals(regValueName, "iniPath", StringComparison.OrdinalIgnoreCase))
            {
                var programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // Full path first, so relative or ".." values are judged by where they really
                // point. A ProgramData hit is swapped for the default, which then goes through the
                // same creation check.
                if (Path.GetFullPath(path).StartsWith(programData, StringComparison.OrdinalIgnoreCase))
                    path = defaultFolder;
            }

            // GetFullPath runs outside any try, so a path it rejects throws from here instead of
            // reaching the fallback. Because this runs during static initialization, the type then
            // fails to initialize.
            path = NormalizeDir(path);

            // CreateDirectory also succeeds when the folder already exists. Any exception, such as
            // access denied or a bad path, counts as failure.
            if (TryEnsureDirectory(path))
                return path;

            // Nothing worked — hard guarantee via local appdata
            var fallback = GetFallbackFolder(regValueName, defaultFolder);
            fallback = NormalizeDir(fallback);

            if (TryEnsureDirectory(fallback))
                return fallback;

            // When thrown during static initialization, this reaches callers wrapped in a
            // TypeInitializationException on first access.
            throw new IOException($"Unable to create or access folder for '{regValueName}'. Tried '{path}' and '{fallback}'.");
        }

        private static bool TryEnsureDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Hard-guaranteed fallback folder when both registry and default fail.
        /// Uses LocalApplicationData to avoid UAC/permission issues.
        /// </summary>
        private static string GetFallbackFolder(string regValueName, string defaultFolder)
        {
            // Guarantee iniPath always has a working fallback
            if (string.Equals(regValueName, "iniPath", StringComparison.OrdinalIgnoreCase))
            {
                // For the ini folder, the fallback is the per-user local root itself, with no
                // subfolder. It is local rather than roaming, unlike UserDataPath.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QUASALIX Software", "MivoTec");
            }

            // For other paths, use a subfolder under LocalApplicationData
            var localRoot = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // This takes the last segment only: the Logs default gives "<LocalAppData>\...\Logs".
            // The licence default is the shared root itself, so its own folder name is nested one
            // level under the per-user root.
            var folderName = new DirectoryInfo(defaultFolder).Name;
            return Path.Combine(localRoot, "QUASALIX Software", "MivoTec", folderName);
        }

        // ──────────────────────────────────────────────
        //  Registry reading
        // ──────────────────────────────────────────────

        /// <summary>
        /// Reads a string value from HKLM\SOFTWARE\QUASALIX Software\MivoTec.
        /// Checks the 64-bit registry view first, then falls back to the 32-bit
        /// (WOW6432Node) view.
        /// </summary>
        private static string ReadRegValue(string valueName)
        {
            // 64-bit view
            var result = ReadRegValueFromView(valueName, RegistryView.Registry64);
            // A blank value in the 64-bit view is treated as absent, so the 32-bit view is still
            // consulted.
            if (!string.IsNullOrWhiteSpace(result))
                return result;

            // 32-bit / WOW6432Node view
            result = ReadRegValueFromView(valueName, RegistryView.Registry32);
            if (!string.IsNullOrWhiteSpace(result))
                return result;

            return null;
        }

        private static string ReadRegValueFromView(string valueName, RegistryView view)
        {
            try
            {
                // An explicit view makes the lookup independent of whether the process runs as 32-
                // or 64-bit.
                using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                using var key = baseKey.OpenSubKey(RegSubKey, false);
                // Non-string value kinds such as DWORD or multi-string give null here. GetValue
                // already expands REG_EXPAND_SZ, and Expand covers %VARS% in plain strings.
                return key?.GetValue(valueName) as string;
            }
            catch
            {
                // A missing key and a denied or failed read both come back as null, so both fall
                // through to the next source.
                return null;
            }
        }

        // ──────────────────────────────────────────────
        //  String normalisation
        // ──────────────────────────────────────────────

        private static string Expand(string raw)
        {
            if (!string.IsNullOrWhiteSpace(raw))
                return Environment.ExpandEnvironmentVariables(raw).Trim();
            return null;
        }

        /// <summary>
        /// Normalises a directory path: trims whitespace, converts forward slashes,
        /// and resolves any relative portions via Path.GetFullPath.
        /// </summary>
        private static string NormalizeDir(string dir)
        {
            dir = dir.Replace('/', '\\').Trim();
            return Path.GetFullPath(dir);
        }

        // ──────────────────────────────────────────────
        //  Drive detection
        // ──────────────────────────────────────────────

        private static readonly string OsDriveRoot = GetOsDriveRoot();

        private static string GetOsDriveRoot()
        {
            // This gives e.g. "C:\". The root is empty when the Windows folder cannot be
            // determined, which selects the literal default.
            var sys = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows));
            var expanded = !string.IsNullOrWhiteSpace(sys) ? sys : "C:\\";

            return expanded;
        }

        // ──────────────────────────────────────────────
        //  Default folder paths (used when registry has no value)
        // ──────────────────────────────────────────────

        private static readonly string ProgramDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                         "QUASALIX Software", "MivoTec");

        // User-scoped writable data folder (ApplicationData / "AppData\Roaming"). Fallback only.
        // This exists so that a missing / unreadable HKLM registry (e.g. under an MDT virtual
        // environment) can never cause ResolveFolder to stomp mivotec.ini into ProgramData.
        private static readonly string UserDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                         "QUASALIX Software", "MivoTec");

        /// <summary>
        /// Static initializers run in textual order. These defaults must stay above the public
        /// fields that pass them to ResolveFolder, or those calls would receive null.
        /// </summary>
        private static readonly string DefaultLogFolder =
            Path.Combine(ProgramDataPath, "Logs");

        private static readonly string DefaultFirmwarePath =
            Path.Combine(ProgramDataPath, "Firmware");

        // ──────────────────────────────────────────────
        //  Public value fields
        // ──────────────────────────────────────────────

        /// <summary>Directory where mivotec.ini lives.</summary>
        public static readonly string iniPath = ResolveFolder("iniPath", UserDataPath);

        /// <summary>Full path to mivotec.ini.</summary>
        public static readonly string iniFilePath = Path.Combine(iniPath, "mivotec.ini");

        /// <summary>Windows log folder.</summary>
        public static readonly string logFolder = ResolveFolder("logFolder", DefaultLogFolder);

        /// <summary>Firmware asset folder.</summary>
        public static readonly string firmwarePath = ResolveFolder("firmwarePath", DefaultFirmwarePath);

        /// <summary>License ini/lic folder (ProgramData).</summary>
        public static readonly string ProgramDataFolder = ResolveFolder("licenseFolder", ProgramDataPath);
        public static readonly string licenseFolder = ResolveFolder("licenseFolder", ProgramDataPath);

        /// <summary>Full path to license.ini.</summary>
        public static readonly string licenseIniPath = Path.Combine(licenseFolder, "license.ini");

        /// <summary>Full path to license.lic.</summary>
        public static readonly string licenseLicPath = Path.Combine(licenseFolder, "license.lic");
        /// <summary>Full path to management.ini.</summary>
        public static readonly string managementIniPath = Path.Combine(licenseFolder, "management.ini");

        /// <summary>App install directory (always the running assembly's folder).</summary>
        public static readonly string appBaseDir = AppContext.BaseDirectory;

        /// <summary>Full path to publickey.xml.</summary>
        public static readonly string publicKeyPath = Path.Combine(ProgramDataPath, "publickey.xml");

    }
}
