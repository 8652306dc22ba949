/*
 * Records every map pin the base map reports as created while subscribed. On Dispose it removes
 * those pins from the map and destroys their objects. Initialize must be called first, or nothing
 * is recorded.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.Minimap;
using UltimateSurvival;
using UnityEngine;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.Scripts.CableSystem
{
    public class MapPinDisposableComponent : IDisposableComponent
    {
        private List<GameObject> spawnedPins = new List<GameObject>();
        private List<MapPin> mapPins = new List<MapPin>();
        
        public void Initialize()
        {
            // Calling Initialize twice subscribes twice, and each pin is then recorded twice.
            MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.BasePanel.BaseMap.OnMapPinCreated += OnMapPinCreated;
        }
        
        private void OnMapPinCreated(GameObject mapPin)
        {
            spawnedPins.Add(mapPin);
            // GetComponentInChildren can return null; such entries are skipped during disposal.
            mapPins.Add(mapPin.GetComponentInChildren<MapPin>());
        }

        public void Dispose()
        {
            // Unsubscribing first stops new pins from being added while the lists are being
            // cleared.
            MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.BasePanel.BaseMap.OnMapPinCreated -= OnMapPinCreated;
            DestroySpawnedPins();
        }
        
                
        private void DestroySpawnedPins()
        {
            // Pins are removed from the map before their GameObjects are destroyed. The null
            // checks use Unity's overloaded comparison, so objects destroyed elsewhere are
            // skipped.
            foreach (var mapPin in mapPins)
            {
                if (mapPin != null)
                {
                    MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.BasePanel.BaseMap.RemovePin(mapPin);
                }
            }
            
            mapPins.Clear();
            
            foreach (var spawnedObject in spawnedPins)
            {
                if (spawnedObject != null)
                {
                    GameObject.Destroy(spawnedObject);
                }
            }

            spawnedPins.Clear();
        }
    }
}
