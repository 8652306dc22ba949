/*
 * Weather settings asset for meteor showers: holds the MeteoriteOperator that WeatherEventSystem
 * passes to WeatherEventsController, and returns the meteorite alert text and a warning text built
 * from the hours left.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    [CreateAssetMenu(fileName = "Meteor Settings", menuName = "Weather/Meteor Settings")]
    public class MeteorSettings : WeatherSettings
    {
        [SerializeField] private MeteoriteOperator meteoriteOperator;

        public MeteoriteOperator MeteoriteOperator => meteoriteOperator;

        public override string AlertText => Language.Get(KeyTranslation.MeteoriteAlert);

        public override string WarningText(int hoursLeft)
        {
            return Language.Get(KeyTranslation.MeteoriteWarning, hoursLeft);
        }
    }
}
