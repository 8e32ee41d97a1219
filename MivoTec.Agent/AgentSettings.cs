/*
 * Builds the agent's immutable option set from the INI file. Load reads the file and hands it to
 * FromIni, which maps each section and key onto a property, and ResolveTimezone turns the
 * schedule's timezone name into a TimeZoneInfo. Numeric keys are kept only when they parse and
 * fall inside a fixed range; otherwise a default is used. Any exception while reading or mapping
 * is logged and replaced by a fresh record holding the initializer defaults, so callers always
 * receive a usable object.
 */
using MivoTec.Core.Configuration;
using Serilog;

namespace MivoTec.Agent;

/// <summary>
/// Settings of the **Agent**: read from <c>MivoTec.ini</c> ("Change", "Agent", "Telemetry",
/// "Schedule", "Remote" and "Settings" sections), with safe defaults.
/// </summary>
internal sealed record AgentSettings
{
    private static readonly ILogger _log = Log.ForContext<AgentSettings>();

    /// <summary>
    /// The initializers are the defaults in two places: the record returned when Load fails, and
    /// the fallbacks FromIni takes from its defaults instance.
    /// </summary>
    public bool OnPower { get; init; } = true;
    public bool OnDisplay { get; init; } = false;
    public TimeSpan Delay { get; init; } = TimeSpan.FromSeconds(5);
    public bool Splash { get; init; } = true;

    public bool TelemetryEnabled { get; init; } = false;
    public TimeSpan TelemetryInterval { get; init; } = TimeSpan.FromMinutes(60);

    // Auto-brightness
    public bool ScheduleEnabled { get; init; } = false;
    public int NightReductionPercent { get; init; } = 25;
    public int TransitionStep { get; init; } = 2;
    public TimeSpan TransitionInterval { get; init; } = TimeSpan.FromMinutes(5);
    public TimeSpan PauseAfterManual { get; init; } = TimeSpan.FromMinutes(120);
    public int Deadband { get; init; } = 5;
    public TimeZoneInfo Timezone { get; init; } = TimeZoneInfo.Local;

    // Remote (phone API, embedded in the Agent)
    public bool RemoteEnabled { get; init; } = false;
    public int RemotePort { get; init; } = 8420;
    public string RemoteToken { get; init; } = "";
    public int LogDays { get; init; } = 14;
    public string? Language { get; init; }

    public static AgentSettings Load()
    {
        try
        {
            var ini = IniStore.Read(MivoTecPaths.IniFile);
            var s = FromIni(ini);
            // Delay is logged in seconds and the telemetry interval in minutes; the remote token
            // is logged only as whether one is present, never as its value.
            _log.Information("Agent settings: OnPower={OnPower}, OnDisplay={OnDisplay}," +
                " Delay={Delay}s, Splash={Splash}, Telemetry={Tel} every {TelMin} min," +
                " Schedule={Sched}, Remote={Remote} on port {Port} (token set={Token})",
                s.OnPower, s.OnDisplay, s.Delay.TotalSeconds, s.Splash,
                s.TelemetryEnabled, s.TelemetryInterval.TotalMinutes,
                s.ScheduleEnabled, s.RemoteEnabled, s.RemotePort, s.RemoteToken.Length > 0);
            return s;
        }
        catch (Exception ex)
        {
            _log.Warning(ex, "Could not read Agent settings; defaults active.");
            return new AgentSettings();
        }
    }

    private static AgentSettings FromIni(IniParser.Model.IniData ini)
    {
        // A value is accepted only if it parses as an int and lies in the inclusive range
        // min..max; otherwise fallback is returned. For example, Delay=900 exceeds 600, so Delay
        // becomes 5 seconds, while Delay=0 is kept.
        int Range(string section, string key, int min, int max, int fallback)
        {
            if (!IniValues.TryGetInt(ini, section, key, out int v) || v < min || v > max)
            {
                return fallback;
            }
            return v;
        }

        // defaults holds the initializer values so that several fallbacks match them; the other
        // keys pass literal fallbacks equal to the same initializers.
        var defaults = new AgentSettings();
        // The Schedule key NightBrightness fills NightReductionPercent, which
        // AutoBrightnessService subtracts as a share of the day level. A PauseAfterManualMinutes
        // of 0 is accepted and makes the pause after a manual change end immediately.
        return new AgentSettings
        {
            OnPower = IniValues.GetBool(ini, "Change", "OnPower", defaults.OnPower),
            OnDisplay = IniValues.GetBool(ini, "Change", "OnDisplay", defaults.OnDisplay),
            Delay = TimeSpan.FromSeconds(Range("Agent", "Delay", 0, 600, 5)),
            Splash = IniValues.GetBool(ini, "Agent", "Splash", defaults.Splash),

            TelemetryEnabled = IniValues.GetBool(ini, "Telemetry", "Enabled", false),
            TelemetryInterval = TimeSpan.FromMinutes(Range("Telemetry", "Interval", 1, 1440, 60)),

            ScheduleEnabled = IniValues.GetBool(ini, "Schedule", "Enabled", false),
            NightReductionPercent = Range("Schedule", "NightBrightness", 0, 100, defaults.NightReductionPercent),
            TransitionStep = Range("Schedule", "TransitionStep", 1, 20, defaults.TransitionStep),
            TransitionInterval = TimeSpan.FromMinutes(Range("Schedule", "TransitionInterval", 1, 60, 5)),
            PauseAfterManual = TimeSpan.FromMinutes(Range("Schedule", "PauseAfterManualMinutes", 0, 100000, 120)),
            Deadband = Range("Schedule", "Deadband", 0, 20, defaults.Deadband),
            Timezone = ResolveTimezone(IniValues.Get(ini, "Schedule", "Timezone")),

            RemoteEnabled = IniValues.GetBool(ini, "Remote", "Enabled", false),
            RemotePort = Range("Remote", "Port", 1024, 65535, defaults.RemotePort),
            RemoteToken = IniValues.Get(ini, "Remote", "Token") ?? "",
            LogDays = IniValues.GetInt(ini, "Settings", "LogDays", 14),
            Language = IniValues.Get(ini, "Settings", "Language"),
        };
    }

    /// <summary>
    /// A blank value, or Auto in any letter case, selects the local zone. An id that
    /// FindSystemTimeZoneById rejects throws, is caught, and also falls back to the local zone, so
    /// a misspelled name never stops loading.
    /// </summary>
    private static TimeZoneInfo ResolveTimezone(string? id)
    {
        if (string.IsNullOrWhiteSpace(id) || id.Equals("Auto", StringComparison.OrdinalIgnoreCase))
        {
            return TimeZoneInfo.Local;
        }
        try
        {
            return TimeZoneInfo.FindSystemTimeZoneById(id);
        }
        catch
        {
            return TimeZoneInfo.Local;
        }
    }
}
