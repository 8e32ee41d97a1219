/*
 * Merges the sections of a parsed INI file into one MonitorProfile for a monitor, and checks the
 * monitor's model against a whitelist. Resolve reads brightness and contrast from the position
 * section, then the model section, then the serial section when a serial number exists, so each
 * later section overrides the earlier ones. Display values such as resolution, refresh rate,
 * orientation and scaling come only from the model and serial sections. A value that cannot be
 * used is skipped and the earlier value is kept.
 */
using IniParser.Model;
using MivoTec.Core.Hardware;

namespace MivoTec.Core.Configuration;

public static class ProfileResolver
{
    public const int DefaultLevel = 75;

    /// <summary>
    /// An empty or missing Whitelist lets every monitor through. Otherwise the trimmed model name
    /// must equal an entry, ignoring case, and a null name is compared as an empty string.
    /// </summary>
    public static bool IsWhitelisted(IniData ini, string? modelName)
    {
        IReadOnlyList<string> list = IniValues.SplitList(IniValues.Get(ini, "Monitors", "Whitelist"));
        if (list.Count == 0)
            return true;

        string name = (modelName ?? "").Trim();
        return list.Any(item => string.Equals(item, name, StringComparison.OrdinalIgnoreCase));
    }

    public static MonitorProfile Resolve(IniData ini, MonitorInfo monitor, int positionIndex)
    {
        string genericSection = IniKeys.Sections.Generic(positionIndex);
        string modelSection = IniKeys.Sections.Model(monitor.Name);
        string? serialSection = string.IsNullOrWhiteSpace(monitor.SerialNumber) ? null : IniKeys.Sections.Serial(monitor.SerialNumber);

        // The serial section goes last so it outranks the model section; a blank serial number
        // adds no section.
        List<string> modelAndSerial = [modelSection];
        if (serialSection != null)
            modelAndSerial.Add(serialSection);

        List<string> lowToHigh = [genericSection];
        lowToHigh.AddRange(modelAndSerial);

        // Brightness starts at 75 and is replaced by each section that sets it, in order. For
        // example, position section 40 then model section Auto gives null brightness, auto true
        // and the model section as source.
        int? brightness = DefaultLevel;
        bool brightnessAuto = false;
        string brightnessSource = "default";
        foreach (string section in lowToHigh)
        {
            string? raw = IniValues.Get(ini, section, "Brightness");
            if (raw is null)
                continue;

            if (string.Equals(raw, "Auto", StringComparison.OrdinalIgnoreCase))
            {
                brightness = null;
                brightnessAuto = true;
                brightnessSource = section;
            }
            else if (int.TryParse(raw, out int number))
            {
                // A number out of range is clamped: 150 becomes 100 and -5 becomes 0, and any
                // earlier Auto is cleared.
                brightness = Math.Clamp(number, 0, 100);
                brightnessAuto = false;
                brightnessSource = section;
            }
            else
            {
                _log.Warning("[{Section}] Brightness='{Value}' is not a number or Auto; ignored.", section, raw);
            }
        }

        // Contrast uses the same order and clamping, but this loop logs nothing for a value that
        // cannot be read as a number.
        int contrast = DefaultLevel;
        string contrastSource = "default";
        foreach (string section in lowToHigh)
        {
            if (IniValues.TryGetInt(ini, section, "Contrast", out int value))
            {
                contrast = Math.Clamp(value, 0, 100);
                contrastSource = section;
            }
        }

        int? width = null;
        int? height = null;
        int? refresh = null;
        int? scaling = null;
        DisplayOrientation? orientation = null;
        string displaySource = "";
        // Each key is taken on its own, so the serial section can override only the refresh rate
        // while the resolution still comes from the model section. displaySource ends as the last
        // section that supplied any display value.
        foreach (string section in modelAndSerial)
        {
            if (!IniValues.HasSection(ini, section))
                continue;

            string? resolution = IniValues.Get(ini, section, "Resolution");
            if (resolution != null)
            {
                if (IniValues.TryParseResolution(resolution, out int a, out int b))
                {
                    // The larger number is always stored as width, so both 1440x2560 and 2560x1440
                    // give width 2560 and height 1440.
                    width = Math.Max(a, b);
                    height = Math.Min(a, b);
                    displaySource = section;
                }
                else
                {
                    _log.Warning("[{Section}] Resolution='{Value}' is not valid (expected e.g. 2560x1440); ignored.", section, resolution);
                }
            }

            // A refresh rate of zero or below is dropped without a warning.
            if (IniValues.TryGetInt(ini, section, "RefreshRate", out int r) && r > 0)
            {
                refresh = r;
                displaySource = section;
            }

            string? orientationRaw = IniValues.Get(ini, section, "Orientation");
            if (orientationRaw != null)
            {
                // Numeric text such as 1 is rejected even if it matches a member, so only names
                // are accepted. IsDefined also rejects values that name no single member, and an
                // empty value fails TryParse before its first character is read.
                if (Enum.TryParse(orientationRaw, true, out DisplayOrientation parsed) &&
                    Enum.IsDefined(parsed) && !char.IsDigit(orientationRaw[0]))
                {
                    orientation = parsed;
                    displaySource = section;
                }
                else
                {
                    _log.Warning("[{Section}] Orientation='{Value}' is not valid (Landscape, Portrait, LandscapeFlipped, PortraitFlipped); ignored.",
                        section, orientationRaw);
                }
            }

            if (IniValues.TryGetInt(ini, section, "Scaling", out int s))
            {
                if (DisplayTopology.IsValidScalingPercent(s))
                {
                    scaling = s;
                    displaySource = section;
                }
                else
                {
                    _log.Warning("[{Section}] Scaling={Value} is not a Windows scaling step (100/125/150/...); ignored.", section, s);
                }
            }
        }

        return new MonitorProfile
        {
            Brightness = brightness,
            BrightnessIsAuto = brightnessAuto,
            Contrast = contrast,
            Width = width,
            Height = height,
            RefreshRate = refresh,
            Scaling = scaling,
            Orientation = orientation,
            BrightnessSource = brightnessSource,
            ContrastSource = contrastSource,
            DisplaySource = displaySource,
        };
    }

    private static readonly Serilog.ILogger _log = Serilog.Log.ForContext(typeof(ProfileResolver));
}
