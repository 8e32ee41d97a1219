using IniParser.Model;
using MivoTec.Core.Hardware;
using Serilog;

namespace MivoTec.Core.Configuration;

/// <summary>
/// Effective layout after precedence and per-monitor merge, with the section
/// each value came from.
/// </summary>
public sealed record LayoutSettings(
    LayoutPreset Preset,
    VerticalAlignMode VerticalAlign,
    string PresetSource = "Layout",
    string VerticalAlignSource = "Layout")
{
    /// <summary>
    /// When <see langword="true"/>, <see cref="Preset"/> is <see cref="LayoutPreset.FREE"/> and no
    /// geometric preset slot boxes are applied.
    /// </summary>
    public bool IsFree => Preset == LayoutPreset.FREE;
}

/// <summary>
/// Resolves <see cref="LayoutSettings"/> from merged INI data:
/// per-model sections override the <c>[Layout]</c> defaults.
/// </summary>
public static class LayoutResolver
{
    private static readonly ILogger _log = Log.ForContext(typeof(LayoutResolver));

    /// <summary>
    /// Resolves the effective preset and vertical alignment for the given monitor set.
    /// Per-model sections override defaults only when the key is present and valid; later
    /// monitors win over earlier ones. <c>FREE</c> is a valid preset
    /// meaning no predefined preset boxes. Without <c>VerticalAlign</c> in <c>[Layout]</c>, the
    /// legacy <c>AlignBottom</c> flag picks bottom or top.
    /// </summary>
    /// <param name="ini">Merged <c>mivotec.ini</c> data.</param>
    /// <param name="monitors">Detected monitors in vendor order.</param>
    public static LayoutSettings Resolve(IniData ini, IReadOnlyList<MonitorInfo> monitors)
    {
        var preset = TryParsePreset(IniValues.Get(ini, "Layout", "Preset"), out var layoutPreset)
            ? layoutPreset
            : LayoutPreset.LMM;

        var presetSource = "Layout";
        var align = IniValues.Get(ini, "Layout", "VerticalAlign") is { } layoutAlignRaw
            ? (TryParseVerticalAlign(layoutAlignRaw, out var parsedAlign) ? parsedAlign : VerticalAlignMode.Top)
            : (IniValues.GetBool(ini, "Layout", "AlignBottom", false)
                ? VerticalAlignMode.Bottom
                : VerticalAlignMode.Top);

        var alignSource = "Layout";
        foreach (var monitor in monitors)
        {
            var section = IniKeys.Sections.Model(monitor.Name);
            if (IniValues.Get(ini, section, "Preset") is { } rawPreset
                && TryParsePreset(rawPreset, out var modelPreset))
            {
                if (presetSource != "Layout" && modelPreset != preset)
                {
                    _log.Warning(
                        "Preset conflict: [{Previous}]={PrevValue} overridden by [{Model}]={Value}.",
                        presetSource,
                        preset,
                        section,
                        modelPreset);
                }

                preset = modelPreset;
                presetSource = section;
            }

            if (IniValues.Get(ini, section, "VerticalAlign") is { } rawAlign
                && TryParseVerticalAlign(rawAlign, out var modelAlign))
            {
                if (alignSource != "Layout" && modelAlign != align)
                {
                    _log.Warning(
                        "VerticalAlign conflict: [{Previous}]={PrevValue} overridden by [{Model}]={Value}.",
                        alignSource,
                        align,
                        section,
                        modelAlign);
                }

                align = modelAlign;
                alignSource = section;
            }
        }

        _log.Information(
            "Layout resolved: Preset={Preset} (from [{PresetSource}]), VerticalAlign={Align} (from [{AlignSource}])",
            preset,
            presetSource,
            align,
            alignSource);

        return new LayoutSettings(preset, align, presetSource, alignSource);
    }

    /// <summary>Parses <c>[Layout] Preset</c> / per-model <c>Preset</c> into <see cref="LayoutPreset"/>.</summary>
    public static bool TryParsePreset(string? raw, out LayoutPreset preset)
    {
        preset = LayoutPreset.LMM;
        // A numeric value is the retired Layout-1/2 enum (never migrate, never recalculate);
        // `Enum.TryParse` would accept a bare "0"/"1", so reject digits first.
        if (string.IsNullOrWhiteSpace(raw) || char.IsDigit(raw.Trim()[0]))
        {
            return false;
        }

        return Enum.TryParse(raw.Trim(), ignoreCase: true, out preset) && Enum.IsDefined(preset);
    }

    /// <summary>Parses <c>VerticalAlign</c> with <c>MIDDLE</c> as an alias for <c>CENTER</c>.</summary>
    public static bool TryParseVerticalAlign(string? raw, out VerticalAlignMode align)
    {
        align = VerticalAlignMode.Top;
        switch (raw?.Trim().ToUpperInvariant())
        {
            case "TOP":
                align = VerticalAlignMode.Top;
                return true;
            case "CENTER":
            case "MIDDLE":
                align = VerticalAlignMode.Center;
                return true;
            case "BOTTOM":
                align = VerticalAlignMode.Bottom;
                return true;
            default:
                return false;
        }
    }
}
