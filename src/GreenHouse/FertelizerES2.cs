/*
 * Serializable save snapshot of a Fertelizer's single output slot: it records whether the waste
 * item object is active and, if so, the fixed name "WasteTank".
 */
using GalveNix;
using Evlemex.OccupyMars.PlantSystem;
using UnityEngine;

namespace Evlemex.OccupyMars.Greenhouses
{
    [System.Serializable]
    public class FertelizerES2
    {
        public bool[] createdItem;
        public string[] createdItemName;

        /// <summary>
        /// The empty constructor leaves both arrays null.
        /// </summary>
        public FertelizerES2()
        {
               
        }

        public FertelizerES2(Fertelizer fertelizer)
        {
            createdItem = new bool[1];
            createdItemName = new string[1];

            if(fertelizer.WasteCreatedItem.gameObject.activeSelf)
            {
                createdItem[0] = true;
                createdItemName[0] = "WasteTank";
            }
            else
            {
                createdItem[0] = false;
                createdItemName[0] = "";
            }
        }
    }
}
