using IniParser.Model;
using IniParser.Parser;
using MivoTec.Core.Configuration;

namespace MivoTec.Tests;

public sealed class IniStoreTests : IDisposable
{
    private static readonly string Path = MivoTecPaths.IniFile;
    private readonly FileSnapshot _files = new(Path, IniStore.GetBackupPath(Path), Path + ".tmp");

    public void Dispose() => _files.Dispose();

    [Fact]
    public void Update_writes_atomically_with_bom_and_refreshes_the_backup()
    {
        File.Delete(Path);
        IniStore.Update(Path, data => data["Settings"]["Language"] = "nl");
        IniStore.Update(Path, data => data["Layout"]["Preset"] = "MML");

        byte[] bytes = File.ReadAllBytes(Path);
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes[..3]);
        Assert.False(File.Exists(Path + ".tmp"));
        Assert.Equal(bytes, File.ReadAllBytes(IniStore.GetBackupPath(Path)));
        IniData read = IniStore.Read(Path);
        Assert.Equal("nl", read["Settings"]["Language"]);
        Assert.Equal("MML", read["Layout"]["Preset"]);
    }

    [Fact]
    public void A_corrupt_file_is_restored_from_the_backup_and_bad_content_is_refused()
    {
        IniStore.WriteContent(Path, "[Settings]\nLanguage = de\n");
        File.WriteAllText(Path, "[Settings\nthis is not ini");

        Assert.Equal("de", IniStore.Read(Path)["Settings"]["Language"]);
        Assert.Equal(File.ReadAllText(IniStore.GetBackupPath(Path)), File.ReadAllText(Path));

        Assert.Throws<InvalidDataException>(() => IniStore.WriteContent(Path, "[Broken\nno key"));
        Assert.Equal("de", IniStore.Read(Path)["Settings"]["Language"]);
    }
}

public sealed class IniValuesTests
{
    private static IniData Parse(string text) => new IniDataParser().Parse(text);

    [Theory]
    [InlineData("yes", true)]
    [InlineData(" ON ", true)]
    [InlineData("1", true)]
    [InlineData("False", false)]
    [InlineData("off", false)]
    [InlineData("0", false)]
    [InlineData("maybe", null)]
    [InlineData("  ", null)]
    public void Booleans_follow_the_ini_vocabulary(string raw, bool? expected) =>
        Assert.Equal(expected, IniValues.ParseBool(raw));

    [Fact]
    public void Values_are_trimmed_case_insensitive_and_blank_counts_as_absent()
    {
        IniData ini = Parse("[ Layout ]\nPreset =  MML \nEmpty =\nCount = 12\nBad = 1x\nFlag = nope\n");

        Assert.Equal("MML", IniValues.Get(ini, "layout", "PRESET"));
        Assert.Null(IniValues.Get(ini, "Layout", "Empty"));
        Assert.False(IniValues.HasKey(ini, "Layout", "Empty"));
        Assert.Equal(12, IniValues.GetInt(ini, "Layout", "Count", 5));
        Assert.Equal(5, IniValues.GetInt(ini, "Layout", "Bad", 5));
        Assert.True(IniValues.GetBool(ini, "Layout", "Flag", fallback: true));
        Assert.False(IniValues.HasSection(ini, "Missing"));
    }

    [Fact]
    public void Lists_and_resolutions_parse_tolerantly()
    {
        Assert.Equal(["A", "B C", "A"], IniValues.SplitList(" A ;B C,, A"));
        Assert.Empty(IniValues.SplitList(null));

        Assert.True(IniValues.TryParseResolution("2560 X 1440", out int w, out int h));
        Assert.Equal((2560, 1440), (w, h));
        Assert.False(IniValues.TryParseResolution("2560x0", out _, out _));
        Assert.False(IniValues.TryParseResolution("2560", out _, out _));
    }
}
