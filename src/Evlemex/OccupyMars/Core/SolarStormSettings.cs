/*
 * Weather settings asset for solar storms: holds the SolarStorm handed to WeatherEventsController
 * and returns the solar-storm alert text and a warning text formatted with the hours left.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    [CreateAssetMenu(fileName = "SolarStorm Settings", menuName = "Weather/SolarStorm Settings")]
    public class SolarStormSettings : WeatherSettings
    {
        [SerializeField] private SolarStorm solarStorm;
        public SolarStorm SolarStorm => solarStorm;
        public override string AlertText => Language.Get(KeyTranslation.SolarstormAlert);

        public override string WarningText(int hoursLeft)
        {
            return Language.Get(KeyTranslation.SolarstormWarning, hoursLeft);
        }
    }
}
