/*
 * The agent's remote VCP port ("phone API"): TCP on every interface at the given port, one request
 * line in, one reply line out, then the connection closes. Each client is served on its own task.
 *   <token> GET <display> <code>          ->  OK <current> <maximum>
 *   <token> SET <display> <code> <value>  ->  OK
 * <display> is the GDI name (\\.\DISPLAY2, first physical monitor); <code> and <value> are decimal
 * or 0x-hex, and <value> is raw, in the code's own scale (GET gives the maximum). A request whose
 * first word is not the configured token is refused (so an empty token refuses every request), as
 * is any other form or a monitor that does not answer: ERR <reason>. Reads and writes go through
 * DdcChannel.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MivoTec.Core.Hardware;
using Serilog;

namespace MivoTec.Core.Vcp;

public sealed class RemoteVcpListener : IDisposable
{
    private static readonly ILogger _log = Log.ForContext<RemoteVcpListener>();

    private readonly TcpListener _listener;
    private readonly string _token;
    private readonly CancellationTokenSource _cts = new();

    public RemoteVcpListener(int port, string token)
    {
        _listener = new TcpListener(IPAddress.Any, port);
        _token = token;
    }

    public void Start()
    {
        _listener.Start();
        _ = AcceptLoopAsync(_cts.Token);
        _log.Information("Remote VCP listening on port {Port} (token set={Token}).", ((IPEndPoint)_listener.LocalEndpoint).Port, _token.Length > 0);
    }

    private async Task AcceptLoopAsync(CancellationToken ct)
    {
        try
        {
            while (true)
            {
                TcpClient client = await _listener.AcceptTcpClientAsync(ct).ConfigureAwait(false);
                _ = ServeAsync(client, ct);
            }
        }
        catch (Exception ex) when (ct.IsCancellationRequested)
        {
            _log.Debug(ex, "Remote VCP listener stopped.");
        }
    }

    private async Task ServeAsync(TcpClient client, CancellationToken ct)
    {
        try
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                using var reader = new StreamReader(stream, Encoding.UTF8, leaveOpen: true);
                using var writer = new StreamWriter(stream, new UTF8Encoding(false), leaveOpen: true) { AutoFlush = true };
                string? line = await reader.ReadLineAsync(ct).ConfigureAwait(false);
                await writer.WriteLineAsync(Handle(line ?? "")).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            _log.Debug(ex, "Remote VCP request failed.");
        }
    }

    private string Handle(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0] != _token)
        {
            _log.Warning("Remote VCP request refused: wrong or missing token.");
            return "ERR token";
        }

        if (words.Length == 4 && words[1].Equals("GET", StringComparison.OrdinalIgnoreCase) && TryParse(words[3], out uint code) && code <= 0xFF)
        {
            return DdcChannel.TryRead(words[2], (byte)code, out VcpValue value)
                ? $"OK {value.Current} {value.Maximum}"
                : "ERR monitor";
        }

        if (words.Length == 5 && words[1].Equals("SET", StringComparison.OrdinalIgnoreCase) && TryParse(words[3], out code) && code <= 0xFF
            && TryParse(words[4], out uint raw) && raw <= int.MaxValue)
        {
            _log.Information("Remote VCP: {Display} 0x{Code:X2} = {Value}.", words[2], code, raw);
            return DdcChannel.TryWriteRaw(words[2], (byte)code, (int)raw) ? "OK" : "ERR monitor";
        }

        return "ERR request";
    }

    private static bool TryParse(string text, out uint value) =>
        text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
            ? uint.TryParse(text.AsSpan(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value)
            : uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);

    public void Dispose()
    {
        _cts.Cancel();
        _listener.Stop();
    }
}
