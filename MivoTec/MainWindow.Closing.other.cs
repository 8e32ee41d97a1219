/*
 * Kept out of the build (README): closure classes of a compiled
 * version of the window, decompiled (their fields nb, mz, onProgress, reverseOneShot, current,
 * desired and primarySnap are declared nowhere). Nothing calls them. Their logic now lives in the
 * members the layout apply calls: GetScreensSnapshot, GetPrimarySnap and NoDisplaysToApply
 * (MainWindow.Closing.cs), the local functions AddTarget and AlignOffset of
 * CalculateLayoutByFormula, and the ForceLeft/ForceRight reverse in ApplyLayoutFromIniAsync.
 */
namespace MivoTec
{
    public partial class MainWindow : Window
    {
        private sealed partial class ax
        {
            /// <summary>
            /// The first item is an abort flag. When it is true, only the snapshot list is filled
            /// and every other item is left at its default.
            /// </summary>
            internal (bool, LayoutSettings, List<DispSnap>, DispSnap, DispSnap, DispSnap, DispSnap, List<(string, int, int)>) BuildDesiredLayout()
            {
                var ls = this.nb.mz.ReadLayoutFromIniAsync().GetAwaiter().GetResult();
                var snaps = this.nb.mz.SnapshotDisplays();

                var internalDisps = snaps.FirstOrDefault(s => !s.IsExternal);
                var internalCount = snaps.Count(s => !s.IsExternal);
                // Two or more displays counted as internal makes the internal/external split
                // unreliable, so no layout is built.
                if (internalCount > 1)
                {
                    _log.Warning("Multiple displays classified as internal ({Count}). Connector detection may have been unstable. Aborting layout apply.", internalCount);
                    return (true, default(LayoutSettings), snaps, default(DispSnap), default(DispSnap), default(DispSnap), default(DispSnap), default(List<(string, int, int)>));
                }
                // Externals are sorted left to right by X, then by Y, so ext0 is the leftmost.
                // Only the first two are used, and any further external is ignored.
                var externals = snaps.Where(s => s.IsExternal).OrderBy(s => s.X).ThenBy(s => s.Y).ToList();
                var ext0 = externals.ElementAtOrDefault(0);
                var ext1 = externals.ElementAtOrDefault(1);

                bool reverseByForce = false;
                try
                {
                    this.nb.onProgress?.Invoke("Startup.Step4b");
                    var parser = new FileIniDataParser();
                    var ini = parser.ReadFile(IniFile);
                    // Force rules are checked only when two externals exist.
                    if (ext0 != null && ext1 != null && this.nb.mz.ShouldReverseByForceRules(ini, ext0, ext1))
                    {
                        _log.Information("ForceLeft/ForceRight -> requesting one-shot reverse.");
                        reverseByForce = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure here leaves reverseByForce false, and the layout is still built.
                    _log.Warning(ex, "ForceLeft/ForceRight evaluation failed (ignored).");
                }

                // The one-shot reverse flag is set only for the calculation below and cleared
                // right after it.
                this.nb.mz._reverseExternalOneShot = this.reverseOneShot || reverseByForce;
                // The primary falls back from the flagged primary to the internal display, then
                // ext0, then ext1. It is null when no display was snapshotted.
                var primarySnap = snaps.FirstOrDefault(s => s.IsPrimary) ?? internalDisps ?? ext0 ?? ext1;

                this.nb.onProgress?.Invoke("Startup.Step4c");
                var desired = this.nb.mz.CalculateLayoutByFormula(ls, internalDisps, ext0, ext1, primarySnap);
                this.nb.mz._reverseExternalOneShot = false;
                return (false, ls, snaps, internalDisps, ext0, ext1, primarySnap, desired);
            }

            internal bool IsAtTarget((string, int, int) t)
            {
                var snap = this.current.FirstOrDefault(c => c.DisplayName == t.Item1);
                // A display that is not in the current list never counts as at its target. Each
                // axis allows 4 px of slack.
                return snap != null && MainWindow.Almost(snap.X, t.Item2, 4) && MainWindow.Almost(snap.Y, t.Item3, 4);
            }

            internal async Task<bool> ApplyDesiredLayoutAsync()
            {
                MainWindow.ApplyLayoutBatch(this.desired);
                // Lets the batch apply settle before displays are moved one by one.
                await Task.Delay(600);

                // The primary is never moved on its own. The others are moved in order of how
                // close their X is to 0.
                var ordered = this.desired
                      .Where(d => !string.Equals(d.Item1, primarySnap.DisplayName, StringComparison.OrdinalIgnoreCase))
                      .OrderBy(d => Math.Abs(d.Item2))
                      .ToList();

                foreach (var d in ordered)
                {
                    MainWindow.TryMoveDisplay(d.Item1, d.Item2, d.Item3);
                    await Task.Delay(120);
                }

                // The layout is checked before each of up to two batch reapplies, and checked once
                // more after the last. Each check allows 6 px of slack.
                for (int flush = 1; flush <= 2; flush++)
                {
                    if (this.nb.mz.IsLayoutAppliedByXYOnly(this.desired, 6))
                        return true;
                    await Task.Delay(500);

                    MainWindow.ApplyLayoutBatch(this.desired);
                    await Task.Delay(500);
                }

                return this.nb.mz.IsLayoutAppliedByXYOnly(this.desired, 6);
            }

            internal bool IsNotPrimary((string, int, int) d)
            {
                return !string.Equals(d.Item1, primarySnap.DisplayName, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class StatusTextContext
        {
            public MainWindow owner;
            public string message;

            internal void ApplyStatus()
            {
                this.owner.txtb_status.Text = this.owner._lang.TF("UI.StatusPrefix", this.message);
            }
        }

        private sealed class LayoutFormulaContext
        {
            public List<(string dev, int x, int y)> targets;
            public LayoutSettings ls;
            public DispSnap primary;

            internal void AddTarget(DispSnap s, int x, int y)
            {
                if (s != null)
                {
                    this.targets.Add((s.DisplayName, x, y));
                }
            }
            /// <summary>
            /// Example: refH 1080 and targetH 1440 give Center -180 and Bottom -360. Integer
            /// division truncates toward zero, and unknown modes act like Top.
            /// </summary>
            internal int AlignOffset(int refH, int targetH)
            {
                var delta = refH - targetH;
                return this.ls.VerticalAlign switch
                {
                    VerticalAlignMode.Top => 0,
                    VerticalAlignMode.Center => delta / 2,
                    VerticalAlignMode.Bottom => delta,
                    _ => 0
                };
            }
            internal bool IsNonPrimaryTarget((string, int, int) t)
            {
                // The name match here is case-sensitive, while IsNotPrimary ignores case.
                return this.primary != null && t.Item1 != null && t.Item1 != this.primary.DisplayName;
            }
        }
    }
}
