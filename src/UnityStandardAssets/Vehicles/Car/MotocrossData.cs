/*
 * Motocross variant of the light vehicle data: Awake sets the type, saving adds a V18 record and
 * the additional reset data after the base battery save, and loading reads the pre-18 or V18
 * record depending on the save file version.
 */
using GDX.Collections;
using Newtonsoft.Json;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Rover;
using PELLANOR.VehiclePhysics2;
using UltimateSurvival;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class MotocrossData : LightVehicleData
    {
        private void Awake()
        {
            vehicleType = VehicleType.Motocross;
        }

        /// <summary>
        /// Writes the main record under Enabler.identifier + VehicleId, the key that LoadGame
        /// checks before loading.
        /// </summary>
        protected override void SaveGame()
        {
            base.SaveGame();
            
            MotocrossEnabler enabler = (MotocrossEnabler)Enabler;
            var data = new MotocrossDataES2_V18(
                transform,
                GameController.LocalPlayer.transform.parent == transform, 
                enabler.batteryController,
                GetComponent<VehicleUnitVitals>(),
                enabler,
                enabler.BoardController,
                vehicleReset,
                vehicleId, 
                IsUnlocked);
            ES2.Save(data, Enabler.identifier + VehicleId);
            
            var additionalData = new AdditionalLightVehicleDataES2(vehicleReset);
            ES2.Save(additionalData, Enabler.identifier + VehicleId + "AdditionalData");
        }

        /// <summary>
        /// Saves below version 18 load the older record type; every later version loads V18.
        /// </summary>
        protected override LightVehicleDataES2 GetES2Data()
        {
            switch (DataManager.Instance.SaveFileManager.SaveVersion)
            {
                case var value when value < 18:
                    return ES2.Load<MotocrossDataES2>(Enabler.identifier + VehicleId);
                default:
                    return ES2.Load<MotocrossDataES2_V18>(Enabler.identifier + VehicleId);
            }
            
        }
    }
}
