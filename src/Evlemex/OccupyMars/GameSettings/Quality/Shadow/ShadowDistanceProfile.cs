/*
 * Shadow distance option profile whose elements each carry a distance and a near plane offset.
 * Both lookups first search by the given id, then fall back to the default profile id, then to 0.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality.Shadow
{
    [Serializable]
    public class ShadowDistanceProfile : BaseQualityOptionProfile<ShadowDistanceProfileElement>
    {
        /// <summary>
        /// Get the given profile shadow distance.
        /// </summary>
        /// <param name="id">Profile id</param>
        public int GetDistanceByProfileId(int id)
        {
            foreach (ShadowDistanceProfileElement profile in elements)
            {
                if (profile.Id == id)
                {
                    return profile.Distance;
                }
            }

            // Second pass, reached when the requested id is absent: for example, id 7 missing with
            // a default of 2 returns entry 2's distance.
            foreach (ShadowDistanceProfileElement profile in elements)
            {
                if (profile.Id == defaultProfileId)
                {
                    return profile.Distance;
                }
            }

            // Reached only when neither id matches, which includes an empty list.
            return 0;
        }

        /// <summary>
        /// Get the given profile near plane offset.
        /// </summary>
        /// <param name="id">Profile id</param>
        public int GetNearPlaneOffsetByProfileId(int id)
        {
            foreach (ShadowDistanceProfileElement profile in elements)
            {
                if (profile.Id == id)
                {
                    return profile.NearPlaneOffset;
                }
            }

            foreach (ShadowDistanceProfileElement profile in elements)
            {
                if (profile.Id == defaultProfileId)
                {
                    return profile.NearPlaneOffset;
                }
            }

            // Same zero fallback as the distance lookup.
            return 0;
        }
    }
}
