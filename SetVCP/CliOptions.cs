/*
 * Parses command-line arguments into optional settings, then checks that they form one valid
 * request. A valid request is either a listing on its own, or exactly one target plus a VCP code
 * and a value. TryParse walks the arguments once and matches each switch case-insensitively, with
 * either a dash or a slash prefix. A switch's value is taken through TryReadNext, which advances
 * the loop index shared with TryParse. Any failure returns false with a message, except that a
 * help switch returns false with a null message so the caller can show usage alone.
 */
using System;
using System.Globalization;

namespace MivoTec.SetVcpCli;

internal sealed class CliOptions
{
    /// <summary>
    /// Each setting stays unset (false or null) until its switch appears; a repeated switch simply
    /// overwrites the earlier value, because the loop assigns without checking.
    /// </summary>
    public bool List { get; private set; }
    public bool All { get; private set; }
    public int? DisplayNumber { get; private set; }
    public string? Serial { get; private set; }
    public byte? VcpCode { get; private set; }
    public uint? Value { get; private set; }

    public static bool TryParse(string[] args, out CliOptions options, out string? error)
    {
        options = new CliOptions();
        error = null;

        // An empty command line is an error with a message, so the caller prints the message and
        // the usage together.
        if (args == null || args.Length == 0)
        {
            error = "No arguments specified.";
            return false;
        }

        for (var i = 0; i < args.Length; i++)
        {
            var arg = args[i];

            // Lowering with the invariant culture makes "-LIST" and "/List" match regardless of
            // the machine's locale.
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
                    // TryReadNext moves i onto the value, so the loop's own increment continues
                    // after it; the next argument is taken even if it looks like a switch, so
                    // "-display -all" fails below as a non-number.
                    if (!TryReadNext(args, ref i, out var displayRaw))
                    {
                        error = "Missing value for -display.";
                        return false;
                    }
                    // Zero and negatives are rejected, so "-display 0" fails; no upper bound is
                    // checked here.
                    if (!int.TryParse(displayRaw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var displayNumber) || displayNumber < 1)
                    {
                        error = "Invalid -display value. Expected integer >= 1.";
                        return false;
                    }
                    options.DisplayNumber = displayNumber;
                    break;

                case "-serial":
                case "/serial":
                    if (!TryReadNext(args, ref i, out var serialRaw))
                    {
                        error = "Missing value for -serial.";
                        return false;
                    }
                    // A whitespace-only serial becomes empty after trimming and is later treated
                    // as no target at all.
                    options.Serial = serialRaw?.Trim();
                    break;

                case "-code":
                case "/code":
                    if (!TryReadNext(args, ref i, out var codeRaw))
                    {
                        error = "Missing value for -code.";
                        return false;
                    }
                    if (!TryParseByteFlexible(codeRaw, out var vcpCode))
                    {
                        error = "Invalid -code value. Use decimal (10) or hex (0x10).";
                        return false;
                    }
                    options.VcpCode = vcpCode;
                    break;

                case "-value":
                case "/value":
                    if (!TryReadNext(args, ref i, out var valueRaw))
                    {
                        error = "Missing value for -value.";
                        return false;
                    }
                    // Negative or fractional text fails to parse, and "4294967296" fails because
                    // it overflows uint.
                    if (!uint.TryParse(valueRaw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
                    {
                        error = "Invalid -value. Expected unsigned integer.";
                        return false;
                    }
                    options.Value = value;
                    break;

                // Help returns false with a null error, so the caller prints only the usage text.
                case "-help":
                case "/help":
                case "--help":
                case "-h":
                case "/h":
                    error = null;
                    return false;

                default:
                    error = $"Unknown argument: {arg}";
                    return false;
            }
        }

        // Validation runs only after every argument is read, so the order of switches on the
        // command line does not matter.
        if (options.List)
        {
            return ValidateListMode(options, out error);
        }

        return ValidateSetMode(options, out error);
    }

    /// <summary>
    /// In list mode every other switch is forbidden; a whitespace-only serial counts as absent
    /// here, as it does in set mode.
    /// </summary>
    private static bool ValidateListMode(CliOptions options, out string? error)
    {
        error = null;
        if (options.All || options.DisplayNumber.HasValue || !string.IsNullOrWhiteSpace(options.Serial) || options.VcpCode.HasValue || options.Value.HasValue)
        {
            error = "-list cannot be combined with -all, -display, -serial, -code or -value.";
            return false;
        }
        return true;
    }

    private static bool ValidateSetMode(CliOptions options, out string? error)
    {
        error = null;

        // Counts the targets given. For example, "-all -display 2" gives 2 and fails, and giving
        // only -code and -value gives 0 and also fails.
        var targetCount = 0;
        if (options.All) targetCount++;
        if (options.DisplayNumber.HasValue) targetCount++;
        if (!string.IsNullOrWhiteSpace(options.Serial)) targetCount++;

        if (targetCount != 1)
        {
            error = "Specify exactly one target: -all OR -display <n> OR -serial <value>.";
            return false;
        }

        // The target is checked before the code and the value, so a line with neither a target nor
        // a code reports the target error first.
        if (!options.VcpCode.HasValue)
        {
            error = "Missing required -code.";
            return false;
        }

        if (!options.Value.HasValue)
        {
            error = "Missing required -value.";
            return false;
        }

        return true;
    }

    private static bool TryReadNext(string[] args, ref int i, out string? value)
    {
        value = null;
        // Returns false without moving i when the switch is the last argument, as in "-code"
        // alone.
        if (i + 1 >= args.Length) return false;
        i++;
        value = args[i];
        return true;
    }

    /// <summary>
    /// Accepts a decimal or a 0x-prefixed hex byte: "0x10" gives 16 and "10" gives 10, while "0x"
    /// alone, "0x100" or "256" fail because the rest is empty or exceeds a byte.
    /// </summary>
    private static bool TryParseByteFlexible(string text, out byte value)
    {
        value = 0;
        if (string.IsNullOrWhiteSpace(text)) return false;

        text = text.Trim();

        if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
        {
            return byte.TryParse(
                text.Substring(2),
                NumberStyles.HexNumber,
                CultureInfo.InvariantCulture,
                out value);
        }

        return byte.TryParse(
            text,
            NumberStyles.Integer,
            CultureInfo.InvariantCulture,
            out value);
    }

    /// <summary>
    /// Writes to standard output even when it follows an error message that went to standard error.
    /// </summary>
    public static void PrintUsage()
    {
        Console.WriteLine("SetVCP - set a VCP code on one or more external monitors");
        Console.WriteLine();
        Console.WriteLine("Usage:");
        Console.WriteLine("  SetVCP -list");
        Console.WriteLine("  SetVCP -display <n> -code <byte> -value <uint>");
        Console.WriteLine("  SetVCP -serial <serial> -code <byte> -value <uint>");
        Console.WriteLine("  SetVCP -all -code <byte> -value <uint>");
        Console.WriteLine();
        Console.WriteLine("Examples:");
        Console.WriteLine("  SetVCP -list");
        Console.WriteLine("  SetVCP -display 2 -code 10 -value 38");
        Console.WriteLine("  SetVCP -display 2 -code 0x10 -value 38");
        Console.WriteLine("  SetVCP -serial ABC123 -code 10 -value 38");
        Console.WriteLine("  SetVCP -all -code 10 -value 38");
        Console.WriteLine();
        Console.WriteLine("Notes:");
        Console.WriteLine("  - Internal laptop displays usually do not support DDC/CI VCP.");
        Console.WriteLine("  - VCP code 0x10 = brightness, 0x12 = contrast.");
    }
}
