/*
 * Starts the engine, first by asking this session's agent through AgentClient. If the agent gives
 * no answer or refuses, it launches the engine executable from the application folder directly.
 */
using System.Diagnostics;
using System.IO;
using Serilog;

namespace MivoTec.Core.Ipc;

public static class EngineLauncher
{
    private static readonly ILogger _log = Log.ForContext(typeof(EngineLauncher));

    public static string EngineExe => Path.Combine(Configuration.MivoTecPaths.AppBaseFolder, "MivoTec.Engine.exe");

    /// <summary>
    /// Asks the Agent of this session to run the Engine. Falls back to starting
    /// the Engine directly when the Agent does not accept the request.
    /// </summary>
    public static async Task<bool> RunNowAsync(string reason = "manual")
    {
        AgentResponse? response = await AgentClient.SendAsync(new AgentRequest("RunEngine", reason)).ConfigureAwait(false);
        // A null response, meaning no agent or a timeout, is handled the same as Ok false: both
        // fall through to a direct start.
        if (response?.Ok == true)
        {
            _log.Information("Engine run requested via Agent ({Reason}).", reason);
            return true;
        }

        try
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = EngineExe,
                Arguments = "/splash /reason:" + reason,
                WorkingDirectory = Configuration.MivoTecPaths.AppBaseFolder,
                UseShellExecute = false
            };

            using Process? process = Process.Start(startInfo);
            _log.Information("Agent not available; started {Exe} directly.", EngineExe);
            // Disposing the Process object only releases its handle, so the engine keeps running.
            // True means a process was started, not that its work succeeded.
            return process is not null;
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Could not start {Exe}.", EngineExe);
            return false;
        }
    }
}
