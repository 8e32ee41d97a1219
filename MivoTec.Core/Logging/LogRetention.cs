/*
 * Deletes .log files in one folder whose last write is older than a clamped number of days, then
 * logs how many it removed. A file that fails to delete is skipped alone, so the rest are still
 * handled.
 */
using Serilog;

namespace MivoTec.Core.Logging;

/// <summary>
/// Deletes logs whose last-write time is older than N days from a log folder.
/// Run once per app launch from each host.
/// </summary>
public static class LogRetention
{
    public const int DefaultDays = 14;

    /// <summary>
    /// Deletes every .log file directly in <paramref name="folder"/> whose
    /// last-write is older than <paramref name="days"/> days. Subfolders are not searched.
    /// Quiet if the folder doesn't exist.
    /// </summary>
    public static void Cleanup(string folder, int days)
    {
        // Clamping turns 0 into 1 and 1000 into 365, so a call never deletes a file written within
        // the last day.
        days = Math.Clamp(days, 1, 365);
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder)) return;

        var cutoff = DateTime.Now.AddDays(-days);
        var deleted = 0;
        // Top-directory only: logs are flat, and a recursive search could otherwise hit
        // Windows MAX_PATH on an unrelated nested folder and abort the entire purge.
        foreach (var path in Directory.EnumerateFiles(folder, "*.log", SearchOption.TopDirectoryOnly))
        {
            try
            {
                var info = new FileInfo(path);
                // Both times are local; a file written exactly at the cutoff is kept.
                if (info.LastWriteTime >= cutoff) continue;

                // The read-only attribute is cleared first because FileInfo.Delete fails on
                // read-only files.
                if (info.IsReadOnly) info.IsReadOnly = false;
                info.Delete();
                deleted++;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // Expected: file in use (our own running log), ACL ownership, sharing
                // violation. Will be retried on the next launch.
            }
        }

        // Reached only when the folder exists, and logged even when the count is zero.
        Log.Information(
            "Log retention: {Deleted} file(s) older than {Days} days removed from {Folder}.",
            deleted, days, folder);
    }
}
