/*
 * Save record for a rack, holding one BatteryRackSocketES2 entry per populated socket it is given.
 * The parameterless constructor leaves populatedSocketsInfo null.
 */
using System.Collections.Generic;
using UltimateSurvival;

namespace Evlemex.OccupyMars.Buildings.BatteryRack
{
    public class BatteryRackES2
    {
        public List<BatteryRackSocketES2> populatedSocketsInfo;
        public BatteryRackES2(List<BatteryRackSocket> populatedSockets)
        {
            populatedSocketsInfo = new List<BatteryRackSocketES2>();
            foreach (var populatedSocket in populatedSockets)
            {
                populatedSocketsInfo.Add(new BatteryRackSocketES2(populatedSocket));
            }
        }

        public BatteryRackES2()
        {
        }
    }
}
