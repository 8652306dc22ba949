/*
 * Dialogue event that asks the Touchscreen singleton to move to another position, passing the
 * serialized transition offset, angles, duration and field of view.
 */
namespace Evlemex.OccupyMars.Dialogue {
    using UltimateSurvival;
    using UnityEngine;

    public class MoveCameraEvent : BaseDialogueEvent {
        /// <summary>
        /// Defaults are a 0.5 duration, 180 on the Y angle, 0.4 on the Z offset and a field of view
        /// of 60, each adjustable per event in the inspector.
        /// </summary>
        [SerializeField]
        protected float movingTime = 0.5f;

        [SerializeField]
        protected Vector3 angles = new Vector3(0, 180, 0);

        [SerializeField]
        protected Vector3 touchscreenTransition = new Vector3(0f, 0f, 0.4f);

        [SerializeField]
        protected float fov = 60f;

        public override void RunDialogueEvent() {
            base.RunDialogueEvent();

            MonoSingleton<Touchscreen>.Instance.MoveToAnotherPosition(touchscreenTransition, angles, movingTime, fov);
        }
    }
}
