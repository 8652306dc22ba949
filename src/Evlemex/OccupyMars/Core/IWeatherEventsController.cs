/*
 * Declares initialization, starting a weather by type, starting a saved weather, stopping a
 * weather by type, and access to the current IWeather and the SandStormAuraPart.
 */
using DrLuke.Animations;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.Sounds;

namespace Evlemex.OccupyMars.Core
{
    public interface IWeatherEventsController
    {
        void Initialize();

        void StartWeather(WeatherType type);

        void StartSavedWeather(WeatherType type);

        void StopWeather(WeatherType type);

        IWeather CurrentWeather { get; }

        SandStormAuraPart SandStormAuraPart { get; }
    }
}
