/*
 * Kept out of the build (README): IsLayoutAppliedByXYOnly of MainWindow.ThemeAndLayout.cs. Its only
 * callers were the decompiled closures in MainWindow.Closing.other.cs, and it reads
 * the topology through DisplayConfigInterop.GetActiveTopology, which no file holds.
 */
namespace MivoTec;

public partial class MainWindow : Window
{
    // Returns true if current topology already matches 'desired' by X/Y set (order-agnostic)
    private bool IsLayoutAppliedByXYOnly(List<(string Name, int X, int Y)> desired, int eps = 6)
    {
        // Display names are ignored and only positions are compared. Each current position can
        // satisfy one desired entry only. For example, two desired entries at (0,0) need two
        // screens at (0,0). Fewer active displays than desired entries returns false.
        var topo = DisplayConfigInterop.GetActiveTopology(false);
        if (topo == null || topo.Count < desired.Count) return false;

        // Work on a mutable copy of current (X,Y) positions
        var remaining = topo.Select(m => (X: m.X, Y: m.Y)).ToList();

        foreach (var (_, dx, dy) in desired)
        {
            // Find a current position with (nearly) same X/Y
            bool IsXYMatch((int X, int Y) p) =>
                NearlyEqual(p.X, dx, eps) && NearlyEqual(p.Y, dy, eps);

            int idx = remaining.FindIndex(IsXYMatch);
            if (idx < 0)
                return false; // no unmatched current position matches this desired XY

            // Consume that current position so XY is unique (no duplicates)
            remaining.RemoveAt(idx);
        }

        // All desired XY satisfied by some distinct current XY
        return true;
    }
}
