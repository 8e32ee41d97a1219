/*
 * Finds the folders for settings, per-user state, licences, logs and firmware, and builds the file
 * paths inside them. A folder that can be changed is read once, on first use, from a machine-wide
 * registry value with environment variables expanded. Otherwise it uses a default under the
 * roaming, local or common application data folder. The chosen folder is created if it is missing.
 * If that fails, a folder under local application data is tried, and an IOException is thrown when
 * both fail.
 */
using Microsoft.Win32;

namespace MivoTec.Core.Configuration;

public static class MivoTecPaths
{
    private const string RegistrySubKey = @"SOFTWARE\QUASALIX Software\MivoTec";
    private const string CompanyFolderName = "QUASALIX Software";
    private const string ProductFolderName = "MivoTec";

    private enum FolderScope { User, Machine }

    /// <summary>
    /// Each base joins the special folder with the two fixed folder names from the constants above.
    /// </summary>
    private static readonly string RoamingBase = BaseFolder(Environment.SpecialFolder.ApplicationData);
    private static readonly string LocalBase = BaseFolder(Environment.SpecialFolder.LocalApplicationData);
    private static readonly string MachineBase = BaseFolder(Environment.SpecialFolder.CommonApplicationData);

    /// <summary>
    /// PublicationOnly lets threads run the resolver at the same time, but all of them get the
    /// first value stored. An exception is not cached, so the next read tries again.
    /// </summary>
    private static readonly Lazy<string> _iniFolder = Resolve("iniPath", RoamingBase, FolderScope.User);
    /// <summary>
    /// Local state has no registry value, so it always starts from the local default.
    /// </summary>
    private static readonly Lazy<string> _localStateFolder = Resolve(null, LocalBase, FolderScope.User);
    private static readonly Lazy<string> _licenseFolder = Resolve("licenseFolder", MachineBase, FolderScope.Machine);
    private static readonly Lazy<string> _logFolder = Resolve("logFolder", Path.Combine(MachineBase, "Logs"), FolderScope.Machine);
    private static readonly Lazy<string> _firmwareFolder = Resolve("firmwarePath", Path.Combine(MachineBase, "Firmware"), FolderScope.Machine);

    public static string IniFolder => _iniFolder.Value;
    public static string IniFile => Path.Combine(IniFolder, "mivotec.ini");
    public static string IniBackupFile => Path.Combine(IniFolder, "mivotec.bak");

    public static string LocalStateFolder => _localStateFolder.Value;
    public static string LastRunFile => Path.Combine(LocalStateFolder, "lastrun.json");

    /// <summary>
    /// These paths use the common base directly, so they are never read from the registry or
    /// created here.
    /// </summary>
    public static string MachineFolder => MachineBase;
    public static string TelemetryIniFile => Path.Combine(MachineBase, "telemetry.ini");
    public static string PublicKeyFile => Path.Combine(MachineBase, "publickey.xml");

    public static string LicenseFolder => _licenseFolder.Value;
    public static string LicenseIniFile => Path.Combine(LicenseFolder, "license.ini");
    public static string LicenseBackupFile => Path.Combine(LicenseFolder, "license.bak");
    public static string LicenseFile => Path.Combine(LicenseFolder, "license.lic");
    public static string ResetIniFile => Path.Combine(LicenseFolder, "Reset.ini");
    public static string ManagementIniFile => Path.Combine(LicenseFolder, "management.ini");

    public static string LogFolder => _logFolder.Value;
    public static string FirmwareFolder => _firmwareFolder.Value;

    public static string AppBaseFolder => AppContext.BaseDirectory;

    public static IReadOnlyList<string> SplashSearchFolders => [RoamingBase, MachineBase];

    private static string BaseFolder(Environment.SpecialFolder folder) =>
        Path.Combine(Environment.GetFolderPath(folder), CompanyFolderName, ProductFolderName);

    private static Lazy<string> Resolve(string? registryValueName, string defaultFolder, FolderScope scope) =>
        new(() => ResolveFolder(registryValueName, defaultFolder, scope), LazyThreadSafetyMode.PublicationOnly);

    private static string ResolveFolder(string? registryValueName, string defaultFolder, FolderScope scope)
    {
        // A registry value that is missing, blank or not a valid path falls back to the default.
        string configured = TryNormalize(Expand(registryValueName is null ? null : ReadRegistryValue(registryValueName))) ?? defaultFolder;
        // A user-scope folder set under the machine base is replaced by the default, which keeps
        // per-user files out of the shared folder.
        if (scope == FolderScope.User && IsUnder(configured, MachineBase))
            configured = defaultFolder;

        // Normalizes again because configured may be the raw default, which has not been through
        // TryNormalize.
        configured = TryNormalize(configured) ?? defaultFolder;
        if (TryEnsureDirectory(configured))
            return configured;

        // For user scope the fallback is the local base itself. For machine scope it is a local
        // subfolder named after the default's last folder, so the log default gives the local base
        // plus Logs.
        string fallback = scope == FolderScope.User
            ? LocalBase
            : Path.Combine(LocalBase, new DirectoryInfo(defaultFolder).Name);

        if (TryEnsureDirectory(fallback))
            return fallback;

        throw new IOException($"Unable to create or access folder for '{registryValueName ?? defaultFolder}'. Tried '{configured}' and '{fallback}'.");
    }

    /// <summary>
    /// An existing folder counts as success, and any exception from CreateDirectory counts as
    /// failure.
    /// </summary>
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

    private static bool IsUnder(string path, string root)
    {
        string? normalized = TryNormalize(path);
        // A path is under root when its normalized text begins with root, ignoring case.
        return normalized != null && normalized.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    private static string? TryNormalize(string? dir)
    {
        if (string.IsNullOrWhiteSpace(dir))
            return null;

        try
        {
            // Forward slashes become the platform's separator (backslashes on Windows) and outer
            // spaces are trimmed before GetFullPath makes the path absolute. A relative path
            // resolves against the current directory.
            return Path.GetFullPath(dir.Replace('/', Path.DirectorySeparatorChar).Trim());
        }
        catch
        {
            return null;
        }
    }

    private static string? Expand(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
            return null;
        return Environment.ExpandEnvironmentVariables(raw).Trim();
    }

    /// <summary>
    /// The 64-bit registry view is read first, then the 32-bit view, so a value written under
    /// either view is found.
    /// </summary>
    private static string? ReadRegistryValue(string valueName) =>
        ReadRegistryValue(valueName, RegistryView.Registry64) ?? ReadRegistryValue(valueName, RegistryView.Registry32);

    private static string? ReadRegistryValue(string valueName, RegistryView view)
    {
        try
        {
            using RegistryKey hive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
            using RegistryKey? key = hive.OpenSubKey(RegistrySubKey);
            string? value = key?.GetValue(valueName) as string;
            // A blank value, a value that is not a string and any registry error all read as
            // absent.
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }
        catch
        {
            return null;
        }
    }
}
