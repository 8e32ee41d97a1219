/*
 * Starts the tray agent. Logging is configured first, because every agent class takes its static
 * logger on first touch and a logger taken before then stays silent. A session-local named mutex
 * lets one agent run per session; a second start exits at once. The AgentHost runs the message
 * loop until Exit is chosen and is disposed afterwards, which hides the tray icon.
 */
using MivoTec.Core.Logging;
using Serilog;
using Serilog.Events;

namespace MivoTec.Agent;

internal static class Program
{
    private const string MutexName = @"Local\MivoTec.Agent";

    [STAThread]
    private static int Main()
    {
        LoggingSetup.Configure("MivoTec-Agent", LogEventLevel.Debug);
        Log.Information("=== MivoTec Agent starting ===");

        using var mutex = new Mutex(initiallyOwned: true, MutexName, out bool isFirst);
        if (!isFirst)
        {
            Log.Information("Another agent runs in this session; exiting.");
            Log.CloseAndFlush();
            return 0;
        }

        try
        {
            ApplicationConfiguration.Initialize();
            using var host = new AgentHost();
            Application.Run(host);
            return 0;
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "Agent failed.");
            return 1;
        }
        finally
        {
            mutex.ReleaseMutex();
            Log.Information("=== MivoTec Agent finished ===");
            Log.CloseAndFlush();
        }
    }
}
