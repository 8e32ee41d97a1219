/*
 * Turns the command-line arguments into a validated set of options for reading one VCP code from
 * monitors. TryParse walks the arguments left to right, setting flags and taking the next argument
 * as the value for options that need one. It then passes the options to one of two validators:
 * list mode must stand alone, while get mode needs exactly one target plus a code. Each failure
 * returns false with a message, and a help switch returns false with a null message so the caller
 * shows usage only.
 */
using System;
using System.Globalization;
using System.Linq;

namespace MivoTec.GetVcpCli;

internal sealed class CliOptions
{
    public bool List { get; private set; }
    public bool All { get; private set; }

    /// <summary>
    /// One-based display number, checked to be at least 1, e.g. 2 for the display named
    /// \\.\DISPLAY2.
    /// </summary>
    public int? DisplayNumber { get; private set; }
    public string Serial { get; private set; }

    /// <summary>
    /// VCP code to read.
    /// Accepts decimal or hex with -code.
    /// Examples:
    ///   -code 10
    ///   -code 0x10
    /// </summary>
    public byte? VcpCode { get; private set; }

    /// <summary>
    /// Options are matched case-insensitively with either a "-" or "/" prefix. A repeated option
    /// overwrites the earlier value, so "-display 1 -display 2" keeps 2. Stops at the first bad
    /// argument, and options is still assigned in that case, holding whatever was parsed so far.
    /// </summary>
    public static bool TryParse(string[] args, out CliOptions options, out string error)
    {
        options = new CliOptions();
        error = null;

        // An empty argument list is an error rather than a request for help, so the caller still
        // prints usage.
        if (args == null || args.Length == 0)
        {
            error = "No arguments specified.";
            return false;
        }

        for (int i = 0; i < args.Length; i++)
        {
            string arg = args[i];

            switch (arg.ToLowerInvariant())
            {
                case "-list":
                case "/list":
                    options.List = true;
                    break;

                case "-all":
                case "/all":
                    options.All = true;
                    break;

                case "-display":
                case "/display":
                {
                    // The next argument is taken as-is even if it looks like an option, so
                    // "-display -code" reads "-code" as the value and then fails the integer
                    // check.
                    if (!TryReadNext(args, ref i, out string v))
                    {
                        error = "Missing value for -display.";
                        return false;
                    }

                    if (!int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) || n < 1)
                    {
                        error = "Invalid -display value. Expected integer >= 1.";
                        return false;
                    }

                    options.DisplayNumber = n;
                    break;
                }

                case "-serial":
                case "/serial":
                {
                    if (!TryReadNext(args, ref i, out string v))
                    {
                        error = "Missing value for -serial.";
                        return false;
                    }

                    // A whitespace-only serial trims to an empty string, which get-mode validation
                    // counts as no target at all.
                    options.Serial = v?.Trim();
                    break;
                }

                case "-code":
                case "/code":
                {
                    if (!TryReadNext(args, ref i, out string v))
                    {
                        error = "Missing value for -code.";
                        return false;
                    }

                    if (!TryParseByteFlexible(v, out byte code))
                    {
                        error = "Invalid -code value. Use decimal (10) or hex (0x10).";
                        return false;
                    }

                    options.VcpCode = code;
                    break;
                }

                // Help reports failure with a null error so the caller skips the error line and
                // only prints usage.
                case "-help":
                case "/help":
                case "-h":
                case "/h":
                case "--help":
                    error = null;
                    return false;

                default:
                    error = "Unknown argument: " + arg;
                    return false;
            }
        }

        // Validation runs only after every argument is read, so option order does not matter.
        if (options.List)
        {
            return ValidateListMode(options, out error);
        }

        return ValidateGetMode(options, out error);
    }

    private static bool ValidateListMode(CliOptions options, out string error)
    {
        error = null;

        // A whitespace-only serial is ignored here too, so "-list -serial ' '" passes.
        if (options.All || options.DisplayNumber.HasValue || !string.IsNullOrWhiteSpace(options.Serial) || options.VcpCode.HasValue)
        {
            error = "-list cannot be combined with -all, -display, -serial or -code.";
            return false;
        }

        return true;
    }

    /// <summary>
    /// -all, -display and -serial each count as one target. For example, "-all -display 2 -code 10"
    /// counts 2 targets and is rejected. -code is mandatory because the runner reads VcpCode.Value
    /// without a check.
    /// </summary>
    private static bool ValidateGetMode(CliOptions options, out string error)
    {
        error = null;

        int targetCount = 0;

        if (options.All) targetCount++;
        if (options.DisplayNumber.HasValue) targetCount++;
        if (!string.IsNullOrWhiteSpace(options.Serial)) targetCount++;

        if (targetCount != 1)
        {
            error = "Specify exactly one target: -all OR -display <n> OR -serial <value>.";
            return false;
        }

        if (!options.VcpCode.HasValue)
        {
            error = "Missing required -code.";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Advances i past the consumed value only when one exists. When the option is the last
    /// argument, i is left unchanged and false is returned.
    /// </summary>
    private static bool TryReadNext(string[] args, ref int i, out string value)
    {
        value = null;

        if (i + 1 >= args.Length)
            return false;

        i++;
        value = args[i];
        return true;
    }

    /// <summary>
    /// Accepts 0 to 255, either as decimal or as hex with an optional-case "0x" prefix. For
    /// example, "0x10" gives 16 and "10" gives 10. "256", "0x100", and a bare "0x" (empty
    /// remainder) fail.
    /// </summary>
    private static bool TryParseByteFlexible(string text, out byte value)
    {
        value = 0;

        if (string.IsNullOrWhiteSpace(text))
            return false;

        text = text.Trim();

        if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
        {
            return byte.TryParse(
                text.Substring(2),
                NumberStyles.HexNumber,
                CultureInfo.InvariantCulture,
                out value);
        }

        // NumberStyles.Integer also allows surrounding whitespace and a leading sign, but byte
        // range still limits the result to 0 to 255.
        return byte.TryParse(
            text,
            NumberStyles.Integer,
            CultureInfo.InvariantCulture,
            out value);
    }

    public static void PrintUsage()
    {
        Console.WriteLine("GetVCP - read a VCP code from one or more external monitors");
        Console.WriteLine();
        Console.WriteLine("Usage:");
        Console.WriteLine("  GetVCP -list");
        Console.WriteLine("  GetVCP -display <n> -code <byte>");
        Console.WriteLine("  GetVCP -serial <serial> -code <byte>");
        Console.WriteLine("  GetVCP -all -code <byte>");
        Console.WriteLine();
        Console.WriteLine("Examples:");
        Console.WriteLine("  GetVCP -list");
        Console.WriteLine("  GetVCP -display 2 -code 10");
        Console.WriteLine("  GetVCP -display 2 -code 0x10");
        Console.WriteLine("  GetVCP -serial ABC123 -code 0x12");
        Console.WriteLine("  GetVCP -all -code 10");
        Console.WriteLine();
        Console.WriteLine("Notes:");
        Console.WriteLine("  - Internal laptop displays usually do not support DDC/CI VCP.");
        Console.WriteLine("  - VCP code 0x10 = brightness, 0x12 = contrast.");
        Console.WriteLine("  - Output format: <current>/<max>");
    }
}
