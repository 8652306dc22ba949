/*
 * Applies profile data to this actor. When the ALWAYS_RENDER_ENVIROMENT graphics setting is on, it
 * uses the full base application. Otherwise it applies only bones, sex, suit color, patch and suit
 * texture.
 */
using Evlemex.OccupyMars;
using GameSettings = Evlemex.OccupyMars.GameSettings;

namespace PlayerProfile
{
    public class VehicleProfileUpdater : ActorProfileUpdater
    {
        protected override void ApplyProfileData()
        {
            if (Evlemex.OccupyMars.GameSettings.Values.Graphics.ALWAYS_RENDER_ENVIROMENT)
            {
                base.ApplyProfileData();
                // The return keeps the reduced steps below from running again after the full
                // application.
                return;
            }
            CopyBoneListIfNeeded();
            ApplySex();
            ApplySuitColor();
            ApplyPatch();
            ApplySuitTexture();
        }
    }
}
