/*
 * Pixel rectangle whose Right and Bottom are X+Width and Y+Height.
 */
namespace MivoTec.Core.Hardware;

public readonly record struct DisplayRect(int X, int Y, int Width, int Height)
{
    public int Right => X + Width;
    public int Bottom => Y + Height;

    public override string ToString() => $"{X},{Y} {Width}x{Height}";
}
