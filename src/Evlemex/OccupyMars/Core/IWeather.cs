/*
 * Lets a weather implementation receive a weather quality level from QualityController.
 */
using Evlemex.OccupyMars.GameSettings;

namespace Evlemex.OccupyMars.Core
{
    public interface IWeather
    {
        void SetQuality(QualityController.WeatherQualityLevel qualityLevel);
    }
}
