/*
 * Entry point: parses arguments, prints usage with exit code 2 on a parse error or help request,
 * otherwise runs the command and returns its exit code; any escaping exception yields 99.
 */
using System;

namespace MivoTec.GetVcpCli;

internal static class Program
{
    public static int Main(string[] args)
    {
        try
        {
            if (!CliOptions.TryParse(args, out var options, out var error))
            {
                if (!string.IsNullOrWhiteSpace(error))
                    Console.Error.WriteLine(error);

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
