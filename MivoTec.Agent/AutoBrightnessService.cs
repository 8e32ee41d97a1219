/*
 * Runs a background loop that, once per TransitionInterval, moves each eligible monitor's hardware
 * brightness one step toward a day or night target. The loop stops adjusting when a reading shows
 * the level was changed outside the Agent. Start launches LoopAsync without awaiting it. Each
 * TickAsync rediscovers monitors, rereads the INI for the whitelist and profiles, reads brightness
 * over DDC and writes the next step. _lastSet is shared with ResetBaseline under _sync, while
 * _pausedUntilUtc is read and set by the ticks. Dispose cancels the token, which ends the loop.
 */
using MivoTec.Core.Configuration;
using MivoTec.Core.Hardware;
using Serilog;

namespace MivoTec.Agent;

/// <summary>
/// Automatically adjusts screen brightness, in the **Agent**, by schedule and
/// solar phases (via <see cref="SolarClock"/>).
///
/// For each whitelisted monitor with a fixed (non-AUTO) brightness target, at
/// each tick:
/// - **Two targets**: <c>Day</c> (the profile's brightness) and <c>Night</c>
///   (Day reduced by <c>NightReductionPercent</c>%).
/// - The desired level (Day or Night) follows the sun.
/// - The current level is moved toward it by <c>TransitionStep</c> percentage points.
/// - **Manual override**: if the current level differs from what the Agent set
///   by more than the deadband (user intervention), the Agent steps aside for
///   <c>PauseAfterManual</c>, then resumes.
/// - The transition follows the current value: after a restart or a crash it
///   converges on its own, because at each tick it compares the value actually
///   read with the phase's target.
/// </summary>
internal sealed class AutoBrightnessService : IDisposable
{
    private static readonly ILogger _log = Log.ForContext<AutoBrightnessService>();

    private readonly AgentSettings _settings;
    /// <summary>
    /// Dispose cancels this token, which ends the periodic wait and is passed into monitor
    /// discovery.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();
    private readonly object _sync = new();

    // Last value set by the Agent for each monitor (to detect manual interventions).
    private readonly Dictionary<string, int> _lastSet = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// MinValue means not paused. A detected manual change sets it to now plus PauseAfterManual,
    /// and every tick before that instant returns without touching hardware.
    /// </summary>
    private DateTime _pausedUntilUtc = DateTime.MinValue;

    public AutoBrightnessService(AgentSettings settings)
    {
        _settings = settings;
    }

    public void Start()
    {
        // Nothing awaits this task. TickAsync catches and logs its own failures, and LoopAsync
        // absorbs the cancellation that ends it.
        _ = LoopAsync(_cts.Token);
        _log.Information(
            "AutoBrightness started: -{Reduction}% at night, step {Step}% every {Minutes} min, timezone {Tz}.",
            _settings.NightReductionPercent, _settings.TransitionStep,
            _settings.TransitionInterval.TotalMinutes, _settings.Timezone.Id);
    }

    /// <summary>
    /// Forgets the per-monitor baseline of what the Agent set last: the next tick
    /// re-reads the real value from the hardware.
    /// </summary>
    public void ResetBaseline()
    {
        // The lock is needed because a tick may be reading or writing _lastSet at the same moment.
        // With the baseline cleared, the next tick has no expected value, so it cannot detect an
        // override; it writes a step and records a new baseline.
        lock (_sync)
        {
            _lastSet.Clear();
        }
    }

    private async Task LoopAsync(CancellationToken ct)
    {
        // The period is taken once from settings when the loop starts.
        using var timer = new PeriodicTimer(_settings.TransitionInterval);
        try
        {
            // The first tick runs immediately, not one interval after Start.
            await TickAsync(ct).ConfigureAwait(false);
            while (await timer.WaitForNextTickAsync(ct).ConfigureAwait(false))
            {
                await TickAsync(ct).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
            // Service stop.
        }
    }

    private async Task TickAsync(CancellationToken ct)
    {
        try
        {
            if (DateTime.UtcNow < _pausedUntilUtc)
            {
                _log.Debug("AutoBrightness paused for {Minutes:F0} more minute(s).",
                    (_pausedUntilUtc - DateTime.UtcNow).TotalMinutes);
                return;
            }

            // Day or night is decided once per tick and applies to every monitor.
            bool night = SolarClock.IsNight(DateTime.UtcNow, _settings.Timezone);
            var monitors = await new MonitorDiscovery().DiscoverAsync(cancellationToken: ct).ConfigureAwait(false);
            // The INI is reread on every tick, so whitelist and profile edits take effect without
            // a restart, while AgentSettings values stay fixed.
            var ini = IniStore.Read(MivoTecPaths.IniFile);

            for (int i = 0; i < monitors.Count; i++)
            {
                var mon = monitors[i];
                if (!ProfileResolver.IsWhitelisted(ini, mon.Name))
                {
                    continue;
                }
                var profile = ProfileResolver.Resolve(ini, mon, i);
                if (profile.BrightnessIsAuto || profile.Brightness is not int day)
                {
                    continue;  // in AUTO mode nothing to do (not our responsibility), or no target
                }

                // The night level is rounded to the nearest integer, with halves going to the even
                // neighbor. For example, day 80 with a 25% reduction gives 60. Day 2 gives 1.5,
                // which rounds to 2 and equals day, so that monitor is skipped.
                int nightLevel = (int)Math.Round(day * (100 - _settings.NightReductionPercent) / 100.0);
                if (nightLevel >= day)
                {
                    continue;  // nothing to reduce (e.g.: day already at 0, or 0% reduction configured)
                }

                // Current reading (VCP 0x10, brightness).
                if (!DdcChannel.TryRead(mon.Ddc, 0x10, out var vcp))
                {
                    _log.Debug("AutoBrightness: cannot read brightness of {Name}.", mon.Name);
                    continue;
                }
                int current = vcp.Percent;

                int target = night ? nightLevel : day;
                // This key indexes _lastSet case-insensitively; the DDC handle's text is used only
                // when the monitor has no device key.
                string key = mon.DeviceKey ?? mon.Ddc.ToString();

                // Manual override: the value differs from what the Agent set, beyond the deadband.
                lock (_sync)
                {
                    // No entry means no baseline yet (first tick, or after a reset), so no
                    // override check is made. Example: the Agent set 60, the monitor now reads 70
                    // and the deadband is 5; the difference of 10 starts the pause. The whole tick
                    // returns, leaving later monitors untouched, and the cleared map means the
                    // first tick after the pause cannot trigger again.
                    if (_lastSet.TryGetValue(key, out int expected) &&
                        Math.Abs(current - expected) > _settings.Deadband)
                    {
                        _pausedUntilUtc = DateTime.UtcNow + _settings.PauseAfterManual;
                        _lastSet.Clear();
                        _log.Information(
                            "AutoBrightness: manual change on {Name} ({Current}%, expected {Expected}%); paused for {Minutes} min.",
                            mon.Name, current, expected, _settings.PauseAfterManual.TotalMinutes);
                        return;
                    }
                }

                int delta = target - current;
                if (delta == 0)
                {
                    continue;  // already where it should be
                }

                // The step is clamped to the target, so it never overshoots. Current 80, target
                // 60, step 2 gives 78; current 61 gives max(59, 60) = 60.
                int next = delta > 0
                    ? Math.Min(current + _settings.TransitionStep, target)
                    : Math.Max(current - _settings.TransitionStep, target);

                // The baseline is recorded only after a successful write, so a failed write leaves
                // the previous expected value in place.
                if (DdcChannel.TryWritePercent(mon.Ddc, 0x10, next))
                {
                    lock (_sync)
                    {
                        _lastSet[key] = next;
                    }
                    _log.Information(
                        "AutoBrightness: {Name} {Current}% -> {Next}% (target {Target}%, day {Day}%, night {Night}%).",
                        mon.Name, current, next, target, day, nightLevel);
                }
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Any failure other than cancellation is logged and the loop continues with the next
            // tick; cancellation passes through to LoopAsync.
            _log.Warning(ex, "AutoBrightness tick failed.");
        }
    }

    public void Dispose()
    {
        // Cancelling wakes WaitForNextTickAsync with OperationCanceledException, which LoopAsync
        // absorbs to end the loop.
        _cts.Cancel();
        _cts.Dispose();
    }
}
