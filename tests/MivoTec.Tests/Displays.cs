/*
 * The displays every test scenario starts from, written to the file MIVOTEC_DISPLAYS names (the
 * display host stand-in reads and writes it), and a reader for single keys of that file.
 */
namespace MivoTec.Tests;

internal static class Displays
{
    public const string Dell = @"\\?\DISPLAY#DELA1A7#5&1f3d1b5c&0&UID4353#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}";

    // A laptop panel (no DDC/CI) at 0,0, the LG on HDMI at the far right and the Dell on
    // DisplayPort between them; the file lists the LG before the Dell.
    public const string Scenario = $$"""
        [Machine]
        UUID=4C4C4544-0052-3910-8034-B7C04F4D3332

        [Panel]
        Gdi=\\.\DISPLAY1
        DevicePath=\\?\DISPLAY#BOE0A1C#4&2f1b3c5e&0&UID265988#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}
        Adapter=0xC3A1
        SourceId=0
        TargetId=265988
        Connector=Internal
        Position=0,0
        Mode=1920x1200@60
        Scale=150
        Ddc=0

        [LG]
        Gdi=\\.\DISPLAY3
        Name=LG HDR 4K
        DevicePath=\\?\DISPLAY#GSM5B7F#5&1f3d1b5c&0&UID4354#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}
        Adapter=0xC3A1
        SourceId=2
        TargetId=4354
        Connector=Hdmi
        Position=4480,0
        Mode=1920x1080@60
        Modes=2560x1440@60 1920x1080@60
        Ddc=1
        Vcp10=102/255
        Vcp60=0x11/0x12
        Serial=208NTKF1A123

        [Dell]
        Gdi=\\.\DISPLAY2
        Name=DELL U2723QE
        DevicePath={{Dell}}
        Adapter=0xC3A1
        SourceId=1
        TargetId=4353
        Connector=DisplayPortExternal
        Position=1920,0
        Mode=2560x1440@60
        Modes=2560x1440@60 1920x1080@60
        Scale=100
        ScaleRecommended=150
        ScaleMax=300
        Ddc=1
        Vcp10=56/80
        Vcp12=60/80
        Vcp60=0x0F/0x1B
        VcpC9=0x0102/0xFFFF
        Serial=7XK2QK3

        """;

    public static string DisplaysFile => Environment.GetEnvironmentVariable("MIVOTEC_DISPLAYS")
        ?? throw new InvalidOperationException("MIVOTEC_DISPLAYS is not set: run the README's test command.");

    public static void Write(string text = Scenario)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(DisplaysFile)!);
        WhileLocked(() => File.WriteAllText(DisplaysFile, text));
    }

    public static string? Get(string section, string key)
    {
        string? current = null;
        foreach (var line in WhileLocked(() => File.ReadAllLines(DisplaysFile)))
        {
            if (line.StartsWith('['))
                current = line.Trim('[', ']');
            else if (current == section && line.StartsWith(key + "="))
                return line[(key.Length + 1)..];
        }
        return null;
    }

    /// <summary>
    /// .NET takes a non-blocking file lock, so it fails while the stand-in holds the file's lock
    /// for a call; the stand-in's calls are short, so this retries.
    /// </summary>
    private static T WhileLocked<T>(Func<T> io)
    {
        for (int attempt = 0; ; attempt++)
        {
            try { return io(); }
            catch (IOException) when (attempt < 100) { Thread.Sleep(10); }
        }
    }

    private static void WhileLocked(Action io) => WhileLocked(() => { io(); return 0; });
}
