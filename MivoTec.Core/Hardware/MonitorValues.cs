/*
 * Holds one monitor's brightness, contrast and auto-brightness flag as plain values.
 */
namespace MivoTec.Core.Hardware;

public sealed record MonitorValues(int Brightness, int Contrast, bool BrightnessAuto);
