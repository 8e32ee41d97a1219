using System.Globalization;
using IniParser.Model;
using Serilog;

namespace MivoTec.Core.Configuration;

/// <summary>
/// Section-aware, tolerant readers over parsed <c>.ini</c> data: section and key
/// lookup, integer and boolean parsing, list splitting and resolution parsing.
/// </summary>
/// <remarks>
/// Never resolves paths through <c>MivoTecPaths</c>: this type only works on data handed to
/// it and is root-agnostic by design.
/// </remarks>
public static class IniValues
{
    /// <summary>
    /// The first section whose name equals <paramref name="sectionName"/> after trimming both
    /// sides, or <c>null</c> — what <see cref="Get"/> delegates to.
    /// </summary>
    public static SectionData? FindSection(IniData data, string sectionName)
    {
        if (string.IsNullOrWhiteSpace(sectionName))
        {
            return null;
        }

        var wanted = sectionName.Trim();
        return data.Sections.FirstOrDefault(
            s => string.Equals(s.SectionName.Trim(), wanted, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Whether a section exists. Names are trimmed on both sides; comparison is ordinal case-insensitive.</summary>
    public static bool HasSection(IniData data, string sectionName)
        => FindSection(data, sectionName) is not null;

    /// <summary>
    /// Trimmed value of the first key in <paramref name="sectionName"/> whose name equals
    /// <paramref name="key"/> (case-insensitive), or <c>null</c> — an empty or whitespace-only
    /// value counts as absent because the writer emits <c>key =</c> for unset fields.
    /// </summary>
    public static string? Get(IniData data, string sectionName, string key)
    {
        var section = FindSection(data, sectionName);
        if (section is null)
        {
            return null;
        }

        var value = section.Keys
            .FirstOrDefault(k => string.Equals(k.KeyName.Trim(), key, StringComparison.OrdinalIgnoreCase))
            ?.Value?.Trim();
        return string.IsNullOrEmpty(value) ? null : value;
    }

    /// <summary>Whether <paramref name="key"/> is present with a non-empty value in <paramref name="sectionName"/>.</summary>
    public static bool HasKey(IniData data, string sectionName, string key)
        => Get(data, sectionName, key) is not null;

    /// <summary>Reads an integer; returns <c>false</c> and <c>0</c> if absent or not parseable (invariant culture, leading sign allowed).</summary>
    public static bool TryGetInt(IniData data, string sectionName, string key, out int value)
    {
        value = 0;
        var raw = Get(data, sectionName, key);
        return raw is not null && int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>Reads an integer; returns <paramref name="fallback"/> if absent or not parseable.</summary>
    public static int GetInt(IniData data, string sectionName, string key, int fallback)
        => TryGetInt(data, sectionName, key, out var value) ? value : fallback;

    /// <summary>Tolerant read: <c>yes / true / on / 1</c> is <c>true</c>, <c>no / false / off / 0</c> is <c>false</c>, case-insensitive; anything else returns <paramref name="fallback"/>.</summary>
    public static bool GetBool(IniData data, string sectionName, string key, bool fallback)
        => ParseBool(Get(data, sectionName, key)) ?? fallback;

    /// <summary>
    /// Parses the INI boolean vocabulary (<c>yes / true / on / 1</c> and <c>no / false / off / 0</c>);
    /// <c>null</c> for blank or unrecognized input.
    /// </summary>
    public static bool? ParseBool(string? raw)
        => string.IsNullOrWhiteSpace(raw) switch
        {
            true => null,
            false => raw.Trim().ToLowerInvariant() switch
            {
                "yes" or "true" or "on" or "1" => true,
                "off" or "no" or "false" or "0" => false,
                _ => null,
            },
        };

    /// <summary>
    /// Splits a comma- or semicolon-separated value into trimmed tokens, dropping empty ones;
    /// duplicates are kept — the caller decides.
    /// </summary>
    public static IReadOnlyList<string> SplitList(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
        {
            return [];
        }

        return raw.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                  .Where(s => s.Length > 0)
                  .ToArray();
    }

    /// <summary>
    /// Parses a <c>WIDTHxHEIGHT</c> string (case-insensitive separator). Returns <c>false</c> for
    /// blank/malformed input or non-positive dimensions.
    /// </summary>
    public static bool TryParseResolution(string? raw, out int width, out int height)
    {
        width = height = 0;
        if (string.IsNullOrWhiteSpace(raw))
        {
            return false;
        }

        var parts = raw.Split(['x', 'X'], 2, StringSplitOptions.TrimEntries);
        return parts.Length == 2
               && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out width)
               && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out height)
               && width > 0 && height > 0;
    }
}
