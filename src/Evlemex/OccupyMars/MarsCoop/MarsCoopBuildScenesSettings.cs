/*
 * Holds two lists of scene paths, one for the server build and one for the client build, as an
 * asset created from the editor menu. Mirror's Scene attribute gives each entry a scene picker.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    [CreateAssetMenu(fileName = "MarsCoopBuildScenesSettings", menuName = "MarsCoop/MarsCoopBuildScenesSettings", order = 1)]
    public class MarsCoopBuildScenesSettings : ScriptableObject
    {
        /// <summary>
        /// need to be the same as server from RoomSystemFacade
        /// </summary>
        [Scene]
        public List<string> ServerScenes;
     
        /// <summary>
        /// need to be the same as client from RoomSystemFacade
        /// </summary>
        [Scene]
        public List<string> ClientScenes;
        
    }
}
