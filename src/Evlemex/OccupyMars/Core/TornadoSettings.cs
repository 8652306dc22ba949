/*
 * Weather settings asset for tornadoes: holds the BigTornado that WeatherEventSystem passes to
 * WeatherEventsController, and returns the tornado alert text and a warning text formatted with
 * the hours left.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Evlemex.OccupyMars.Core
{
    [CreateAssetMenu(fileName = "Tornado Settings", menuName = "Weather/Tornado Settings")]
    public class TornadoSettings : WeatherSettings
    {
        [SerializeField] private BigTornado bigTornado;

        public BigTornado BigTornado => bigTornado;

        public override string AlertText => Language.Get(KeyTranslation.TornadoAlert);

        public override string WarningText(int hoursLeft)
        {
            return Language.Get(KeyTranslation.TornadoWarning, hoursLeft);
        }
    }
}
