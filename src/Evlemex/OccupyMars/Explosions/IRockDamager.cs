/*
 * Declares callbacks for typed damage applied to a rock, an explosion applied to a rock, and a
 * rock being mined.
 */
using UltimateSurvival;

namespace Evlemex.OccupyMars.Explosions
{
    public interface IRockDamager
    {
        void OnDamageAppliedToRock(EntityEventHandler.DamageType damageType);

        void OnExplosionAppliedToRock();

        void OnRockMined(BaseRockDestroyer rock, EntityEventHandler.DamageType damageType);
    }
}
