/*
 * Parses one licence switch and a key from the command line, writes the key into a license.ini
 * file, and maps each outcome to an exit code. Main checks the arguments, then asks
 * ResolveLicenseFolder for a folder. That method prefers a machine-wide registry value, reading
 * the 64-bit view before the 32-bit one, and otherwise uses the shared application data folder.
 * WriteKey edits the file's lines in memory and replaces the file through a temporary copy.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AddLicense.Cli;

internal static class Program
{
    private const string RegistrySubKey = @"SOFTWARE\QUASALIX Software\MivoTec";
    private const string Section = "License";
    private const string KeyName = "Key";

    private static int Main(string[] args)
    {
        try
        {
            if (args.Length != 2 || !IsLicenseSwitch(args[0]))
            {
                Console.Error.WriteLine("Usage: AddLicense.Cli.exe -License <LICENSEKEY>");
                return 2;
            }

            // Surrounding spaces are trimmed before quotes, so ` "ABC" ` becomes ABC, while a key
            // of only quotes becomes empty and yields exit code 3.
            var licenseKey = args[1].Trim().Trim('"');
            if (licenseKey.Length == 0)
            {
                Console.Error.WriteLine("License key is empty.");
                return 3;
            }

            var folder = ResolveLicenseFolder();
            // The folder must exist before WriteKey creates its temporary file in it.
            Directory.CreateDirectory(folder);

            var iniPath = Path.Combine(folder, "license.ini");
            WriteKey(iniPath, licenseKey);

            Console.WriteLine($"License key written to {iniPath}");
            return 0;
        }
        catch (UnauthorizedAccessException ex)
        {
            // This clause is listed before the general one, so access failures get their own exit
            // code.
            Console.Error.WriteLine($"Access denied: {ex.Message}");
            return 5;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"Unexpected error: {ex}");
            return 10;
        }
    }

    private static bool IsLicenseSwitch(string arg) =>
        arg.Equals("-License", StringComparison.OrdinalIgnoreCase)
        || arg.Equals("/License", StringComparison.OrdinalIgnoreCase)
        || arg.Equals("--license", StringComparison.OrdinalIgnoreCase);

    private static string ResolveLicenseFolder()
    {
        foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
        {
            try
            {
                using var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                using var key = root.OpenSubKey(RegistrySubKey);
                if (key?.GetValue("licenseFolder") is string raw && !string.IsNullOrWhiteSpace(raw))
                {
                    // Variables such as %ProgramData% are expanded, and a relative value is
                    // resolved against the current directory.
                    return Path.GetFullPath(Environment.ExpandEnvironmentVariables(raw.Trim()));
                }
            }
            catch
            {
                // Ignore registry errors and fall back to the default path.
            }
        }

        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "QUASALIX Software",
            "MivoTec");
    }

    private static void WriteKey(string path, string licenseKey)
    {
        var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();

        // Headers match without regard to case or surrounding spaces, and only the first matching
        // section is edited.
        var sectionStart = lines.FindIndex(line => IsSectionHeader(line, Section));
        var keyValue = $"{KeyName} = {licenseKey}";

        if (sectionStart < 0)
        {
            // A blank separator is added only when the file ends in a non-blank line.
            if (lines.Count > 0 && lines[^1].Trim().Length > 0)
            {
                lines.Add(string.Empty);
            }

            lines.Add("[License]");
            lines.Add(keyValue);
        }
        else
        {
            // Any line starting with '[' ends the section, even if it is not a well-formed header.
            var nextSection = lines.FindIndex(sectionStart + 1, line => line.TrimStart().StartsWith('['));
            var searchEnd = nextSection < 0 ? lines.Count : nextSection;
            // With the header at index 2 and the next section at 5, this searches indexes 3 and 4,
            // a count of 2.
            var keyIndex = lines.FindIndex(sectionStart + 1, searchEnd - sectionStart - 1, IsKeyLine);

            if (keyIndex >= 0)
            {
                lines[keyIndex] = keyValue;
            }
            else
            {
                lines.Insert(sectionStart + 1, keyValue);
            }
        }

        var tempPath = path + ".tmp";
        // The file is written without a byte order mark, and a failed write leaves the existing
        // file unchanged.
        File.WriteAllLines(tempPath, lines, new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
        File.Move(tempPath, path, overwrite: true);
    }

    private static bool IsSectionHeader(string line, string name)
    {
        var trimmed = line.Trim();
        return trimmed.StartsWith('[') && trimmed.EndsWith(']')
            && trimmed[1..^1].Trim().Equals(name, StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsKeyLine(string line)
    {
        var index = line.IndexOf('=');
        // Requiring index > 0 skips lines that begin with '=', and "key=..." matches because case
        // is ignored.
        return index > 0 && line[..index].Trim().Equals(KeyName, StringComparison.OrdinalIgnoreCase);
    }
}
