/*
 * Weather settings asset for dust devils: adds the DustDevilsOperator that WeatherEventSystem
 * hands to WeatherEventsController, and returns the dust-devil alert text and an hours-left
 * warning text through Language.Get.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    [CreateAssetMenu(fileName = "DustDevil Settings", menuName = "Weather/DustDevil Settings")]
    public class DustDevilSettings : WeatherSettings
    {
        [SerializeField] private DustDevilsOperator dustDevilsOperator;

        public DustDevilsOperator DustDevilsOperator => dustDevilsOperator;

        public override string AlertText => Language.Get(KeyTranslation.DustDevilAlert);

        public override string WarningText(int hoursLeft)
        {
            return Language.Get(KeyTranslation.DustDevilWarning, hoursLeft);
        }
    }
}
