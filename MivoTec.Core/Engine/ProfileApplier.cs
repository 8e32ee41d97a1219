/*
 * Turns the INI settings into changes on each external monitor. A private iterator pairs every
 * whitelisted monitor with its resolved profile, and the three public methods each walk that
 * pairing to set display mode and scaling, write brightness and contrast, and read back what took
 * effect. Profiles are resolved again on every call, so apply and verify agree only while the INI
 * data is unchanged between them. Every walk logs each non-whitelisted monitor as skipped, so
 * calling all three methods logs that skip three times.
 */
using IniParser.Model;
using MivoTec.Core.Configuration;
using MivoTec.Core.Hardware;
using Serilog;

namespace MivoTec.Core.Engine;

/// <summary>
/// Applies the resolved per-monitor settings: display
/// mode/scaling through SetDisplayConfig, brightness/contrast through DDC/CI.
/// </summary>
public static class ProfileApplier
{
    private static readonly ILogger _log = Log.ForContext(typeof(ProfileApplier));

    /// <summary>
    /// Applies scaling, then mode (resolution/orientation/refresh rate), per
    /// whitelisted monitor. Returns true when anything actually changed.
    /// </summary>
    public static bool ApplyDisplaySettings(IniData ini, IReadOnlyList<MonitorInfo> monitors)
    {
        var anyApplied = false;

        // Resolve is lazy, so the whitelist check and profile resolution for each monitor run only
        // as this loop pulls it.
        foreach (var (monitor, profile) in Resolve(ini, monitors))
        {
            // A whitelisted monitor whose profile carries no display settings gets no log line and
            // no change here.
            if (!profile.HasDisplaySettings) { continue; }

            _log.Information(
                "Display settings for {Name} on {Target} (from [{Source}])",
                monitor.Name, monitor.Ddc, profile.DisplaySource);

            if (profile.Scaling is int scaling)
            {
                var scaleOutcome = DisplayTopology.SetScaling(monitor.MonitorDevicePath, scaling);
                _log.Information("  Scaling={Percent}% -> {Result}", profile.Scaling!.Value, scaleOutcome);
                // The |= keeps the flag true once any monitor reports Applied; every other
                // ChangeResult, including Failed, leaves it as it was.
                anyApplied |= scaleOutcome == ChangeResult.Applied;
            }

            // Resolution counts only when both width and height are set, so a lone width does not
            // trigger SetMode by itself, but is still passed through when refresh rate or
            // orientation is set.
            if ((profile.Width is not null && profile.Height is not null)
                || profile.RefreshRate is not null || profile.Orientation is not null)
            {
                var modeOutcome = DisplayTopology.SetMode(
                    monitor.GdiDeviceName,
                    profile.Width, profile.Height, profile.RefreshRate, profile.Orientation);

                // Unset fields log as "-"; a profile with only RefreshRate 60 logs "Mode -x-@60 -
                // -> ...".
                _log.Information(
                    "  Mode {W}x{H}@{Hz} {Orientation} -> {Result}",
                    profile.Width?.ToString() ?? "-",
                    profile.Height?.ToString() ?? "-",
                    profile.RefreshRate?.ToString() ?? "-",
                    profile.Orientation?.ToString() ?? "-",
                    modeOutcome);

                anyApplied |= modeOutcome == ChangeResult.Applied;
            }
        }

        return anyApplied;
    }

    /// <summary>
    /// Writes brightness and contrast to each whitelisted monitor that has them,
    /// returning per-monitor outcomes (partial success counts
    /// as overall success, so callers decide how to treat <see cref="DdcApplyResult.Success"/>).
    /// </summary>
    public static IReadOnlyList<DdcApplyResult> ApplyBrightnessContrast(IniData ini, IReadOnlyList<MonitorInfo> monitors)
    {
        var results = new List<DdcApplyResult>();

        foreach (var (monitor, profile) in Resolve(ini, monitors))
        {
            // Auto brightness and unsupported contrast become null, so the DDC call receives no
            // value for that setting.
            var brightness = profile.BrightnessIsAuto ? null : profile.Brightness;
            var contrast = monitor.ContrastSupported ? profile.Contrast : null;

            // This is attempted for every whitelisted monitor, even when both brightness and
            // contrast are null.
            var ok = DdcChannel.TrySetBrightnessContrast(monitor.Ddc, brightness, contrast);

            _log.Information(
                "DDC {Name} on {Target}: Brightness={B} (from [{BSource}]), Contrast={C} (from [{CSource}]) -> {Result}",
                monitor.Name,
                monitor.Ddc,
                profile.BrightnessIsAuto ? "Auto (not written)" : brightness?.ToString() ?? "-",
                profile.BrightnessSource,
                contrast?.ToString() ?? (monitor.ContrastSupported ? "-" : "not supported"),
                profile.ContrastSource,
                ok ? "OK" : "FAILED");

            // The result records the values actually sent, not the profile's raw values.
            results.Add(new DdcApplyResult(monitor, profile, brightness, contrast, ok));
        }

        return results;
    }

    /// <summary>Best-effort readback after applying; returns differences for logging/tests.</summary>
    public static IReadOnlyList<ProfileMismatch> VerifyDisplaySettings(IniData ini, IReadOnlyList<MonitorInfo> monitors)
    {
        var mismatches = new List<ProfileMismatch>();

        foreach (var (monitor, profile) in Resolve(ini, monitors))
        {
            if (!profile.HasDisplaySettings) { continue; }

            // When the mode cannot be read back, the resolution, orientation and refresh checks
            // are skipped and no mismatch is recorded.
            if (DisplayTopology.TryGetMode(monitor.GdiDeviceName, out var actual))
            {
                // Compared with the LandscapeWidth and LandscapeHeight readback, and only when
                // both profile dimensions are set.
                if (profile.Width is not null && profile.Height is not null
                    && (actual.LandscapeWidth != profile.Width || actual.LandscapeHeight != profile.Height))
                {
                    mismatches.Add(new ProfileMismatch(monitor, "Resolution", $"{profile.Width}x{profile.Height}", actual.LandscapeResolution));
                }
                if (profile.Orientation is not null && actual.Orientation != profile.Orientation)
                {
                    mismatches.Add(new ProfileMismatch(monitor, "Orientation", $"{profile.Orientation}", $"{actual.Orientation}"));
                }
                if (profile.RefreshRate is not null && actual.RefreshRate != profile.RefreshRate)
                {
                    mismatches.Add(new ProfileMismatch(monitor, "RefreshRate", $"{profile.RefreshRate}", $"{actual.RefreshRate}"));
                }
            }

            // A failed scaling readback adds no entry, so an empty list does not prove every
            // setting was confirmed.
            if (profile.Scaling is int wanted
                && DisplayTopology.TryGetScaling(monitor.MonitorDevicePath, out var actualScaling)
                && actualScaling != wanted)
            {
                mismatches.Add(new ProfileMismatch(monitor, "Scaling", $"{wanted}", $"{actualScaling}"));
            }
        }

        // Logging happens after the walk, so the mismatch lines come out together instead of
        // between per-monitor skip messages.
        foreach (var mismatch in mismatches)
        {
            _log.Information(
                "Verify: {Name} {Setting} expected {Expected}, actual {Actual}.",
                mismatch.Monitor.Name, mismatch.Setting, mismatch.Expected, mismatch.Actual);
        }

        return mismatches;
    }

    /// <summary>
    /// Pairs each monitor with its zero-based position in the supplied list, and passes both to
    /// ProfileResolver.Resolve.
    /// </summary>
    private static IEnumerable<(MonitorInfo Monitor, MonitorProfile Profile)> Resolve(IniData ini, IReadOnlyList<MonitorInfo> monitors)
    {
        for (var index = 0; index < monitors.Count; index++)
        {
            var monitor = monitors[index];

            if (!ProfileResolver.IsWhitelisted(ini, monitor.Name))
            {
                _log.Information("{Name} is not in [Monitors] Whitelist; skipped.", monitor.Name);
                continue;
            }

            // The yield return is what makes callers' loops drive resolution one monitor at a
            // time.
            yield return (monitor, ProfileResolver.Resolve(ini, monitor, index));
        }
    }
}

/// <summary>Per-monitor DDC brightness/contrast outcome.</summary>
public sealed record DdcApplyResult(MonitorInfo Monitor, MonitorProfile Profile, int? Brightness, int? Contrast, bool Success);

/// <summary>A readback that does not match the resolved profile.</summary>
public sealed record ProfileMismatch(MonitorInfo Monitor, string Setting, string Expected, string Actual);
