/*
 * Empty virtual hooks that BuildingRoomCreator calls after a play-time build and after a load.
 */
using Evlemex.OccupyMars.IntroBaseNewSystem;
using UnityEngine;

namespace Evlemex.OccupyMars.BuildingRoomSystem.Tools
{
    public class BuildingRoomCreatorElecSubs : MonoBehaviour
    {
        public virtual void Init()
        {

        }

        public virtual void InitOnPlayLoad()
        {

        }
    }
}
