/*
 * Defines the request and response messages exchanged with the background agent. It also holds the
 * settings both sides share: web-style JSON options and a pipe name built from the current session
 * id, so each session reaches only its own agent.
 */
using System.Diagnostics;
using System.Text.Json;

namespace MivoTec.Core.Ipc;

/// <summary>
/// Line-delimited JSON over a per-session named pipe: one request line in, one
/// response line out.
/// </summary>
public sealed record AgentRequest(string Command, string? Reason = null);

public sealed record AgentResponse(bool Ok, bool EngineRunning = false, string? Message = null);

public static class AgentPipe
{
    public static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    /// <summary>Pipe name for the caller's own session.</summary>
    public static string Name { get; } = $"MivoTec.Agent.{Process.GetCurrentProcess().SessionId}";
}
