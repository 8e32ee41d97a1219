/*
 * Parses the arguments and prints usage with exit code 2 when parsing fails or help is requested.
 * Otherwise it runs the command and returns that command's exit code, and any exception escaping
 * either step is written to standard error with exit code 99.
 */
using System;

namespace MivoTec.SetVcpCli;

internal static class Program
{
    public static int Main(string[] args)
    {
        try
        {
            if (!CliOptions.TryParse(args, out var options, out var error))
            {
                // A null or blank message means help was requested, so only the usage text is
                // printed.
                if (!string.IsNullOrWhiteSpace(error))
                {
                    Console.Error.WriteLine(error);
                }

                CliOptions.PrintUsage();
                return 2;
            }

            var runner = new VcpCommandRunner();
            return runner.Run(options);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("Unhandled error:");
            Console.Error.WriteLine(ex.Message);
            return 99;
        }
    }
}
