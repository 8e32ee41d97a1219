/*
 * Stand-in for the servers MivoTec talks to, on one loopback port:
 * - the management server: GET /<group>/mivotec.ini and /<group>/license.ini served from a folder;
 * - the licence activation server: POST /api/mivotec/license/activate is always refused, with a
 *   status and a message (this stand-in never issues a licence);
 * - the telemetry receiver: POST /api/telemetry is accepted and its body recorded, in memory and,
 *   when a records file is given, as one line of that file.
 * Run: dotnet run --project stubs/servers -- [port] [root folder] [records file]
 */
using System.Net;
using System.Text;

namespace MivoTec.StandIns;

public sealed class StandInServer : IDisposable
{
    public const string RefusalMessage = "Activation refused: this stand-in licence server never issues licences.";

    private readonly HttpListener _listener = new();
    private readonly string _root;
    private readonly string? _recordsFile;
    private readonly List<string> _telemetry = [];

    public StandInServer(int port, string root, string? recordsFile = null)
    {
        _root = Path.GetFullPath(root);
        _recordsFile = recordsFile;
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public IReadOnlyList<string> TelemetryBodies
    {
        get { lock (_telemetry) return _telemetry.ToList(); }
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }

            HttpListenerRequest request = context.Request;
            string path = request.Url!.AbsolutePath;
            string body = await new StreamReader(request.InputStream, Encoding.UTF8).ReadToEndAsync();
            Console.WriteLine($"{request.HttpMethod} {path} {body}");

            (int status, string text) = (request.HttpMethod, path) switch
            {
                ("POST", "/api/mivotec/license/activate") => (403, RefusalMessage),
                ("POST", "/api/telemetry") => Record(body),
                ("GET", _) => ServeFile(path),
                _ => (404, "")
            };
            context.Response.StatusCode = status;
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    private (int, string) Record(string body)
    {
        lock (_telemetry)
        {
            _telemetry.Add(body);
            if (_recordsFile is not null)
                File.AppendAllText(_recordsFile, body + Environment.NewLine);
        }
        return (200, "");
    }

    /// <summary>Only a group folder's mivotec.ini and license.ini are served.</summary>
    private (int, string) ServeFile(string urlPath)
    {
        string[] parts = Uri.UnescapeDataString(urlPath).Trim('/').Split('/');
        if (parts.Length != 2 || parts[1] is not ("mivotec.ini" or "license.ini") || parts[0] is "" or "." or "..")
            return (404, "");
        string file = Path.Combine(_root, parts[0], parts[1]);
        return File.Exists(file) ? (200, File.ReadAllText(file)) : (404, "");
    }

    public void Dispose() => _listener.Close();
}

internal static class Program
{
    private static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        string root = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "groups");
        using var server = new StandInServer(port, root, args.Length > 2 ? args[2] : null);
        Console.WriteLine($"Stand-in servers on http://127.0.0.1:{port}/ serving groups from {Path.GetFullPath(root)}");
        Thread.Sleep(Timeout.Infinite);
    }
}
