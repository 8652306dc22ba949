/*
 * Exposes a distance and a free-use limit, each also given in squared form, so callers can compare
 * squared values directly.
 */
namespace Evlemex.OccupyMars.Controllers.Additional.Properties
{
    public interface IDistanceLimiter
    {
        float Distance { get; }

        float DistanceSqr { get; }

        float MaxDistanceToFreeUse { get; }

        float MaxDistanceToFreeUseSqr { get; }
    }
}
