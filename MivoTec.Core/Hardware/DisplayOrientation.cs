/*
 * Display rotation, numbered as DEVMODE's dmDisplayOrientation (0..3).
 */
namespace MivoTec.Core.Hardware;

public enum DisplayOrientation
{
    Landscape = 0,
    Portrait = 1,
    LandscapeFlipped = 2,
    PortraitFlipped = 3
}
