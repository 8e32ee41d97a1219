/*
 * Applies and checks per-monitor display profiles read from an INI file, where a section whose
 * trimmed name matches the monitor name case-insensitively holds that monitor's keys.
 * ApplyProfiles sends Brightness and Contrast to DdcChannel. It changes resolution and refresh
 * rate through ChangeDisplaySettingsEx, staging them first and then committing with a second null
 * call. VerifyProfiles reads the same file and compares each monitor's current mode with the
 * profile without changing anything. The INI file is parsed again on every call and is never
 * cached, and every display call uses the private Unicode DEVMODE declared at the end.
 */
using System.Runtime.InteropServices;
using IniParser;
using IniParser.Model;
using MivoTec.Core.Hardware;
using MivoTec.Display;
using Serilog;

namespace MivoTec.Display;

/// <summary>
/// Applies per-monitor profiles defined in a MivoTec INI file.
/// Profile keys: Brightness, Contrast, RefreshRate (Hz), Resolution (WxH).
/// All keys are optional; only present keys are applied.
/// </summary>
public sealed class MonitorProfileApplier
{
    /// <summary>
    /// Log entries from this class carry the class as their source context.
    /// </summary>
    private static readonly ILogger _log = Log.ForContext<MonitorProfileApplier>();

    /// <summary>
    /// The path is read again on every public call and once more inside ApplyProfile, so edits to
    /// the file take effect on the next call.
    /// </summary>
    private readonly string _iniFilePath;

    /// <summary>
    /// These are the same Win32 values as in MonitorChanger. The dmFields bits tell
    /// ChangeDisplaySettingsEx which DEVMODE members to use. The calls below are bound to their W
    /// entry points, so strings are UTF-16 on every OS.
    /// </summary>
    private const int  ENUM_CURRENT_SETTINGS  = -1;
    private const int  DISP_CHANGE_SUCCESSFUL = 0;
    private const uint CDS_UPDATEREGISTRY     = 0x00000001;
    private const int  DM_POSITION            = 0x00000020;
    private const int  DM_PELSWIDTH           = 0x00080000;
    private const int  DM_PELSHEIGHT          = 0x00100000;
    private const int  DM_DISPLAYFREQUENCY    = 0x00400000;
    /// <summary>
    /// Stages a change in the registry without applying it; ApplyProfile follows it with a commit
    /// call.
    /// </summary>
    private const uint CDS_NORESET            = 0x10000000;

    /// <summary>
    /// Returns false when the device name is unknown or its mode cannot be read; callers then skip
    /// that monitor.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "EnumDisplaySettingsW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern bool EnumDisplaySettings(
        string lpszDeviceName,
        int iModeNum,
        ref DEVMODE lpDevMode);

    [DllImport("user32.dll", EntryPoint = "ChangeDisplaySettingsExW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern int ChangeDisplaySettingsEx(
        string? lpszDeviceName,
        ref DEVMODE lpDevMode,
        IntPtr hwnd,
        uint dwflags,
        IntPtr lParam);

    /// <summary>
    /// The IntPtr overload lets the commit call pass IntPtr.Zero instead of a mode.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "ChangeDisplaySettingsExW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern int ChangeDisplaySettingsEx(
        string? lpszDeviceName,
        IntPtr lpDevMode,
        IntPtr hwnd,
        uint dwflags,
        IntPtr lParam);

    /// <summary>
    /// Only stores the path; a missing or bad file surfaces later as a logged warning from the
    /// public methods.
    /// </summary>
    public MonitorProfileApplier(string iniFilePath)
    {
        _iniFilePath = iniFilePath;
    }

    /// <summary>
    /// For each connected monitor, look up a matching INI section and apply any
    /// Brightness / Contrast / RefreshRate / Resolution settings found there.
    /// Returns true if at least one monitor profile was found and applied.
    /// </summary>
    public bool ApplyProfiles(IEnumerable<MonitorMapper.MonitorInfo> monitors)
    {
        IniData ini;
        try
        {
            var parser = new FileIniDataParser();
            ini = parser.ReadFile(_iniFilePath);
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Could not read INI file: {Path}", _iniFilePath);
            return false;
        }

        bool anyApplied = false;

        foreach (var monitor in monitors)
        {
            var profile = FindProfile(ini, monitor.Name);
            if (profile is null)
            {
                _log.Debug("No INI profile found for monitor: {Name}", monitor.Name);
                continue;
            }

            _log.Information("Applying profile for {Name} on {Display}", monitor.Name, monitor.DisplayDeviceName);
            var applied = ApplyProfile(monitor, profile);
            if (applied) anyApplied = true;
        }

        return anyApplied;
    }

    /// <summary>
    /// Checks whether every monitor's current refresh rate and resolution match the INI profile.
    /// Returns true if everything is already correct (no work needs to be done).
    /// </summary>
    public bool VerifyProfiles(IEnumerable<MonitorMapper.MonitorInfo> monitors)
    {
        IniData ini;
        try
        {
            var parser = new FileIniDataParser();
            ini = parser.ReadFile(_iniFilePath);
        }
        catch (Exception ex)
        {
            // Can't read INI — treat as "already correct" so we don't retry unnecessarily.
            _log.Warning(ex, "VerifyProfiles: could not read INI file: {Path}", _iniFilePath);
            return true;
        }

        foreach (var monitor in monitors)
        {
            var profile = FindProfile(ini, monitor.Name);
            if (profile is null)
                continue;

            int?    desiredHz   = ParseInt(profile, "RefreshRate");
            // The ?. yields null when the section has no Resolution key.
            string? desiredRes  = profile.Keys["Resolution"]?.Trim();

            if (string.IsNullOrEmpty(desiredRes))
                desiredRes = null;

            int? desiredW = null, desiredH = null;
            // An unparsable Resolution is treated as absent here, without the warning that
            // ApplyProfile logs.
            if (desiredRes is not null && TryParseResolution(desiredRes, out int dw, out int dh))
            {
                desiredW = dw;
                desiredH = dh;
            }

            if (desiredHz is null && desiredW is null)
                continue;

            var current = new DEVMODE
            {
                dmSize = (short)Marshal.SizeOf<DEVMODE>()
            };

            if (!EnumDisplaySettings(monitor.DisplayDeviceName, ENUM_CURRENT_SETTINGS, ref current))
            {
                _log.Warning("VerifyProfiles: could not read current settings for {Display}", monitor.DisplayDeviceName);
                continue;
            }

            // The first mismatch returns false and the remaining monitors are not checked; for
            // example, desired 144 against a current 60 returns false.
            if (desiredHz is not null && current.dmDisplayFrequency != desiredHz.Value)
            {
                _log.Information(
                    "VerifyProfiles: RefreshRate mismatch for {Name}: current={C}Hz, desired={D}Hz",
                    monitor.Name, current.dmDisplayFrequency, desiredHz.Value);
                return false;
            }

            if (desiredW is not null && desiredH is not null)
            {
                // Both dimensions must match: a profile of 2560x1440 against a current 1920x1080
                // is a mismatch.
                if (current.dmPelsWidth != desiredW.Value || current.dmPelsHeight != desiredH.Value)
                {
                    _log.Information(
                        "VerifyProfiles: Resolution mismatch for {Name}: current={CW}x{CH}, desired={DW}x{DH}",
                        monitor.Name,
                        current.dmPelsWidth, current.dmPelsHeight,
                        desiredW.Value, desiredH.Value);
                    return false;
                }
            }
        }

        _log.Information("VerifyProfiles: all profiles correct.");
        return true;
    }

    // --- Helpers ---

    private static SectionData? FindProfile(IniData ini, string monitorName)
    {
        // A blank monitor name never matches. When several sections match, FirstOrDefault takes
        // the first.
        if (string.IsNullOrWhiteSpace(monitorName)) return null;

        // Sections are NOT named "profile:X" — the section name IS the monitor name directly.
        return ini.Sections.FirstOrDefault(s =>
            string.Equals(s.SectionName.Trim(), monitorName.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Returns true only when a resolution or refresh-rate change was staged and committed
    /// successfully. Brightness and contrast results are only logged.
    /// </summary>
    private bool ApplyProfile(MonitorMapper.MonitorInfo monitor, SectionData profile)
    {
        // If a [Monitor#<serial>] section exists for this monitor, it owns brightness/contrast.
        // Skip those keys here to avoid overwriting the priority-adjusted values.
        string? serial = monitor.SerialNumber?.Trim();
        bool serialSectionExists = false;
        if (!string.IsNullOrWhiteSpace(serial))
        {
            try
            {
                var parser = new IniParser.FileIniDataParser();
                // Reads the file again instead of using the data ApplyProfiles already parsed. A
                // read failure leaves serialSectionExists false, so brightness and contrast are
                // still written.
                var freshIni = parser.ReadFile(_iniFilePath);
                serialSectionExists = freshIni.Sections.ContainsSection($"Monitor#{serial}");
            }
            catch (Exception ex) { _log.Warning(ex, "  Could not check for serial section for {Serial}", serial); }
        }

        // Brightness / Contrast via DDC/CI (monitor's own hardware)
        // Skipped when a [Monitor#serial] section owns this monitor's brightness/contrast.
        if (!serialSectionExists)
        {
            var brightness = ParseInt(profile, "Brightness");
            var contrast   = ParseInt(profile, "Contrast");
            if (brightness is not null || contrast is not null)
            {
                // A missing key is not written, so the monitor keeps its current value. For
                // example, Brightness=70 with no Contrast writes only the brightness.
                bool ok = DdcChannel.TrySetBrightnessContrast(monitor.DisplayDeviceName, brightness, contrast);
                // The DDC result is logged but does not change the return value.
                _log.Information("  Brightness={B} Contrast={C} -> {Result}", brightness, contrast, ok ? "OK" : "FAILED");
            }
        }
        else
        {
            _log.Debug("  Skipping brightness/contrast for {Serial} — [Monitor#{Serial}] takes priority", serial, serial);
        }

        // Resolution / RefreshRate via ChangeDisplaySettingsEx
        var profileRefreshRate = ParseInt(profile, "RefreshRate");
        var resolution = profile.Keys["Resolution"]?.Trim();

        int? profileWidth = null, profileHeight = null;
        if (!string.IsNullOrEmpty(resolution))
        {
            // An invalid Resolution is logged and dropped, and a valid RefreshRate is still
            // applied.
            if (TryParseResolution(resolution, out int w, out int h))
            {
                profileWidth = w;
                profileHeight = h;
            }
            else
            {
                _log.Warning("  Could not parse Resolution value: '{Value}'", resolution);
            }
        }

        // With neither a valid rate nor a valid size there is nothing to send, and no display call
        // is made.
        if (profileRefreshRate is null && profileWidth is null)
        {
            return false;
        }

        var current = new DEVMODE
        {
            dmSize = (short)Marshal.SizeOf<DEVMODE>()
        };

        if (!EnumDisplaySettings(monitor.DisplayDeviceName, ENUM_CURRENT_SETTINGS, ref current))
        {
            _log.Warning("  Could not read current display settings for {Display}", monitor.DisplayDeviceName);
            return false;
        }

        bool changed = false;
        // fields collects bits only for members that differ. For example, a profile of 144 Hz at
        // 2560x1440 against a current 60 Hz at 2560x1440 gives fields = DM_DISPLAYFREQUENCY alone.
        int  fields  = 0;

        if (profileRefreshRate is not null)
        {
            if (current.dmDisplayFrequency != profileRefreshRate.Value)
            {
                _log.Information("  RefreshRate: current={Current}Hz, desired={Desired}Hz -> will update",
                    current.dmDisplayFrequency, profileRefreshRate.Value);
                current.dmDisplayFrequency = profileRefreshRate.Value;
                fields |= DM_DISPLAYFREQUENCY;
                changed = true;
            }
            else
            {
                _log.Debug("  RefreshRate: already {Hz}Hz, no change needed", current.dmDisplayFrequency);
            }
        }

        if (profileWidth is not null && profileHeight is not null)
        {
            if (current.dmPelsWidth != profileWidth.Value || current.dmPelsHeight != profileHeight.Value)
            {
                _log.Information("  Resolution: current={CW}x{CH}, desired={DW}x{DH} -> will update",
                    current.dmPelsWidth, current.dmPelsHeight, profileWidth.Value, profileHeight.Value);
                current.dmPelsWidth  = profileWidth.Value;
                current.dmPelsHeight = profileHeight.Value;
                fields |= DM_PELSWIDTH | DM_PELSHEIGHT;
                changed = true;
            }
            else
            {
                _log.Debug("  Resolution: already {W}x{H}, no change needed",
                    current.dmPelsWidth, current.dmPelsHeight);
            }
        }

        if (changed)
        {
            // Replaces the bits that EnumDisplaySettings filled in, so only the changed members
            // are sent.
            current.dmFields = fields;
            
            // The change is staged with CDS_NORESET. Only if staging succeeds does a null call
            // commit it, and that result replaces ret, so a failure at either step is returned.
            int ret = ChangeDisplaySettingsEx(
                monitor.DisplayDeviceName,
                ref current,
                IntPtr.Zero,
                CDS_UPDATEREGISTRY | CDS_NORESET,
                IntPtr.Zero);

            // Flush
            if (ret == DISP_CHANGE_SUCCESSFUL)
                ret = ChangeDisplaySettingsEx(null, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero);
            
            _log.Information("  DisplaySettingsEx result: {Result}", ret == DISP_CHANGE_SUCCESSFUL ? "OK" : $"FAILED ({ret})");
            return ret == DISP_CHANGE_SUCCESSFUL;
        }

        _log.Debug("  Resolution and RefreshRate already correct, nothing to apply.");
        // Reached when the profile matched but the mode already equals it; the result is false.
        return false;
    }

    /// <summary>
    /// Applies the rate at once without CDS_NORESET and sends only the frequency bit. It returns
    /// false if the current mode cannot be read or the change does not succeed.
    /// </summary>
    private static bool TrySetRefreshRate(string displayName, int hz)
    {
        var dm = new DEVMODE { dmSize = (short)Marshal.SizeOf<DEVMODE>() };
        if (!EnumDisplaySettings(displayName, ENUM_CURRENT_SETTINGS, ref dm)) return false;

        dm.dmDisplayFrequency = hz;
        dm.dmFields = DM_DISPLAYFREQUENCY;

        return ChangeDisplaySettingsEx(displayName, ref dm, IntPtr.Zero, CDS_UPDATEREGISTRY, IntPtr.Zero) == DISP_CHANGE_SUCCESSFUL;
    }

    /// <summary>
    /// Like TrySetRefreshRate, but it sends only the width and height bits.
    /// </summary>
    private static bool TrySetResolution(string displayName, int width, int height)
    {
        var dm = new DEVMODE { dmSize = (short)Marshal.SizeOf<DEVMODE>() };
        if (!EnumDisplaySettings(displayName, ENUM_CURRENT_SETTINGS, ref dm)) return false;

        dm.dmPelsWidth  = width;
        dm.dmPelsHeight = height;
        dm.dmFields     = DM_PELSWIDTH | DM_PELSHEIGHT;

        return ChangeDisplaySettingsEx(displayName, ref dm, IntPtr.Zero, CDS_UPDATEREGISTRY, IntPtr.Zero) == DISP_CHANGE_SUCCESSFUL;
    }

    /// <summary>
    /// Missing, blank or non-integer values give null: " 75 " gives 75, while "75Hz" gives null.
    /// </summary>
    private static int? ParseInt(SectionData section, string key)
    {
        var raw = section.Keys[key]?.Trim();
        if (string.IsNullOrEmpty(raw)) return null;
        return int.TryParse(raw, out int v) ? v : null;
    }

    /// <summary>
    /// Splits at the first 'x' or 'X' into at most two trimmed parts. "1920 x 1080" gives 1920 and
    /// 1080. "1920x1080x60" fails because "1080x60" is not an integer, and "1920*1080" fails with
    /// only one part.
    /// </summary>
    private static bool TryParseResolution(string value, out int width, out int height)
    {
        width = height = 0;
        var parts = value.Split(['x', 'X'], 2, StringSplitOptions.TrimEntries);
        return parts.Length == 2
            && int.TryParse(parts[0], out width)
            && int.TryParse(parts[1], out height);
    }

    /// <summary>
    /// Full DEVMODEW layout through the panning fields. Callers set dmSize from Marshal.SizeOf
    /// so the API knows how much of the struct is present. The display union is flattened into
    /// dmPositionX and dmPositionY.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DEVMODE
    {
        /// <summary>
        /// These sizes count characters; under CharSet.Unicode each name takes 64 bytes.
        /// </summary>
        private const int CCHDEVICENAME = 32;
        private const int CCHFORMNAME   = 32;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        /// <summary>
        /// Declared int here, matching the int DM_ constants that are OR-ed into it.
        /// </summary>
        public int dmFields;
        /// <summary>
        /// The two position fields stand where the POINTL member of the display union sits.
        /// </summary>
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        /// <summary>
        /// Because the panning fields are last, Marshal.SizeOf, and so dmSize, counts the struct
        /// through them.
        /// </summary>
        public int dmPanningWidth;
        public int dmPanningHeight;
    }
}
