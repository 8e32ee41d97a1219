/*
 * Day or night from the time zone alone. Rule: the zone's standard offset (BaseUtcOffset,
 * daylight saving ignored, as the sun ignores it) stands for its longitude, so UTC plus that offset
 * is the local solar time; with no latitude known, every day is taken as an equinox day, so the sun
 * is up from 06:00 to 18:00 solar time and it is night otherwise.
 */
namespace MivoTec.Agent;

internal static class SolarClock
{
    public static bool IsNight(DateTime utc, TimeZoneInfo zone)
    {
        int hour = (utc + zone.BaseUtcOffset).Hour;
        return hour < 6 || hour >= 18;
    }
}
