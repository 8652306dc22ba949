/*
 * Weather settings asset for sandstorms: holds the SandStormAuraPart handed to
 * WeatherEventsController and returns the sandstorm alert text and a warning text formatted with
 * the hours left.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    [CreateAssetMenu(fileName = "Sandstorm Settings", menuName = "Weather/Sandstorm Settings")]
    public class SandstormSettings : WeatherSettings
    {
        [SerializeField] private SandStormAuraPart sandstorm;

        public SandStormAuraPart Sandstorm => sandstorm;

        public override string AlertText => Language.Get(KeyTranslation.SandstormAlert);

        public override string WarningText(int hoursLeft)
        {
            return Language.Get(KeyTranslation.SandstormWarning, hoursLeft);
        }
    }
}
