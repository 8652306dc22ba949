/*
 * Turns its two EntranceTrigger events into cave events. Touching the inner trigger raises
 * PlayerEntered and touching the outer trigger raises PlayerLeft. The state therefore follows
 * whichever trigger the player touched last.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.Terrain.Caves
{
    public class Entrance : MonoBehaviour
    {
        [SerializeField] private EntranceTrigger insideTrigger;
        [SerializeField] private EntranceTrigger outsideTrigger;

        public event Action PlayerEntered;
        public event Action PlayerLeft;

        private void Start()
        {
            insideTrigger.PlayerEntered += OnPlayerEntered;
            outsideTrigger.PlayerEntered += OnPlayerLeft;
        }

        private void OnPlayerEntered()
        {
            PlayerEntered?.Invoke();
        }

        private void OnPlayerLeft()
        {
            PlayerLeft?.Invoke();
        }

        private void OnDestroy()
        {
            insideTrigger.PlayerEntered -= OnPlayerEntered;
            outsideTrigger.PlayerEntered -= OnPlayerLeft;
        }
    }
}
