/*
 * Runs the AddLicense.Cli tool in-process through EntryPoint.Run and checks its exit code, output
 * and the licence ini it leaves at MivoTecPaths.LicenseIniFile. xUnit builds a new instance for
 * each test and disposes it afterwards, so each test gets its own snapshot of that file.
 */
using MivoTec.Core.Configuration;

namespace MivoTec.Tests;

public sealed class AddLicenseTests : IDisposable
{
    // The tool and LicenseService resolve the same registry-free default folder.
    private static readonly string IniPath = MivoTecPaths.LicenseIniFile;
    private readonly FileSnapshot _files = new(IniPath);

    public void Dispose() => _files.Dispose();

    private static (int Exit, string Out, string Err) Run(params string[] args) => EntryPoint.Run("AddLicense.Cli", args);

    [Fact]
    public void Key_is_written_under_License_and_the_path_printed()
    {
        // Deleting the file first makes the tool create it, holding only the License section and
        // the key.
        File.Delete(IniPath);
        var (exit, output, _) = Run("-License", "ABC-123");

        Assert.Equal(0, exit);
        Assert.Equal($"License key written to {IniPath}", output.Trim());
        Assert.Equal(["[License]", "Key = ABC-123"], File.ReadAllLines(IniPath));
    }

    [Fact]
    public void Existing_file_keeps_its_other_lines_and_the_key_is_replaced_once()
    {
        // The section header "[ license ]" differs in case and spacing, and its "key=OLD" is
        // lowercase; a second Key in [Tail] is there to check that only the License section's key
        // changes.
        File.WriteAllLines(IniPath, ["[Other]", "A=1", "", "[ license ]", "ExpireDays=14", "key=OLD", "[Tail]", "Key=Untouched"]);

        // The "/License" spelling is accepted, and the surrounding spaces of " ABC " are trimmed
        // before writing "Key = ABC".
        Assert.Equal(0, Run("/License", " ABC ").Exit);

        Assert.Equal(["[Other]", "A=1", "", "[ license ]", "ExpireDays=14", "Key = ABC", "[Tail]", "Key=Untouched"],
            File.ReadAllLines(IniPath));
    }

    [Fact]
    public void Missing_section_is_appended_after_a_blank_line()
    {
        File.WriteAllLines(IniPath, ["[Other]", "A=1"]);

        // The "--license" spelling is accepted, and the quotes around XYZ are stripped from the
        // stored key.
        Assert.Equal(0, Run("--license", "\"XYZ\"").Exit);

        Assert.Equal(["[Other]", "A=1", "", "[License]", "Key = XYZ"], File.ReadAllLines(IniPath));
    }

    /// <summary>
    /// Exit code 2 covers an unknown option, a missing key or an extra argument. Exit code 3 covers
    /// a key that is empty after trimming and quote stripping, as in " \"\" ". Each case also
    /// writes something to standard error.
    /// </summary>
    [Theory]
    [InlineData(2, "-Key", "ABC")]
    [InlineData(2, "-License")]
    [InlineData(2, "-License", "A", "B")]
    [InlineData(3, "-License", "")]
    [InlineData(3, "-License", " \"\" ")]
    public void Bad_arguments_and_empty_keys_give_their_exit_codes(int expected, params string[] args)
    {
        var (exit, _, error) = Run(args);

        Assert.Equal(expected, exit);
        Assert.NotEmpty(error);
    }
}
