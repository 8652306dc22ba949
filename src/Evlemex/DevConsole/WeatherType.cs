/*
 * Weather kinds as plain enum values, with NONE last and holding value six.
 */
namespace Evlemex.DevConsole
{
    public enum WeatherType
    {
        METEOR_STORM,
        THUNDER_STORM,
        SAND_STORM,
        SOLAR_STORM,
        TORNADO,
        DUST_DEVIL,
        NONE
    }
}
