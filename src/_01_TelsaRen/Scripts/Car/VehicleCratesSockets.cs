/*
 * Links vehicle crate sockets to item containers: each serialized CrateSocket pairs an index with
 * an ItemContainer and a Socket. When a DragVehicleCrate is placed in a socket, the crate is given
 * the container whose index matches the socket id. Removing the crate clears that link, and this
 * link is what lets the crate refuse to move while its container holds items. Parts of any other
 * type are ignored.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.DragBuilder;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using UnityEngine;

namespace _01_TelsaRen.Scripts.Car
{
        public class VehicleCratesSockets : MonoBehaviour
        {
                [Serializable]
                public class CrateSocket
                {
                    [SerializeField] private int index;
                    [SerializeField] private ItemContainer itemContainer; 
                    [SerializeField] private Socket socket;

                    public int Index => index;

                    public ItemContainer ItemContainer => itemContainer;
                    public Socket Socket => socket;
                }
                
                [SerializeField] 
                private List<CrateSocket> crates;
                
                /// <summary>
                /// Linear search that returns the first entry with that index; any later duplicates
                /// are never found, and an index with no entry gives null.
                /// </summary>
                private CrateSocket GetCrateSocketWithIndex(int index)
                {
                    foreach (var crate in crates)
                    {
                        if (crate.Index == index)
                            return crate;
                    }

                    return null;
                }
                
                public void OnCrateAddedToSocket(int socketId, DragBuilderPart dragBuilderPart, IDragBuilder dragBuilder)
                {
                        if (!(dragBuilderPart is DragVehicleCrate crate))
                                return;
                        // socketId must match a configured CrateSocket index, because the lookup
                        // result is used directly without a null check.
                        crate.AssignContainer(GetCrateSocketWithIndex(socketId).ItemContainer);
                }

                public void OnCrateRemovedFromSocket(int socketId, DragBuilderPart dragBuilderPart, IDragBuilder dragBuilder)
                {
                        if(!(dragBuilderPart is DragVehicleCrate crate))
                                return;
                        
                        // Clears the link no matter which socket the crate leaves; socketId is not
                        // used here.
                        crate.RemoveAssignedContainer();
                }
        }
}
