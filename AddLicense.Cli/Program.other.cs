/*
 * Saves a license key passed on the command line as license.ini in a vendor folder under the
 * machine-wide application data directory, reporting failures on standard error with distinct exit
 * codes.
 */
using System;
using System.IO;

internal static class Program
{
    private static int Main(string[] args)
    {
        try
        {
            // Exactly two arguments are required, with the switch matched case-insensitively, so
            // "-license ABC" passes.
            if (args.Length != 2 || !args[0].Equals("-License", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("Usage: AddLicense.Cli.exe -License <LICENSEKEY>");
                return 2;
            }

            string key = (args[1] ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(key))
            {
                Console.Error.WriteLine("License key is empty.");
                return 3;
            }

            // CommonApplicationData is shared by all users, so writing may be refused and end in
            // exit code 5.
            string dir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "QUASALIX Software",
                "MivoTec");

            Directory.CreateDirectory(dir);

            string path = Path.Combine(dir, "license.ini");

            string content =
                "[License]\r\n" +
                "Key = " + key + "\r\n";

            // Replaces any existing file entirely.
            File.WriteAllText(path, content);

            return 0;
        }
        catch (UnauthorizedAccessException ex)
        {
            Console.Error.WriteLine("Access denied: " + ex.Message);
            return 5;
        }
        catch (Exception ex)
        {
            // Printing the whole exception includes its type and stack trace.
            Console.Error.WriteLine("Unexpected error: " + ex);
            return 10;
        }
    }
}
