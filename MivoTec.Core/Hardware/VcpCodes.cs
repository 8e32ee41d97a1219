/*
 * MCCS VCP codes read over DDC/CI. Brightness (0x10) is used as a literal in Core.
 */
namespace MivoTec.Core.Hardware;

public static class VcpCodes
{
    public const byte Contrast = 0x12;
    public const byte InputSource = 0x60;
    public const byte FirmwareLevel = 0xC9;
}
