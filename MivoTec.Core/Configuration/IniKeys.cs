/*
 * Names of the per-monitor INI sections: the position section "Monitor N" (N counts from 1), the
 * trimmed model name, and "Monitor#<serial>".
 */
namespace MivoTec.Core.Configuration;

public static class IniKeys
{
    public static class Sections
    {
        public static string Generic(int positionIndex) => $"Monitor {positionIndex + 1}";

        public static string Model(string name) => (name ?? "").Trim();

        public static string Serial(string serial) => "Monitor#" + serial;
    }
}
