/*
 * Reads the active Windows display paths through the DisplayConfig and User32 interop wrappers,
 * and changes the arrangement through those same calls. Every query starts fresh from TryQuery or
 * EnumDisplaySettings, so no topology state is held between calls. GetSources is the central view
 * of the displays: IsCloneActive, TryGetSourceForDevicePath and the topology signature all rebuild
 * it each time they are called. Changes go out in one of three ways: SetDisplayConfig for the
 * clone-to-extend switch and the primary display, staged ChangeDisplaySettingsEx calls for
 * positions and modes, and DisplayConfigSetDeviceInfo for scaling. Because Windows reconfigures
 * asynchronously, the async methods poll the topology until it settles instead of trusting the
 * return codes.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using MivoTec.Core.Hardware.Native;
using Serilog;

namespace MivoTec.Core.Hardware;

/// <summary>
/// Reads the current Windows display topology and applies changes to it:
/// clone -> extend, the primary display, each display's position, resolution and scaling.
/// </summary>
/// <remarks>
/// All public methods are safe to call from any thread; none keep state between calls.
/// </remarks>
public static class DisplayTopology
{
    /// <summary>
    /// One logger shared by every method, tagged with this class as its source context so its
    /// entries can be filtered.
    /// </summary>
    private static readonly Serilog.ILogger _log = Log.ForContext(typeof(DisplayTopology));

    /// <summary>
    /// The currently active display sources (adapter+source pairs), one entry per
    /// physical/duplicated screen. Empty list when the topology cannot be queried.
    /// </summary>
    public static IReadOnlyList<DisplaySource> GetSources()
    {
        // When the query fails or reports no active paths, callers get an empty list rather than
        // an exception.
        if (!TryQuery(out var paths, out var modes))
        {
            return Array.Empty<DisplaySource>();
        }

        // A source can back several paths — group by source id and keep
        // every target path so callers can find a monitor by its device interface path.
        var sources = new Dictionary<DisplaySourceId, (string GdiName, DisplayRect Bounds,
            List<string> TargetPaths, List<bool> Internals)>();

        // Each path is one source-to-target link, so a cloned source shows up on several paths and
        // collects several targets here.
        foreach (var path in paths)
        {
            // The tuple is copied out of the dictionary, but its lists are shared references, so
            // the additions further down update the stored entry without writing it back.
            var id = DisplaySourceId.From(path.sourceInfo);
            if (!sources.TryGetValue(id, out var entry))
            {
                // A source whose GDI name cannot be read is skipped for this path, including its
                // target. A later path of the same source tries the name again.
                var gdiName = GetSourceGdiName(path.sourceInfo);
                if (gdiName == null)
                {
                    continue;
                }

                // Bounds stay all-zero when the path has no valid source mode index, or when that
                // index points at a mode that is not a source mode.
                var bounds = new DisplayRect();
                var modeIndex = path.sourceInfo.modeInfoIdx;
                if (modeIndex != DisplayConfig.DISPLAYCONFIG_PATH_MODE_IDX_INVALID
                    && modeIndex < modes.Length
                    && modes[modeIndex].infoType == DisplayConfig.ModeInfoType.Source)
                {
                    var source = modes[modeIndex].info.sourceMode;
                    bounds = new DisplayRect(source.position.x, source.position.y,
                        (int)source.width, (int)source.height);
                }

                // The shell's own mode is taken as the authoritative resolution.
                var shell = User32.DEVMODE.Create();
                // Only the width and height are replaced, and only when the reported size is
                // positive; the position still comes from the source mode.
                if (User32.EnumDisplaySettings(gdiName, User32.ENUM_CURRENT_SETTINGS, ref shell)
                    && shell.dmPelsWidth > 0 && shell.dmPelsHeight > 0)
                {
                    bounds = bounds with { Width = shell.dmPelsWidth, Height = shell.dmPelsHeight };
                }

                entry = (gdiName, bounds, new List<string>(), new List<bool>());
                sources[id] = entry;
            }

            var targetPath = GetTargetDevicePath(path.targetInfo);
            if (!string.IsNullOrEmpty(targetPath))
            {
                entry.TargetPaths.Add(targetPath);
            }

            // One flag is kept per target path, so a clone of a laptop panel and an external
            // monitor counts as not internal.
            entry.Internals.Add(DisplayTarget.IsInternalTechnology(path.targetInfo.outputTechnology));
        }

        // The result is ordered left to right, then top to bottom, by desktop origin. Signature
        // depends on this ordering being stable.
        return sources
            .Select(kv => new DisplaySource(
                kv.Key,
                kv.Value.GdiName,
                kv.Value.Bounds,
                kv.Value.TargetPaths,
                kv.Value.Internals.Count > 0 && kv.Value.Internals.All(i => i)))
            .OrderBy(s => s.Bounds.X)
            .ThenBy(s => s.Bounds.Y)
            .ToList();
    }

    /// <summary>True when any active source is a clone.</summary>
    public static bool IsCloneActive()
    {
        // Each call queries the whole topology again. ExtendAsync relies on this when it polls
        // this method.
        return GetSources().Any(s => s.IsClone);
    }

    /// <summary>The current mode of one display.</summary>
    public static bool TryGetMode(string gdiDeviceName, out DisplayMode mode)
    {
        // On failure the caller receives the default DisplayMode along with false.
        mode = default;
        var dev = User32.DEVMODE.Create();
        if (!User32.EnumDisplaySettings(gdiDeviceName, User32.ENUM_CURRENT_SETTINGS, ref dev))
        {
            return false;
        }

        // The orientation is clamped into 0..3, so an unexpected driver value cannot produce an
        // undefined enum member.
        mode = new DisplayMode(
            dev.dmPelsWidth, dev.dmPelsHeight, dev.dmDisplayFrequency,
            dev.dmPositionX, dev.dmPositionY,
            (DisplayOrientation)Math.Clamp(dev.dmDisplayOrientation, 0, 3));
        return true;
    }

    /// <summary>
    /// The 32-bit resolutions and refresh rates a display's driver reports as usable,
    /// de-duplicated (long side first) and ordered from the largest area down.
    /// </summary>
    /// <remarks>
    /// Loops until the native call reports no further modes.
    /// </remarks>
    public static IReadOnlyList<SupportedMode> GetSupportedModes(string gdiDeviceName)
    {
        // Width is stored as the long side, so 1920x1080 and 1080x1920 collapse to one entry. The
        // de-duplication relies on SupportedMode's equality.
        var modes = new HashSet<SupportedMode>();
        try
        {
            // The mode index keeps increasing until EnumDisplaySettings returns false, which is
            // the only normal way out of the loop.
            for (int i = 0; ; i++)
            {
                var dev = User32.DEVMODE.Create();
                if (!User32.EnumDisplaySettings(gdiDeviceName, i, ref dev))
                {
                    break;
                }

                // Modes under 32 bits per pixel, modes with an empty size, and refresh values of 0
                // or 1 are dropped.
                if (dev.dmBitsPerPel < 32 || dev.dmPelsWidth <= 0 || dev.dmPelsHeight <= 0
                    || dev.dmDisplayFrequency <= 1)
                {
                    continue;
                }

                modes.Add(new SupportedMode(
                    Math.Max(dev.dmPelsWidth, dev.dmPelsHeight),
                    Math.Min(dev.dmPelsWidth, dev.dmPelsHeight),
                    dev.dmDisplayFrequency));
            }
        }
        catch (Exception e)
        {
            // An exception is logged, and any modes already collected are still sorted and
            // returned.
            _log.Warning(e, "Enumerating modes of {Display} failed.", gdiDeviceName);
        }

        // For example, 2560x1440@60 sorts before 1920x1080@144, and 1920x1080@144 sorts before
        // 1920x1080@60.
        return modes
            .OrderByDescending(m => (long)m.Width * m.Height)
            .ThenByDescending(m => m.Width)
            .ThenByDescending(m => m.RefreshRate)
            .ToList();
    }

    /// <summary>
    /// Switches clone mode to extend. Returns <see cref="ChangeResult.Unchanged"/> when
    /// no clone is active.
    /// </summary>
    /// <remarks>
    /// <c>SetDisplayConfig(TOPOLOGY_EXTEND)</c> returns as soon as the request is accepted,
    /// before the displays physically split, so success is judged from the topology itself
    /// within the given timeout. <c>DisplaySwitch.exe /extend</c> is the fallback.
    /// </remarks>
    public static async Task<ChangeResult> ExtendAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default)
    {
        // A topology that cannot be queried has no sources and therefore no clone, so it also
        // returns Unchanged.
        if (!IsCloneActive())
        {
            return ChangeResult.Unchanged;
        }

        var effectiveTimeout = timeout ?? TimeSpan.FromSeconds(8);
        // Null arrays together with SDC_TOPOLOGY_EXTEND ask Windows to pick the extend layout
        // itself, without a supplied path list.
        var rc = DisplayConfig.SetDisplayConfig(
            0, null, 0, null, DisplayConfig.SDC_APPLY | DisplayConfig.SDC_TOPOLOGY_EXTEND);

        if (rc == 0)
        {
            _log.Information("Extend: SetDisplayConfig(TOPOLOGY_EXTEND) accepted.");
        }
        else
        {
            _log.Warning("Extend: SetDisplayConfig(TOPOLOGY_EXTEND) returned {Rc}; falling back to DisplaySwitch.exe.", rc);
            // Starting DisplaySwitch only proves that the process launched. The result is still
            // judged by the polling below.
            if (!TryStartDisplaySwitchExtend())
            {
                return ChangeResult.Failed;
            }
        }

        // The condition is checked every 250 ms. If the token is cancelled, Task.Delay throws and
        // the method ends with an exception instead of a ChangeResult.
        var cloneCleared = await WaitUntilAsync(
            () => !IsCloneActive(), effectiveTimeout, cancellationToken).ConfigureAwait(false);
        // The wait for a settled topology always runs, even when the clone did not clear, and its
        // result is not used. It only delays the return until the layout stops moving.
        await WaitForStableAsync(TimeSpan.FromSeconds(4), cancellationToken: cancellationToken).ConfigureAwait(false);

        // Judge success on the clone actually being gone.
        _log.Information("Extend: clone cleared={Cleared}", cloneCleared);
        return cloneCleared ? ChangeResult.Applied : ChangeResult.Failed;
    }

    /// <summary>
    /// Makes <paramref name="gdiDeviceName"/> the primary display: every source is shifted
    /// by the same delta so that this display ends up at 0,0 (Windows' primary monitor is
    /// always at 0,0).
    /// </summary>
    public static ChangeResult SetPrimary(string gdiDeviceName)
    {
        // The query is made fresh here because the paths and modes arrays are edited and then sent
        // back whole through SetDisplayConfig.
        if (!TryQuery(out var paths, out var modes))
        {
            return ChangeResult.Failed;
        }

        int? targetModeIndex = null;
        // The first path whose source mode belongs to the requested GDI name wins. Matching
        // ignores case.
        foreach (var path in paths)
        {
            var idx = path.sourceInfo.modeInfoIdx;
            if (idx != DisplayConfig.DISPLAYCONFIG_PATH_MODE_IDX_INVALID
                && idx < modes.Length
                && modes[idx].infoType == DisplayConfig.ModeInfoType.Source
                && string.Equals(GetSourceGdiName(path.sourceInfo), gdiDeviceName, StringComparison.OrdinalIgnoreCase))
            {
                targetModeIndex = (int)idx;
                break;
            }
        }

        if (targetModeIndex == null)
        {
            _log.Warning("SetPrimary: {Display} is not an active source.", gdiDeviceName);
            return ChangeResult.Failed;
        }

        // The display's current origin becomes the shift. For example, with the target at (1920,0)
        // and another screen at (0,0), they become (0,0) and (-1920,0).
        var delta = modes[targetModeIndex.Value].info.sourceMode.position;
        if (delta.x == 0 && delta.y == 0)
        {
            _log.Information("SetPrimary: {Display} is already primary.", gdiDeviceName);
            return ChangeResult.Unchanged;
        }

        // Only source modes carry desktop positions, so target modes are left as they are.
        for (var i = 0; i < modes.Length; i++)
        {
            if (modes[i].infoType != DisplayConfig.ModeInfoType.Source)
            {
                continue;
            }

            // The mode is a struct, so it is copied, shifted, and written back into the array.
            // Changing only the local copy would send the old positions.
            var source = modes[i].info.sourceMode;
            source.position.x -= delta.x;
            source.position.y -= delta.y;
            modes[i].info.sourceMode = source;
        }

        // The edited arrays are applied as given, without optimisation, and also saved to the
        // display database.
        var rc = DisplayConfig.SetDisplayConfig(
            (uint)paths.Length, paths, (uint)modes.Length, modes,
            DisplayConfig.SDC_APPLY | DisplayConfig.SDC_USE_SUPPLIED_DISPLAY_CONFIG
            | DisplayConfig.SDC_NO_OPTIMIZATION
            | DisplayConfig.SDC_SAVE_TO_DATABASE | DisplayConfig.SDC_ALLOW_CHANGES);
        _log.Information("SetPrimary: {Display} -> SetDisplayConfig result {Rc}", gdiDeviceName, rc);

        if (rc != 0)
        {
            return ChangeResult.Failed;
        }

        return ChangeResult.Applied;
    }

    /// <summary>
    /// Moves display origins. All positions are staged with one batched
    /// <c>CDS_NORESET</c> pass and applied with a single commit — exactly one user-visible
    /// topology change.
    /// </summary>
    public static ChangeResult SetPositions(IReadOnlyList<DisplayPosition> positions)
    {
        // All current modes are read before anything is staged. One unreadable display fails the
        // whole call, and in that case nothing has been written yet.
        var staged = new List<(DisplayPosition Position, User32.DEVMODE Dev)>();
        foreach (var position in positions)
        {
            var dev = User32.DEVMODE.Create();
            if (!User32.EnumDisplaySettings(position.GdiDeviceName, User32.ENUM_CURRENT_SETTINGS, ref dev))
            {
                _log.Warning("SetPositions: cannot read current mode of {Display}.", position.GdiDeviceName);
                return ChangeResult.Failed;
            }

            // Displays already at their requested origin are left out. Only an all-matching
            // request returns Unchanged.
            if (dev.dmPositionX != position.X || dev.dmPositionY != position.Y)
            {
                staged.Add((position, dev));
            }
        }

        if (staged.Count == 0)
        {
            return ChangeResult.Unchanged;
        }

        foreach (var item in staged)
        {
            var dev = item.Dev;
            // Only DM_POSITION is set in dmFields, so the driver ignores the size, frequency and
            // orientation that were read with the mode.
            dev.dmFields = User32.DM_POSITION;
            dev.dmPositionX = item.Position.X;
            dev.dmPositionY = item.Position.Y;

            // CDS_NORESET writes each position to the registry without applying it. The displays
            // do not move until the commit below.
            var rc = User32.ChangeDisplaySettingsEx(
                item.Position.GdiDeviceName, ref dev, IntPtr.Zero,
                User32.CDS_UPDATEREGISTRY | User32.CDS_NORESET, IntPtr.Zero);
            _log.Information(
                "SetPositions: stage {Display} -> ({X},{Y}) result {Rc}",
                item.Position.GdiDeviceName, item.Position.X, item.Position.Y, rc);

            if (rc != User32.DISP_CHANGE_SUCCESSFUL)
            {
                // A staging failure returns before the commit, so none of the staged positions are
                // applied in this call.
                return ChangeResult.Failed;
            }
        }

        // A null device name with CDS_RESET applies all the staged registry settings at once.
        var commit = User32.ChangeDisplaySettingsEx(null, IntPtr.Zero, IntPtr.Zero, User32.CDS_RESET, IntPtr.Zero);
        _log.Information("SetPositions: commit result {Rc}", commit);

        if (commit != User32.DISP_CHANGE_SUCCESSFUL)
        {
            return ChangeResult.Failed;
        }

        return ChangeResult.Applied;
    }

    /// <summary>
    /// Changes resolution, refresh rate and orientation. Unset values keep their current
    /// setting. Applied immediately and persisted with CDS_UPDATEREGISTRY.
    /// </summary>
    public static ChangeResult SetMode(string gdiDeviceName,
        int? width, int? height, int? refreshRate, DisplayOrientation? orientation = null)
    {
        // Width and height only count when both are given. A lone width or height is ignored and
        // the current size is kept.
        var wantSize = width.HasValue && height.HasValue;
        if (!wantSize && refreshRate == null && orientation == null)
        {
            return ChangeResult.Unchanged;
        }

        var dev = User32.DEVMODE.Create();
        if (!User32.EnumDisplaySettings(gdiDeviceName, User32.ENUM_CURRENT_SETTINGS, ref dev))
        {
            _log.Warning("SetMode: cannot read current mode of {Display}.", gdiDeviceName);
            return ChangeResult.Failed;
        }

        // The orientation value is clamped here the same way as in TryGetMode.
        var currentOrientation = (DisplayOrientation)Math.Clamp(dev.dmDisplayOrientation, 0, 3);
        var targetOrientation = orientation ?? currentOrientation;

        // The size may be given in either order; the driver expects it in the axes of
        // the target orientation (portrait: the short side is the width).
        var portrait = targetOrientation is DisplayOrientation.Portrait or DisplayOrientation.PortraitFlipped;
        // Without a requested size, the current size is re-axed. For example, 1920x1080 rotated to
        // portrait is requested as 1080x1920.
        int longSide, shortSide;
        if (wantSize)
        {
            // For example, 1080 by 1920 with a landscape target gives longSide 1920 and shortSide
            // 1080, so the request becomes 1920x1080.
            longSide = Math.Max(width!.Value, height!.Value);
            shortSide = Math.Min(width!.Value, height!.Value);
        }
        else
        {
            longSide = Math.Max(dev.dmPelsWidth, dev.dmPelsHeight);
            shortSide = Math.Min(dev.dmPelsWidth, dev.dmPelsHeight);
        }

        var reqW = portrait ? shortSide : longSide;
        var reqH = portrait ? longSide : shortSide;

        // Only fields that really change are flagged, so an identical request ends as Unchanged
        // without calling the driver.
        var fields = 0;
        if (dev.dmPelsWidth != reqW || dev.dmPelsHeight != reqH)
        {
            _log.Information(
                "SetMode: {Display} size {CW}x{CH} -> {W}x{H}",
                gdiDeviceName, dev.dmPelsWidth, dev.dmPelsHeight, reqW, reqH);
            dev.dmPelsWidth = reqW;
            dev.dmPelsHeight = reqH;
            fields |= User32.DM_PELSWIDTH | User32.DM_PELSHEIGHT;
        }

        if (targetOrientation != currentOrientation)
        {
            _log.Information(
                "SetMode: {Display} orientation {Current} -> {Target}",
                gdiDeviceName, currentOrientation, targetOrientation);
            dev.dmDisplayOrientation = (int)targetOrientation;
            fields |= User32.DM_DISPLAYORIENTATION;
        }

        // A refresh rate is applied only when given and different. It is not checked against
        // GetSupportedModes here, so the driver decides.
        if (refreshRate is { } hz && dev.dmDisplayFrequency != hz)
        {
            _log.Information("SetMode: {Display} refresh {Current}Hz -> {Hz}Hz", gdiDeviceName, dev.dmDisplayFrequency, hz);
            dev.dmDisplayFrequency = hz;
            fields |= User32.DM_DISPLAYFREQUENCY;
        }

        if (fields == 0)
        {
            return ChangeResult.Unchanged;
        }

        // The unflagged members of the DEVMODE keep their current values but are ignored by the
        // driver.
        dev.dmFields = fields;

        var rc = User32.ChangeDisplaySettingsEx(
            gdiDeviceName, ref dev, IntPtr.Zero,
            User32.CDS_UPDATEREGISTRY | User32.CDS_NORESET, IntPtr.Zero);

        // Commit the staged change.
        if (rc == User32.DISP_CHANGE_SUCCESSFUL)
        {
            // The second call, with a null device name and no flags, applies the settings staged
            // in the registry by the first call.
            rc = User32.ChangeDisplaySettingsEx(null, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero);
        }

        _log.Information("SetMode: {Display} result {Rc}", gdiDeviceName, rc);
        return rc == User32.DISP_CHANGE_SUCCESSFUL ? ChangeResult.Applied : ChangeResult.Failed;
    }

    /// <summary>
    /// The Windows display-scaling steps, in the order Windows' own control panel
    /// offers them (Settings -> System -> Display -> Scale). The driver reports scaling
    /// as a step index relative to the display's recommended step, not the percentage itself.
    /// </summary>
    public static IReadOnlyList<int> ScalingSteps { get; } = new[] { 100, 125, 150, 175, 200, 225, 250, 300, 350, 400, 450, 500 };

    /// <summary>
    /// Only exact table entries count, so 110 or 130 are rejected.
    /// </summary>
    public static bool IsValidScalingPercent(int percent) => IndexOfStep(percent) >= 0;

    /// <summary>
    /// The display's current scaling as a percentage, or false when the display cannot
    /// be found or the driver does not support the query.
    /// </summary>
    public static bool TryGetScaling(string monitorDevicePath, out int percent)
    {
        // percent stays 0 whenever the method returns false.
        percent = 0;
        if (!TryGetSourceForDevicePath(monitorDevicePath, out var source)
            || !TryGetDpiScale(source, out var min, out var cur, out var max))
        {
            return false;
        }

        // The driver's minimum is the negative of the recommended step's table index. For example,
        // min -2 and cur 1 give index 3, which is 175%.
        var index = -min + cur;
        if (index < 0 || index >= ScalingSteps.Count)
        {
            // An index outside the table means the driver reports a range wider than the known
            // steps, and no percentage can be given.
            _log.Warning("Scaling: step index {Index} out of range for {Path}.", index, monitorDevicePath);
            return false;
        }

        percent = ScalingSteps[index];
        return true;
    }

    /// <summary>
    /// Sets a display's scaling to <paramref name="percent"/>. Fails for any value that
    /// is not a valid Windows step.
    /// </summary>
    public static ChangeResult SetScaling(string monitorDevicePath, int percent)
    {
        // The table index of the requested percentage, or -1 when it is not a step.
        var target = IndexOfStep(percent);
        if (target < 0)
        {
            _log.Warning("Scaling: {Percent}% is not a valid Windows scaling step.", percent);
            return ChangeResult.Failed;
        }

        if (!TryGetSourceForDevicePath(monitorDevicePath, out var source))
        {
            _log.Warning("Scaling: no active source for {Path}.", monitorDevicePath);
            return ChangeResult.Failed;
        }

        if (!TryGetDpiScale(source, out var minRel, out var curRel, out _))
        {
            _log.Warning("Scaling: cannot read current scale for {Path}.", monitorDevicePath);
            return ChangeResult.Failed;
        }

        // The driver takes the step relative to its recommended one, which sits at table
        // index -minRel.
        var rel = target - -minRel;
        // A step equal to the current one returns Unchanged without a call. The requested step is
        // not checked against the driver's maximum here.
        if (rel == curRel)
        {
            return ChangeResult.Unchanged;
        }

        // The header type and size tell the driver which structure it is reading. The adapter and
        // source id pick the display.
        var set = new DisplayConfig.SOURCE_DPI_SCALE_SET
        {
            header = new DisplayConfig.DEVICE_INFO_HEADER_DPI
            {
                type = DisplayConfig.DeviceInfoType.DpiSet,
                size = (uint)Marshal.SizeOf<DisplayConfig.SOURCE_DPI_SCALE_SET>(),
                adapterId = source.Adapter,
                id = source.SourceId
            },
            scaleRel = rel
        };
        var rc = DisplayConfig.DisplayConfigSetDeviceInfo(ref set);

        _log.Information(
            "Scaling: {Path} -> {Percent}% (scaleRel={Rel}) result {Rc}",
            monitorDevicePath, percent, rel, rc);
        // Only a zero return counts as Applied. Nothing here waits for the new scale to appear in
        // the topology.
        return rc == 0 ? ChangeResult.Applied : ChangeResult.Failed;
    }

    /// <summary>
    /// A linear search over twelve entries returns the first match or -1.
    /// </summary>
    private static int IndexOfStep(int percent)
    {
        for (var i = 0; i < ScalingSteps.Count; i++)
        {
            if (ScalingSteps[i] == percent)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// The scaling percentages a display's driver allows, plus the percentage in effect
    /// now and the recommended one.
    /// </summary>
    public static bool TryGetScalingOptions(string monitorDevicePath, out ScalingOptions options)
    {
        // When the method returns false, options holds an empty list and zeros.
        options = new ScalingOptions(Array.Empty<int>(), 0, 0);
        if (!TryGetSourceForDevicePath(monitorDevicePath, out var source)
            || !TryGetDpiScale(source, out var min, out var cur, out var max))
        {
            return false;
        }

        // All in index space, -min being the *recommended* step.
        // The ceiling is the top of the band as the driver reports it, capped to the table.
        var recommendedIndex = -min;
        // For example, min -2, cur 1 and max 4 give recommended index 2, current 3 and upper 6,
        // which offers 100..250%, with current 175% and recommended 150%.
        var currentIndex = recommendedIndex + cur;
        // The cap stops a driver maximum beyond the table from indexing past its end.
        var upperIndex = Math.Min(recommendedIndex + max, ScalingSteps.Count - 1);
        // A current or recommended step outside the offered band fails rather than reporting a
        // percentage that is not in the list.
        if (currentIndex < 0 || currentIndex > upperIndex || recommendedIndex < 0 || recommendedIndex > upperIndex)
        {
            return false;
        }

        options = new ScalingOptions(
            ScalingSteps.Take(upperIndex + 1).ToList(),
            ScalingSteps[currentIndex],
            ScalingSteps[recommendedIndex]);
        return true;
    }

    /// <summary>The driver's minimum/current/maximum relative scale step.</summary>
    private static bool TryGetDpiScale(DisplaySourceId source, out int minRel, out int curRel, out int maxRel)
    {
        // The minimum, current and maximum values are filled in by the driver on return.
        var get = new DisplayConfig.SOURCE_DPI_SCALE_GET
        {
            header = new DisplayConfig.DEVICE_INFO_HEADER_DPI
            {
                type = DisplayConfig.DeviceInfoType.DpiGet,
                size = (uint)Marshal.SizeOf<DisplayConfig.SOURCE_DPI_SCALE_GET>(),
                adapterId = source.Adapter,
                id = source.SourceId
            }
        };

        var rc = DisplayConfig.DisplayConfigGetDeviceInfo(ref get);
        // The out values are assigned even when the call fails, so callers read them only after a
        // true result.
        minRel = get.minScaleRel;
        curRel = get.curScaleRel;
        maxRel = get.maxScaleRel;
        return rc == 0;
    }

    private static bool TryGetSourceForDevicePath(string monitorDevicePath, out DisplaySourceId source)
    {
        source = default;
        // A blank path never matches, and in that case the topology is not queried.
        if (string.IsNullOrWhiteSpace(monitorDevicePath))
        {
            return false;
        }

        // Trailing NULs left over from fixed-size interop buffers are trimmed, and the match
        // ignores case.
        var needle = monitorDevicePath.TrimEnd('\0');
        // The topology is re-queried on every call, and the first source with a matching target
        // path wins.
        foreach (var candidate in GetSources())
        {
            if (candidate.TargetDevicePaths.Any(p => string.Equals(p, needle, StringComparison.OrdinalIgnoreCase)))
            {
                source = candidate.Id;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Waits until the display topology stops changing (same names, rectangles and
    /// target counts). Readiness is judged from the topology itself, because
    /// SetDisplayConfig and DisplaySwitch reconfigure asynchronously.
    /// </summary>
    /// <returns>True when a stable window was observed before the timeout.</returns>
    public static async Task<bool> WaitForStableAsync(
        TimeSpan timeout, TimeSpan? quietPeriod = null, CancellationToken cancellationToken = default)
    {
        // The topology counts as settled after it has stayed unchanged for this long. The default
        // is 750 ms.
        var quiet = quietPeriod ?? TimeSpan.FromMilliseconds(750);
        var pollInterval = TimeSpan.FromMilliseconds(200);

        var total = Stopwatch.StartNew();
        var last = Signature();
        // The quiet window starts from the first snapshot, so an unchanging topology returns after
        // the fourth poll, at about 800 ms.
        var stableSince = Stopwatch.StartNew();

        while (total.Elapsed < timeout)
        {
            // Cancellation throws from Task.Delay instead of returning false.
            await Task.Delay(pollInterval, cancellationToken).ConfigureAwait(false);

            var now = Signature();
            // Any difference restarts the quiet window. A layout that keeps changing runs until
            // the timeout.
            if (now != last)
            {
                last = now;
                stableSince.Restart();
                continue;
            }

            if (stableSince.Elapsed >= quiet)
            {
                return true;
            }
        }

        _log.Warning("Display topology did not settle within {Timeout} ms.", (int)timeout.TotalMilliseconds);
        return false;
    }

    private static string Signature()
    {
        // The snapshot combines each source's GDI name, the string form of its bounds, and its
        // target count, in GetSources order. A failed query produces an empty string.
        return string.Join("|", GetSources().Select(s => $"{s.GdiDeviceName}:{s.Bounds}:{s.TargetDevicePaths.Count}"));
    }

    /// <summary>
    /// Polls a condition until it holds or the timeout ends.
    /// </summary>
    private static async Task<bool> WaitUntilAsync(
        Func<bool> condition, TimeSpan timeout, CancellationToken cancellationToken)
    {
        var sw = Stopwatch.StartNew();
        while (sw.Elapsed < timeout)
        {
            if (condition())
            {
                return true;
            }

            await Task.Delay(250, cancellationToken).ConfigureAwait(false);
        }

        // A final check after the deadline still counts, so a change that lands during the last
        // delay is reported as true.
        return condition();
    }

    private static bool TryQuery(out DisplayConfig.PATH_INFO[] paths, out DisplayConfig.MODE_INFO[] modes)
    {
        // Empty arrays are set first so the out values are valid on every failure path.
        paths = Array.Empty<DisplayConfig.PATH_INFO>();
        modes = Array.Empty<DisplayConfig.MODE_INFO>();

        try
        {
            // Retry loop for ERROR_INSUFFICIENT_BUFFER (122): the topology can grow
            // between the size query and the data query on a busy system.
            for (var attempt = 0; attempt < 3; attempt++)
            {
                var rc = DisplayConfig.GetDisplayConfigBufferSizes(
                    DisplayConfig.QDC_ONLY_ACTIVE_PATHS, out var pathCount, out var modeCount);
                // Zero active paths is treated as failure, and GetSources turns that into an empty
                // list.
                if (rc != 0 || pathCount == 0)
                {
                    return false;
                }

                var p = new DisplayConfig.PATH_INFO[pathCount];
                var m = new DisplayConfig.MODE_INFO[modeCount];
                // The query can lower both counts, so they are passed by reference and read again
                // below.
                rc = DisplayConfig.QueryDisplayConfig(
                    DisplayConfig.QDC_ONLY_ACTIVE_PATHS, ref pathCount, p, ref modeCount, m, IntPtr.Zero);
                if (rc == 122) // ERROR_INSUFFICIENT_BUFFER
                {
                    continue;
                }

                if (rc != 0)
                {
                    _log.Debug("QueryDisplayConfig returned {Rc}.", rc);
                    return false;
                }

                // The arrays are trimmed to the counts the query returned, so unused slots are
                // never sent to SetDisplayConfig.
                paths = p.Take((int)pathCount).ToArray();
                modes = m.Take((int)modeCount).ToArray();
                return true;
            }
        }
        catch (Exception e)
        {
            // Any exception from the interop calls is logged and reported as false. Three
            // insufficient-buffer results in a row also end in false.
            _log.Warning(e, "QueryDisplayConfig failed.");
        }

        return false;
    }

    /// <summary>
    /// Returns null when the driver call fails or the name is blank, and callers treat that as an
    /// unusable source.
    /// </summary>
    private static string? GetSourceGdiName(DisplayConfig.PATH_SOURCE_INFO sourceInfo)
    {
        var name = new DisplayConfig.SOURCE_DEVICE_NAME
        {
            header = new DisplayConfig.DEVICE_INFO_HEADER
            {
                type = DisplayConfig.DeviceInfoType.GetSourceName,
                size = (uint)Marshal.SizeOf<DisplayConfig.SOURCE_DEVICE_NAME>(),
                adapterId = sourceInfo.adapterId,
                id = sourceInfo.id
            }
        };

        if (DisplayConfig.DisplayConfigGetDeviceInfo(ref name) != 0)
        {
            return null;
        }

        // Trailing NULs and whitespace are removed before the emptiness check.
        var gdi = (name.viewGdiDeviceName ?? "").TrimEnd('\0').Trim();
        return gdi.Length == 0 ? null : gdi;
    }

    private static string? GetTargetDevicePath(DisplayConfig.PATH_TARGET_INFO targetInfo)
    {
        var name = new DisplayConfig.TARGET_DEVICE_NAME
        {
            header = new DisplayConfig.DEVICE_INFO_HEADER
            {
                type = DisplayConfig.DeviceInfoType.GetTargetName,
                size = (uint)Marshal.SizeOf<DisplayConfig.TARGET_DEVICE_NAME>(),
                adapterId = targetInfo.adapterId,
                id = targetInfo.id
            }
        };

        // A failed call returns null. A successful call with a blank path returns an empty string,
        // and GetSources ignores both.
        if (DisplayConfig.DisplayConfigGetDeviceInfo(ref name) != 0)
        {
            return null;
        }

        return (name.monitorDevicePath ?? "").TrimEnd('\0').Trim();
    }

    private static bool TryStartDisplaySwitchExtend()
    {
        try
        {
            // Shell execution lets Windows resolve the executable by name.
            var psi = new ProcessStartInfo("DisplaySwitch.exe", "/extend")
            {
                UseShellExecute = true
            };
            // Only the Process handle is disposed here; the tool is not waited on and keeps
            // running.
            using var process = Process.Start(psi);
            return process != null;
        }
        catch (Exception e)
        {
            _log.Error(e, "Extend: failed to start DisplaySwitch.exe /extend.");
            return false;
        }
    }
}
