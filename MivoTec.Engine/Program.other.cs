/*
 * Launches MivoTec.exe from the runner's own folder with /engine, waits up to a timeout and turns
 * the outcome into an exit code. Main reads an optional /timeoutSec= argument or falls back to 120
 * seconds, checks the exe exists, starts it windowless and kills its process tree if it overruns.
 * Each step goes to a timestamped log beside the runner, and logging and killing swallow their own
 * errors.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace MivoTec.Engine;

internal static class Program
{
    private const int ExitOk = 0;
    private const int ExitExeMissing = 2;
    private const int ExitStartFailed = 3;
    private const int ExitTimedOut = 4;
    /// <summary>
    /// Codes 2, 3, 4 and 99 mark runner failures; once the engine exits in time, its own code is
    /// returned instead.
    /// </summary>
    private const int ExitUnhandled = 99;

    // Keep this conservative. This prevents a hung MivoTec.exe from blocking forever.
    private static readonly TimeSpan EngineTimeout = TimeSpan.FromSeconds(120);

    // Location of the app + exe we’re launching
    private static readonly string BaseDir = AppContext.BaseDirectory;
    private static readonly string MivoTecExe = Path.Combine(BaseDir, "MivoTec.exe");

    // Small log that lives next to EngineRunner (for your own debugging)
    private static readonly string LogPath = Path.Combine(BaseDir, "MivoTec.EngineRunner.log");

    [STAThread]
    public static int Main(string[] args)
    {
        try
        {
            Log("EngineRunner starting.");

            // A missing or unparsable /timeoutSec yields null, so the default applies.
            var timeout = ParseTimeout(args) ?? EngineTimeout;

            if (!File.Exists(MivoTecExe))
            {
                Log($"ERROR: MivoTec.exe not found at {MivoTecExe}");
                return ExitExeMissing;
            }

            Log($"Starting: {MivoTecExe} /engine (timeout={timeout.TotalSeconds:0}s)");

            var psi = new ProcessStartInfo
            {
                FileName = MivoTecExe,
                Arguments = "/engine",
                WorkingDirectory = Path.GetDirectoryName(MivoTecExe) ?? BaseDir,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using var p = Process.Start(psi);
            if (p == null)
            {
                Log("ERROR: Failed to start process (Process.Start returned null).");
                return ExitStartFailed;
            }

            // The clamp in ParseTimeout keeps this at most 3,600,000 milliseconds, within int
            // range.
            if (!p.WaitForExit((int)timeout.TotalMilliseconds))
            {
                Log($"TIMEOUT: Killing MivoTec.exe (>{timeout.TotalSeconds:0}s).");
                TryKill(p);
                return ExitTimedOut;
            }

            Log($"Engine finished. ExitCode={p.ExitCode}");

            // Propagate the real app exit code back to the caller
            Log("EngineRunner exiting.");
            return p.ExitCode == ExitOk ? ExitOk : p.ExitCode;
        }
        catch (Exception ex)
        {
            Log($"FATAL: {ex}");
            return ExitUnhandled;
        }
    }

    private static TimeSpan? ParseTimeout(string[]? args)
    {
        if (args == null || args.Length == 0) return null;

        // Supports: /timeoutSec=120
        foreach (var a in args)
        {
            if (!a.StartsWith("/timeoutSec=", StringComparison.OrdinalIgnoreCase))
                continue;

            // The first matching argument decides; a limit of 2 keeps later '=' in the value, so
            // "/timeoutSec=5=6" fails TryParse and returns null.
            var pieces = a.Split('=', 2, StringSplitOptions.None);
            if (pieces.Length != 2) return null;
            if (!int.TryParse(pieces[1], out var sec)) return null;
            // Clamps to 1..3600 seconds: 0 becomes 1, 7200 becomes 3600.
            if (sec < 1) sec = 1;
            if (sec > 3600) sec = 3600;
            return TimeSpan.FromSeconds(sec);
        }

        return null;
    }

    private static void TryKill(Process p)
    {
        // Also ends child processes; a failure, such as the process having already exited, is
        // ignored.
        try { p.Kill(entireProcessTree: true); } catch { /* ignore */ }
    }

    private static void Log(string msg)
    {
        try
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {msg}{Environment.NewLine}";
            File.AppendAllText(LogPath, line);
        }
        catch { /* ignore logging issues */ }
    }
}
