/*
 * Names one physical monitor by GDI device name and index. Index 0 prints as the bare name, while
 * other indices add "#n".
 */
namespace MivoTec.Core.Hardware;

public readonly record struct DdcTarget(string GdiDeviceName, int PhysicalIndex = 0)
{
    public static implicit operator DdcTarget(string gdiDeviceName) => new(gdiDeviceName);

    public override string ToString() =>
        PhysicalIndex == 0 ? GdiDeviceName : $"{GdiDeviceName}#{PhysicalIndex}";
}
