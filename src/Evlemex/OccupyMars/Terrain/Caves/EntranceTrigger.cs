/*
 * Raises PlayerEntered whenever a collider on the player layer enters this object's trigger.
 */
using System;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Terrain.Caves
{
    public class EntranceTrigger : MonoBehaviour
    {
        public event Action PlayerEntered;
        
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == Values.LayerValue.PLAYER_LAYER)
            {
                PlayerEntered?.Invoke();
            }
        }
    }
}
