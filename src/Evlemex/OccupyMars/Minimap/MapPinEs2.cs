/*
 * Flat save record of one map pin; MapPin.InitFromLoad reads it back.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Minimap
{
    public class MapPinEs2
    {
        public int id;
        public string name;
        public CordsES2 position;
        public int iconId;
        public int trackColor;
        public int specialConditionTracking;
        public int positionInList;

        public MapPinEs2()
        {

        }

        public MapPinEs2(MapPin mapPin)
        {
            id = mapPin.Id;
            name = mapPin.TextName;
            // Position is taken from the pin's parent, the same transform InitFromLoad moves when
            // loading.
            position = new CordsES2(StandardCords.GetCordsPosition(mapPin.transform.parent.position, false));
            iconId = mapPin.IconId;
            trackColor = (int)mapPin.TrackButtonColor;
            if (mapPin.SpecialConditionTracking != null)
            {
                specialConditionTracking = (int)mapPin.SpecialConditionTracking.SpecialConditionTrackingType;
            }
            else
            {
                // -1 means no special tracking, and below it means no list element; InitFromLoad
                // checks for this value.
                specialConditionTracking = -1;
            }
            if (mapPin.ListElement != null)
            {
                positionInList = mapPin.PositionInList;
            }
            else
            {
                positionInList = -1;
            }
        }
    }
}
