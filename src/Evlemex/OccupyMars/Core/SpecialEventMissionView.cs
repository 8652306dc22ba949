/*
 * Shows an accepted special event's remaining time in the quest log, taken from the ReferencedTime
 * it is given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Core
{
    public class SpecialEventMissionView : MonoBehaviour
    {
        [field: SerializeField] public Button Button { get; private set; }
        
        [SerializeField] private TextMeshProUGUI time;
        
        public void Initialize(string text, ReferencedTime referencedTime)
        {
            // TimeText is read once here, so the label shows the value at the moment of
            // Initialize.
            time.text = $"{Language.Get(KeyTranslation.Time)}<color=orange> {referencedTime.TimeText}</color>";
        }
    }
}
