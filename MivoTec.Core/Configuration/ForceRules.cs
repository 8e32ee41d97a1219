/*
 * Loads the ForceLeft and ForceRight INI sections into two scoring rules and decides from them
 * whether two external monitors trade places. Each ForceRule turns its serials, names and
 * connection types into a score for one monitor identity, and a lower score is stronger. Decide
 * scores both monitors under both rules, finds each rule's winner and merges the two into one
 * decision. Rule loading and scoring share NormalizeConnection, so a listed token and a monitor's
 * reported connection meet under the same key.
 */
using IniParser.Model;
using Serilog;

namespace MivoTec.Core.Configuration;

/// <summary>
/// A monitor's stable identity, used to score a display surface against a ForceLeft or
/// ForceRight rule.
/// </summary>
/// <param name="Serial">Monitor serial number.</param>
/// <param name="Name">Friendly monitor name.</param>
/// <param name="Connection">Connection-type string of the monitor.</param>
public sealed record MonitorIdentity(string? Serial, string? Name, string? Connection);

/// <summary>
/// One placement rule (ForceLeft or ForceRight). The section lists serials (inline under
/// <c>Serial</c> or in files named by <c>SerialFile</c>), monitor names under <c>Name</c>
/// and connection types under <c>Connection</c>. A serial match scores best, then a name
/// match, then the connection's position in its list.
/// </summary>
public sealed class ForceRule
{
    // Score constants, negative so a serial or name match always beats a connection
    // match, whose ranks start at zero.
    private const int SerialScore = -2;
    private const int NameScore = -1;

    /// <summary>Sentinel score meaning "this rule has nothing to say about that monitor".</summary>
    public const int NoMatch = int.MaxValue;

    private readonly HashSet<string> _serials = new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> _names = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Maps a normalised connection key to its position in the Connection list, with 0 for the
    /// first listed.
    /// </summary>
    private readonly Dictionary<string, int> _connectionRank = new(StringComparer.OrdinalIgnoreCase);

    public bool IsEmpty => _serials.Count == 0 && _names.Count == 0 && _connectionRank.Count == 0;

    /// <summary>
    /// Scores the monitor against this rule. Lower is better; <see cref="NoMatch"/> (int.MaxValue) means the rule has
    /// nothing to say about this monitor.
    /// </summary>
    public int Score(MonitorIdentity monitor)
    {
        // The monitor's serial and name are trimmed before lookup, and the sets ignore case.
        // Checks run serial, then name, then connection, so a monitor that matches several lists
        // gets its best score; for example, a listed serial plus a listed HDMI connection gives
        // -2.
        if (!string.IsNullOrWhiteSpace(monitor.Serial) && _serials.Contains(monitor.Serial.Trim()))
            return SerialScore;
        if (!string.IsNullOrWhiteSpace(monitor.Name) && _names.Contains(monitor.Name.Trim()))
            return NameScore;
        // The monitor's connection is normalised the same way as the listed tokens in Load, so a
        // reported "DisplayPort" finds a "DP" entry.
        string connection = ForceRules.NormalizeConnection(monitor.Connection);
        if (connection.Length > 0 && _connectionRank.TryGetValue(connection, out int rank))
            return rank;
        return NoMatch;
    }

    internal static ForceRule Load(IniData ini, string sectionName, string iniFolder)
    {
        var rule = new ForceRule();

        // SerialFile references files whose contents list serial tokens, one per line.
        // Relative paths are looked up in the INI folder first, falling back to the
        // machine folder.
        foreach (string serial in ReadSerialFiles(IniValues.Get(ini, sectionName, "SerialFile"), iniFolder))
            rule._serials.Add(serial);

        // Inline serials go into the same set as the file serials, and duplicates collapse
        // regardless of case.
        foreach (string token in IniValues.SplitList(IniValues.Get(ini, sectionName, "Serial")))
            rule._serials.Add(token);

        foreach (string token in IniValues.SplitList(IniValues.Get(ini, sectionName, "Name")))
            rule._names.Add(token);

        // Connection tokens are ranked in their listed order; tokens that normalise to
        // the same connection family keep the first entry's rank.
        foreach (string token in IniValues.SplitList(IniValues.Get(ini, sectionName, "Connection")))
        {
            string key = ForceRules.NormalizeConnection(token);
            // The rank is the dictionary count at insertion time, so ranks run 0, 1, 2 with no
            // gaps. For example, "HDMI, DisplayPort, DP" gives HDMI rank 0 and DP rank 1, and the
            // second DP is dropped.
            if (key.Length > 0 && !rule._connectionRank.ContainsKey(key))
                rule._connectionRank[key] = rule._connectionRank.Count;
        }

        return rule;
    }

    /// <summary>Reads the tokens from every non-blank, non-comment line of each listed file.</summary>
    private static IEnumerable<string> ReadSerialFiles(string fileList, string iniFolder)
    {
        // This is an iterator, so each file is opened only when Load enumerates past it.
        foreach (string file in IniValues.SplitList(fileList))
        {
            string cleaned = file.Trim('"');
            if (!Path.IsPathRooted(cleaned))
            {
                string fromIni = Path.Combine(iniFolder, cleaned);
                string fromMachine = Path.Combine(MivoTecPaths.MachineFolder, cleaned);
                // A relative path uses the INI-folder copy when it exists and otherwise the
                // machine-folder path, even if that file is missing too. The existence check below
                // then skips it.
                cleaned = File.Exists(fromIni) ? fromIni : fromMachine;
            }

            string[] lines;
            // A missing or unreadable file is skipped, so one bad entry stops neither the other
            // files nor the rest of the rule from loading.
            try
            {
                if (!File.Exists(cleaned)) continue;
                lines = File.ReadAllLines(cleaned);
            }
            catch
            {
                continue;
            }

            foreach (string line in lines)
            {
                string cleanedLine = line.Trim();
                if (cleanedLine.Length == 0 || cleanedLine.StartsWith('#') || cleanedLine.StartsWith(';'))
                    continue;
                // One line may hold several tokens, split the same way as the inline Serial list.
                foreach (string token in IniValues.SplitList(cleanedLine))
                    yield return token;
            }
        }
    }
}

/// <summary>
/// Pair of left/right rules driving the Layout phase's swap decision. Each rule is independent so either,
/// both, or neither may be empty.
/// </summary>
public sealed class ForceRules
{
    private static readonly ILogger _log = Serilog.Log.ForContext<ForceRules>();

    public ForceRule Left { get; }
    public ForceRule Right { get; }

    /// <summary>True when both rules are empty. No swap is decided when this is true.</summary>
    public bool IsEmpty => Left.IsEmpty && Right.IsEmpty;

    private ForceRules(ForceRule left, ForceRule right)
    {
        Left = left;
        Right = right;
    }

    public static ForceRules Load(IniData ini, string? iniFolder = null)
    {
        // Without an explicit folder, relative SerialFile paths resolve against
        // MivoTecPaths.IniFolder.
        string folder = iniFolder ?? MivoTecPaths.IniFolder;
        return new ForceRules(
            ForceRule.Load(ini, "ForceLeft", folder),
            ForceRule.Load(ini, "ForceRight", folder));
    }

    /// <summary>
    /// Decides whether A should take the left slot, the right slot, or no swap at all for the given pair.
    /// When both rules pick the same monitor the lower score wins; equal scores keep the original order.
    /// </summary>
    public ForceDecision Decide(MonitorIdentity a, MonitorIdentity b)
    {
        // When no rules are configured, scoring and the score log are skipped entirely.
        if (IsEmpty) return ForceDecision.None;

        int aLeft = Left.Score(a);
        int bLeft = Left.Score(b);
        int aRight = Right.Score(a);
        int bRight = Right.Score(b);

        _log.Information(
            "ForceRules scores | LEFT A={AL} B={BL} | RIGHT A={AR} B={BR} | A[{ASerial}, {AName}, {AConn}] B[{BSerial}, {BName}, {BConn}]",
            aLeft, bLeft, aRight, bRight,
            a.Serial, a.Name, a.Connection,
            b.Serial, b.Name, b.Connection);

        // Each rule yields at most one winner. For example, if Left lists Connection "DP, HDMI", A
        // is on HDMI (rank 1) and B is on DP (rank 0), then B wins Left.
        char? leftWinner = Winner(aLeft, bLeft);
        char? rightWinner = Winner(aRight, bRight);

        if (leftWinner is null && rightWinner is null) return ForceDecision.None;

        // Both rules decided. Different monitors means they agree; the same monitor is a conflict
        // settled by the stronger (lower) score.
        if (leftWinner is not null && rightWinner is not null)
        {
            if (leftWinner != rightWinner)
                return (leftWinner == 'A') ? ForceDecision.ALeft : ForceDecision.BLeft;

            int leftScore = (leftWinner == 'A') ? aLeft : bLeft;
            int rightScore = (rightWinner == 'A') ? aRight : bRight;
            _log.Warning(
                "ForceRules conflict: monitor {Monitor} matches both LEFT ({LeftScore}) and RIGHT ({RightScore}).",
                leftWinner, leftScore, rightScore);

            // Conflict example: A matches Left by serial (-2) and Right by connection rank 0.
            // Since -2 is lower, A goes left. Had Right's score been lower, A would go right and B
            // left.
            if (leftScore < rightScore) return (leftWinner == 'A') ? ForceDecision.ALeft : ForceDecision.BLeft;
            if (rightScore < leftScore) return (rightWinner == 'A') ? ForceDecision.BLeft : ForceDecision.ALeft;

            // Both rules claim the same display with identical scores - keep the original order.
            return ForceDecision.None;
        }

        if (leftWinner is not null)
            return (leftWinner == 'A') ? ForceDecision.ALeft : ForceDecision.BLeft;

        // Only Right decided, so its winner goes right and the other monitor takes the left slot.
        return (rightWinner == 'A') ? ForceDecision.BLeft : ForceDecision.ALeft;
    }

    /// <summary>Returns 'A', 'B', or null when neither monitor beats the other under a given rule.</summary>
    private static char? Winner(int aScore, int bScore)
    {
        // Any real match scores below NoMatch, so a matching monitor beats one that does not
        // match. Two equal real scores give no winner.
        if (aScore == ForceRule.NoMatch && bScore == ForceRule.NoMatch) return null;
        if (aScore < bScore) return 'A';
        if (bScore < aScore) return 'B';
        return null;
    }

    /// <summary>
    /// Collapses connection tokens that name the same connector family down to one key, so for example
    /// "DisplayPort" and "DP" both become "DP".
    /// Empty / whitespace input normalises to an empty string, which the caller skips.
    /// </summary>
    public static string NormalizeConnection(string? token)
    {
        if (string.IsNullOrWhiteSpace(token)) return "";
        string cleaned = token.Trim();
        // "Unknown" counts as no connection, so it never matches a listed token and is never
        // ranked.
        if (cleaned.Equals("Unknown", StringComparison.OrdinalIgnoreCase)) return "";
        // Checks run in this order, so a token naming several families takes the first hit.
        // Anything containing USB-C becomes USB-C, and "Thunderbolt DisplayPort" becomes TBT.
        if (cleaned.Contains("USB-C", StringComparison.OrdinalIgnoreCase)) return "USB-C";
        if (cleaned.Contains("Thunderbolt", StringComparison.OrdinalIgnoreCase) ||
            cleaned.Equals("TBT", StringComparison.OrdinalIgnoreCase)) return "TBT";
        if (cleaned.Contains("DisplayPort", StringComparison.OrdinalIgnoreCase) ||
            cleaned.StartsWith("DP", StringComparison.OrdinalIgnoreCase)) return "DP";
        if (cleaned.Contains("HDMI", StringComparison.OrdinalIgnoreCase)) return "HDMI";
        // Any other token is only upper-cased, so "dvi" and "DVI" share one key.
        return cleaned.ToUpperInvariant();
    }
}
