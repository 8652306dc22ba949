/*
 * Holds the save and load state of a quad on top of LightVehicleData. Awake picks the vehicle type
 * from isBroken. SaveGame writes the main record under the enabler's identifier plus VehicleId,
 * and a second record with the "AdditionalData" suffix. GetES2Data and Load choose the record
 * format by save version: versions below 18 use the older type, and newer or unknown ones use the
 * V18 type. After the upgrade builders are restored, the containers load two frames later through
 * a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.DragBuilder;
using UnityEngine;
using UltimateSurvival;

namespace UnityStandardAssets.Vehicles.Car
{
    public class QuadData : LightVehicleData
    {
        public bool IsBroken { get { return isBroken; } }

        [SerializeField]
        private List<ContainerData> containerDatas = new List<ContainerData>();

        [SerializeField]
        private DragBuilderStatic rocketEngineUpgrade;

        [SerializeField]
        private DragBuilderStatic crateUpgrade;
        [SerializeField] private bool isBroken;

        public List<ContainerData> ContainerDatasList { get { return containerDatas; } }

        /// <summary>
        /// Builds a new array from the list on every access.
        /// </summary>
        protected ContainerData[] ContainerDatas { get { return containerDatas.ToArray(); } }

        public DragBuilderStatic RocketEngineUpgrade { get { return rocketEngineUpgrade; } }
        public DragBuilderStatic CrateUpgrade { get { return crateUpgrade; } }

        void Awake()
        {
            if (isBroken)
            {
                vehicleType = VehicleType.BrokenQuad;
                return;
            }

            vehicleType = VehicleType.Quad;
        }

        public void SetItemContainersIds()
        {
            for (int i = 0; i < containerDatas.Count; i++)
            {
                // Example: VehicleId 2 with 3 containers gives QuadContainer6, 7 and 8. Ids stay
                // distinct across quads only while each quad has the same container count.
                int id = VehicleId * containerDatas.Count + i;
                containerDatas[i].id = "QuadContainer" + id;
            }
        }

        protected override void SaveGame()
        {
            // Base state is written first, then the quad record, then the reset data taken from
            // vehicleReset.
            base.SaveGame();
            QuadEnabler ed = (QuadEnabler)Enabler;
            // The second argument records whether the local player's parent is this quad's
            // transform. The Enabler must be a QuadEnabler for the cast above.
            ES2.Save(new QuadDataES2_V18(transform, UltimateSurvival.GameController.LocalPlayer.transform.parent == transform,
                ed.batteryController, ed.jetController,
                GetComponent<UnitVitals>(), ed, ed.BoardController, this, vehicleReset, vehicleId, IsUnlocked), Enabler.identifier + VehicleId);
            ES2.Save(new AdditionalLightVehicleDataES2(vehicleReset), Enabler.identifier + VehicleId + "AdditionalData");
        }

        protected override LightVehicleDataES2 GetES2Data()
        {
            // A null save version is read as the current V18 format.
            int? saveVersion = DataManager.Instance.SaveFileManager.SaveVersion;
            if (saveVersion != null)
            {
                if (saveVersion < 18)
                {
                    return ES2.Load<QuadDataES2>(Enabler.identifier + VehicleId);
                }

                return ES2.Load<QuadDataES2_V18>(Enabler.identifier + VehicleId);
            }

            return ES2.Load<QuadDataES2_V18>(Enabler.identifier + VehicleId);
        }

        public void ResetCratesUI()
        {
            // Skips the base reset when there are no containers.
            if (ContainerDatas == null)
                return;
            if (ContainerDatas.Length == 0)
                return;
            base.ResetCratesUI();
        }

        protected override void Load(LightVehicleDataES2 fromES2, AdditionalLightVehicleDataES2 additionalLightVehicleDataES2)
        {
            base.Load(fromES2, additionalLightVehicleDataES2);
            int? saveVersion = DataManager.Instance.SaveFileManager.SaveVersion;
            if (saveVersion != null)
            {
                if (saveVersion < 18)
                {
                    // The as cast gives null if the loaded record is not a QuadDataES2, so the
                    // version check here must agree with GetES2Data.
                    QuadDataES2 fromES2_quad = fromES2 as QuadDataES2;
                    this.rocketEngineUpgrade.OnLoad(fromES2_quad.rocketEngineUpgrade);
                    this.crateUpgrade.OnLoad(fromES2_quad.crateUpgrade);
                }
                else
                {
                    this.LoadV18(fromES2);
                }
            }
            else
            {
                this.LoadV18(fromES2);
            }

            StartCoroutine(this.LoadContainersData_V4());
        }

        protected void LoadV18(LightVehicleDataES2 fromES2)
        {
            QuadDataES2_V18 fromES2_quad18 = fromES2 as QuadDataES2_V18;
            this.rocketEngineUpgrade.OnLoad(fromES2_quad18.rocketEngineUpgrade);
            this.crateUpgrade.OnLoad(fromES2_quad18.crateUpgrade);
        }

        /// <summary>
        /// Waits two frames after Load, so the containers load after the rest of Load and
        /// everything that runs in those frames.
        /// </summary>
        protected IEnumerator LoadContainersData_V4()
        {
            yield return null;
            yield return null;

            foreach (ContainerData containerData in containerDatas)
            {
                containerData.load();
            }
        }

        void LoadDataFromResetQuad(QuadDataES2_V18 fromES2)
        {
            // Positions go through StandardCords.GetCordsPosition before use, while rotations and
            // flags are copied as stored.
            vehicleReset.VehicleLocationToSetAfterReset = StandardCords.GetCordsPosition(fromES2.VehicleLocationToSetAfterReset);
            vehicleReset.VehicleRotationToSetAfterReset = fromES2.VehicleRotationToSetAfterReset;
            vehicleReset.TrailerPositionToSetAfterReset = StandardCords.GetCordsPosition(fromES2.TrailerLocationToSetAfterReset);
            vehicleReset.TrailerRotationToSetAfterReset = fromES2.TrailerRotationToSetAfterReset;

            vehicleReset.CanResetVehicle = fromES2.CanResetVehicle;
            vehicleReset.CanResetTrailer = fromES2.CanResetTrailer;

            vehicleReset.LastVehicleLocation = StandardCords.GetCordsPosition(fromES2.LastVehicleLocation);
            vehicleReset.LastVehicleRotation = fromES2.LastVehicleRotation;
            vehicleReset.LastTrailerLocation = StandardCords.GetCordsPosition(fromES2.LastTrailerLocation);
            vehicleReset.LastTrailerRotation = fromES2.LastTrailerRotation;
            vehicleReset.IsLastVehicleLocationAndRotationSet = fromES2.IsLastVehicleLocationAndRotationSet;
            vehicleReset.IsLastTrailerLocationAndRotationSet = fromES2.IsLastTrailerLocationAndRotationSet;
        }

        /// <summary>
        /// The parameters are ignored: this only switches the jet upgrade on, and
        /// RemoveRocketEngine below switches it off, both through the QuadEnabler cast.
        /// </summary>
        public void AddRocketEngine(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
        {
            ((QuadEnabler)this.Enabler).jetController.JetUpgradeInstallation(true);
        }

        public void RemoveRocketEngine(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
        {
            ((QuadEnabler)this.Enabler).jetController.JetUpgradeInstallation(false);
        }
    }
}
