/*
 * Save record that RocketLauncher writes and reads with ES2. It holds the action state as its
 * enum's integer value, which LoadData casts back, plus the ammo count.
 */
namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public class RocketLauncherSaveES2
    {
        public int currentActionState;
        public int ammoAmount;


        public RocketLauncherSaveES2()
        {
        }

        public RocketLauncherSaveES2(RocketLauncher.LauncherActionState currentActionState, int ammoAmount)
        {
            this.currentActionState = (int)currentActionState;
            this.ammoAmount = ammoAmount;
        }
    }
}
