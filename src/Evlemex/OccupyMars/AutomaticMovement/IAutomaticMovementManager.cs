/*
 * Contract for killing running tweens and advancing to the base animation step.
 */
namespace Evlemex.OccupyMars.AutomaticMovement
{
    public interface IAutomaticMovementManager
    {
        void KillTweens();

        void SetNextAnimStepBase();
    }
}
