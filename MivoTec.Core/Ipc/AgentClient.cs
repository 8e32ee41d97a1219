/*
 * Sends a single request to this session's agent over the named pipe and reads back one response
 * line. It returns null when nothing answers in time.
 */
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using Serilog;

namespace MivoTec.Core.Ipc;

public static class AgentClient
{
    private static readonly ILogger _log = Log.ForContext(typeof(AgentClient));

    /// <summary>
    /// Sends one request to the Agent of this session. Returns null when the
    /// Agent is not running or did not answer within the timeout.
    /// </summary>
    public static async Task<AgentResponse?> SendAsync(
        AgentRequest request,
        TimeSpan? timeout = null,
        CancellationToken cancellationToken = default)
    {
        using CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // One deadline, three seconds unless another is given, covers both connecting and reading
        // the reply; the caller's token can end it sooner.
        cts.CancelAfter(timeout ?? TimeSpan.FromSeconds(3));

        try
        {
            await using var pipe = new NamedPipeClientStream(".", AgentPipe.Name, PipeDirection.InOut, PipeOptions.Asynchronous);
            await pipe.ConnectAsync(cts.Token).ConfigureAwait(false);

            // UTF-8 without a byte order mark plus AutoFlush make sure the request line reaches
            // the agent before the read starts. leaveOpen leaves the pipe to be disposed only
            // once, by its own using.
            using var writer = new StreamWriter(pipe, new UTF8Encoding(false), -1, leaveOpen: true) { AutoFlush = true };
            using var reader = new StreamReader(pipe, Encoding.UTF8, detectEncodingFromByteOrderMarks: true, -1, leaveOpen: true);

            await writer.WriteLineAsync(JsonSerializer.Serialize(request, AgentPipe.JsonOptions)).ConfigureAwait(false);

            string? line = await reader.ReadLineAsync(cts.Token).ConfigureAwait(false);
            // If the pipe closes without a reply, the result is null.
            return line is null ? null : JsonSerializer.Deserialize<AgentResponse>(line, AgentPipe.JsonOptions);
        }
        catch (Exception ex) when (ex is OperationCanceledException or IOException or TimeoutException or JsonException)
        {
            _log.Debug(ex, "Agent pipe request {Command} not answered.", request.Command);
            return null;
        }
    }
}
