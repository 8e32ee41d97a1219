/*
 * Layout presets and vertical alignment from [Layout] Preset / VerticalAlign. In the preset names
 * L is the laptop panel and M an external monitor, left to right; FREE applies no preset.
 */
namespace MivoTec.Core.Configuration;

public enum LayoutPreset
{
    LMM,
    MLM,
    MML,
    FREE
}

public enum VerticalAlignMode
{
    Top,
    Center,
    Bottom
}
