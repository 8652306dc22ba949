/*
 * Dialogue event that, after the base event runs, forces the UniStorm time of day to the
 * configured hour and minute.
 */
namespace Evlemex.OccupyMars.Dialogue {
    using UnityEngine;
    using UniStorm;

    public class ChangeTimeEvent :BaseDialogueEvent {
        [SerializeField] private int hour;
        [SerializeField] private int minute;

        public override void RunDialogueEvent() {
            base.RunDialogueEvent();

            UniStormSystem.Instance.updateFromForce(hour, minute);
        }
    }
}
