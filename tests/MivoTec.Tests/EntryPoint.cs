using System.Reflection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MivoTec.Tests;

/// <summary>Runs a program's entry point in this process with its console captured.</summary>
internal static class EntryPoint
{
    public static (int Exit, string Out, string Err) Run(string assembly, params string[] args)
    {
        var main = Assembly.Load(assembly).EntryPoint!;
        var (stdout, stderr) = (new StringWriter(), new StringWriter());
        var (oldOut, oldErr) = (Console.Out, Console.Error);
        Console.SetOut(stdout);
        Console.SetError(stderr);
        try
        {
            var exit = (int)main.Invoke(null, [args])!;
            return (exit, stdout.ToString(), stderr.ToString());
        }
        finally
        {
            Console.SetOut(oldOut);
            Console.SetError(oldErr);
        }
    }
}
