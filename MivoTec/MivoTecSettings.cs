/*
 * Reads display preferences from the [Settings] section of an INI file. It starts from dark mode
 * with WindowsMode off and overrides only the keys that are actually present. Load calls
 * ReadIniSection, a line-based parser that returns one section's pairs, and converts WindowsMode
 * through ParseBool.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MivoTec
{
    internal sealed class MivoTecSettings
    {
        public string Mode { get; set; }
        public bool WindowsMode { get; set; }
        public static MivoTecSettings Load(string iniPath)
        {
            var settings = new MivoTecSettings
            {
                Mode = "dark",
                WindowsMode = false
            };

            // A blank path or a missing file is not an error; the defaults come back unchanged.
            if (string.IsNullOrWhiteSpace(iniPath) || !File.Exists(iniPath))
                return settings;

            var values = ReadIniSection(iniPath, "Settings");

            if (values.TryGetValue("WindowsMode", out var wm))
                settings.WindowsMode = ParseBool(wm);

            if (values.TryGetValue("Mode", out var mode))
                settings.Mode = mode;

            return settings;
        }

        private static Dictionary<string, string> ReadIniSection(string path, string targetSection)
        {
            // Keys match case-insensitively, and a repeated key or section keeps the last value
            // seen.
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            bool insideTarget = false;

            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#") || line.StartsWith("//"))
                    continue;

                // Each header switches capture on or off, so keys under any other section are
                // skipped until [Settings] appears again.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    insideTarget = line
                        .Substring(1, line.Length - 2)
                        .Trim()
                        .Equals(targetSection, StringComparison.OrdinalIgnoreCase);
                    continue;
                }

                if (!insideTarget)
                    continue;

                var idx = line.IndexOf('=');
                if (idx <= 0)
                    continue;

                var key = line.Substring(0, idx).Trim();
                // Only the first '=' splits, so a=b=c gives key a and value b=c, and a line Mode=
                // stores an empty Mode.
                var value = line.Substring(idx + 1).Trim();

                if (key.Length > 0)
                    result[key] = value;
            }

            return result;
        }

        private static bool ParseBool(string value)
        {
            // Yes, true, 1 and on in any case give true; anything else, null included, gives
            // false.
            var v = (value ?? string.Empty).Trim();
            return v.Equals("yes", StringComparison.OrdinalIgnoreCase)
                || v.Equals("true", StringComparison.OrdinalIgnoreCase)
                || v.Equals("1", StringComparison.OrdinalIgnoreCase)
                || v.Equals("on", StringComparison.OrdinalIgnoreCase);
        }
    }
}
