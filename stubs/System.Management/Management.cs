/*
 * Stand-in for the System.Management package (WMI) off Windows, with only the members MivoTec
 * calls. It answers WmiMonitorID, WmiMonitorConnectionParams (namespace root\wmi) and
 * Win32_ComputerSystemProduct (root\cimv2) from the displays file that the MIVOTEC_DISPLAYS
 * environment variable names, the same file the native display host stand-in (stubs/native)
 * simulates: one [section] with a Gdi key per monitor, and [Machine] UUID.
 */
using System.Collections;
using System.Text.RegularExpressions;

namespace System.Management;

public class ManagementScope
{
    public ManagementScope(string path) => Path = path;

    internal string Path { get; }

    /// <summary>Only the two namespaces the queries use exist here.</summary>
    public void Connect()
    {
        if (!Path.EndsWith(@"root\wmi", StringComparison.OrdinalIgnoreCase)
            && !Path.EndsWith(@"root\cimv2", StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException($"Invalid namespace {Path}");
    }
}

public class ObjectQuery
{
    public ObjectQuery(string queryString) => QueryString = queryString;

    public string QueryString { get; }
}

public class EnumerationOptions
{
    public TimeSpan Timeout { get; set; } = TimeSpan.MaxValue;
    public bool ReturnImmediately { get; set; } = true;
}

public class ManagementObjectSearcher : IDisposable
{
    private readonly ManagementScope _scope;
    private readonly ObjectQuery _query;

    public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query, EnumerationOptions options)
        => (_scope, _query) = (scope, query);

    public ManagementObjectSearcher(string scope, string queryString)
        : this(new ManagementScope(scope), new ObjectQuery(queryString), new EnumerationOptions()) { }

    public ManagementObjectSearcher(string queryString) : this(@"root\cimv2", queryString) { }

    /// <summary>Every instance of the queried class (the select list and any WHERE are not applied).</summary>
    public ManagementObjectCollection Get()
    {
        _scope.Connect();
        var cls = Regex.Match(_query.QueryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        var wmi = _scope.Path.EndsWith(@"root\wmi", StringComparison.OrdinalIgnoreCase);
        var ini = DisplaysFile.Read();
        var monitors = ini.Where(s => s.Value.ContainsKey("Gdi")).Select(s => s.Value).ToList();
        IEnumerable<Dictionary<string, object?>> rows = (wmi, cls.ToLowerInvariant()) switch
        {
            (true, "wmimonitorid") => monitors.Select(m => new Dictionary<string, object?>
            {
                ["InstanceName"] = InstanceName(m),
                ["SerialNumberID"] = CodeUnits(m.GetValueOrDefault("Serial"), 16),
                ["UserFriendlyName"] = CodeUnits(m.GetValueOrDefault("Model") ?? m.GetValueOrDefault("Name"), 13),
                ["Active"] = true
            }),
            (true, "wmimonitorconnectionparams") => monitors.Select(m => new Dictionary<string, object?>
            {
                ["InstanceName"] = InstanceName(m),
                ["VideoOutputTechnology"] = Technology(m.GetValueOrDefault("Connector")),
                ["Active"] = true
            }),
            (false, "win32_computersystemproduct") => new[]
            {
                new Dictionary<string, object?> { ["UUID"] = ini.GetValueOrDefault("Machine")?.GetValueOrDefault("UUID") }
            },
            _ => throw new InvalidOperationException($"Invalid class {cls}")
        };
        return new ManagementObjectCollection(rows.Select(r => new ManagementObject(r)).ToList());
    }

    public void Dispose() { }

    /// <summary>DISPLAY\PNPID\instance_0, from the device interface path \\?\DISPLAY#PNPID#instance#{guid}.</summary>
    private static string InstanceName(Dictionary<string, string> monitor)
    {
        var path = monitor.GetValueOrDefault("DevicePath") ?? "";
        if (path.StartsWith(@"\\?\", StringComparison.Ordinal)) path = path[4..];
        var guid = path.IndexOf("#{", StringComparison.Ordinal);
        return (guid >= 0 ? path[..guid] : path).Replace('#', '\\') + "_0";
    }

    /// <summary>WMI's EDID strings: a fixed-length array of UTF-16 code units, zero padded.</summary>
    private static ushort[] CodeUnits(string? text, int length)
    {
        var units = new ushort[length];
        for (var i = 0; i < Math.Min(length, text?.Length ?? 0); i++) units[i] = text![i];
        return units;
    }

    private static uint Technology(string? connector)
    {
        string[] names = ["Hd15", "", "", "", "Dvi", "Hdmi", "Lvds", "", "", "", "DisplayPortExternal",
            "DisplayPortEmbedded", "", "UdiEmbedded", "", "Miracast", "IndirectWired", "IndirectVirtual", "DisplayPortUsbTunnel"];
        if (string.Equals(connector, "Internal", StringComparison.OrdinalIgnoreCase)) return 0x80000000;
        var i = Array.FindIndex(names, n => n.Length > 0 && string.Equals(n, connector, StringComparison.OrdinalIgnoreCase));
        if (i >= 0) return (uint)i;
        var hex = connector?.StartsWith("0x", StringComparison.OrdinalIgnoreCase) == true;
        return uint.TryParse(hex ? connector![2..] : connector,
            hex ? Globalization.NumberStyles.HexNumber : Globalization.NumberStyles.Integer, null, out var v) ? v : 0;
    }
}

public class ManagementObjectCollection : IEnumerable<ManagementObject>, IDisposable
{
    private readonly IReadOnlyList<ManagementObject> _items;

    internal ManagementObjectCollection(IReadOnlyList<ManagementObject> items) => _items = items;

    public IEnumerator<ManagementObject> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose() { }
}

public class ManagementObject : IDisposable
{
    private readonly Dictionary<string, object?> _properties;

    internal ManagementObject(Dictionary<string, object?> properties)
        => _properties = new(properties, StringComparer.OrdinalIgnoreCase);

    /// <summary>A property value; an unknown name throws, as WMI's "Not found".</summary>
    public object? this[string propertyName]
        => _properties.TryGetValue(propertyName, out var value)
            ? value
            : throw new InvalidOperationException($"Not found: {propertyName}");

    public void Dispose() { }
}

/// <summary>The displays file as sections of key/value pairs (keys case-insensitive), in file order.</summary>
internal static class DisplaysFile
{
    public static Dictionary<string, Dictionary<string, string>> Read()
    {
        var path = Environment.GetEnvironmentVariable("MIVOTEC_DISPLAYS");
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            throw new InvalidOperationException("MIVOTEC_DISPLAYS names no displays file.");
        var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string>? current = null;
        foreach (var raw in ReadAllLines(path))
        {
            var line = raw.Trim();
            if (line.StartsWith('[') && line.EndsWith(']'))
                sections[line[1..^1]] = current = new(StringComparer.OrdinalIgnoreCase);
            else if (current != null && line.Length > 0 && line[0] is not (';' or '#') && line.IndexOf('=') is > 0 and var eq)
                current[line[..eq].Trim()] = line[(eq + 1)..].Trim();
        }
        return sections;
    }

    /// <summary>
    /// .NET's read takes a non-blocking shared lock, which fails while the display stand-in holds
    /// its exclusive lock for a write; those writes are short, so this retries.
    /// </summary>
    private static string[] ReadAllLines(string path)
    {
        for (int attempt = 0; ; attempt++)
        {
            try { return File.ReadAllLines(path); }
            catch (IOException) when (attempt < 100) { Thread.Sleep(10); }
        }
    }
}
