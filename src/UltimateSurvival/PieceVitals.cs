/*
 * Gives placed building pieces their health, map-icon, info-panel and save behaviour on top of
 * UnitVitals. Map colouring and the detailed info panel are routed through per-piece UnityEvents,
 * so each prefab picks its listeners, and child pieces can forward those events to the nearest
 * PieceVitals above them. Successful health changes schedule a delayed refreshSave, which writes
 * BuildingData either relative to a parent BuildingPiece or standalone. Antenna pieces wire their
 * own power hub listeners. A piece flagged addToPieceVitalsList joins a shared list when its build
 * completes and leaves it when destroyed.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Minimap;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace UltimateSurvival
{
    public class PieceVitals : UnitVitals, IErrorOffsetSnapper
    {
		/// <summary>
		/// When true, Try_ChangeHealth rejects every health change before any other check is made.
		/// </summary>
		[SerializeField]
		private bool disableChangingHP = false;
		[SerializeField]
        private bool hpChangedInPreviousVersion = false;
        [SerializeField]
        private float oldHPValue = 0;
        [SerializeField]
        private int saveVersionBefore;
        /// <summary>
        /// PositionOffsetError is the largest world-space distance onUpgradeDeath accepts when
        /// matching a socket to a removed piece.
        /// </summary>
        [SerializeField]
		private float positionOffsetError = 0.01f;
        [SerializeField]
		private float rotationOffsetError = 0.01f;
		public float PositionOffsetError { get => positionOffsetError; set => positionOffsetError = value; }
        public float RotationOffsetError { get => rotationOffsetError; set => rotationOffsetError = value; }
        public bool DisableChangingHP { get => disableChangingHP; set => disableChangingHP = value; }
        public bool HPChangedInPreviousVersion => hpChangedInPreviousVersion;
        public float OldHPValue => oldHPValue;
        public int SaveVersionBefore => saveVersionBefore;

        [Header("Map icon section")]
        public SpriteRenderer statusSprite;
        /// <summary>
        /// When set, Awake arranges for the piece to join
        /// GameControllerSecond.allStandalonePieceVitals once its build completes; OnDestroy
        /// removes it again.
        /// </summary>
        public bool addToPieceVitalsList;

        /// <summary>
        /// Invoked at the end of setMapDetailedInfo so each prefab's listeners can fill or hide the
        /// remaining rows; the setMapDetailedInfoHide methods match this signature.
        /// </summary>
        [SerializeField]
        public OnDetailedInfo DoOnDetailedInfo;
        /// <summary>
        /// The three colour events are raised by spriteEnergy, spriteWater and spriteOxygen with
        /// this piece as the argument.
        /// </summary>
        [SerializeField]
        public OnSpriteColor DoOnPowerSpriteColor;
        [SerializeField]
        public OnSpriteColor DoOnWaterSpriteColor;
        [SerializeField]
        public OnSpriteColor DoOnOxygenSpriteColor;

        [Serializable]
        public class OnDetailedInfo : UnityEvent<PieceVitals, BasePanel> { }
        [Serializable]
        public class OnSpriteColor : UnityEvent<PieceVitals> { }

        [SerializeField]
        protected BuildingPiece buildingPiece;
        public BuildingPiece BuildingPiece { get => buildingPiece; set => buildingPiece = value; }

        [SerializeField]
        protected Monitor2 remotePanel;

        /// <summary>
        /// When true, refreshSave returns before writing any BuildingData.
        /// </summary>
        [SerializeField]
        protected bool notSavable;

        public void spriteNoColor()
        {
            if (!statusSprite)
            {
                return;
            }
            statusSprite.color = Color.white;
        }

        /// <summary>
        /// Maps 0..1 onto a red-yellow-green ramp: 0.25 gives (1, 0.5, 0) and 0.75 gives (0.5, 1,
        /// 0). Values outside 0..1 are not clamped here.
        /// </summary>
        public void spriteColorFromParameter(float parameter)  // t = 0 RED, 0.5 YELLOW, 1.0 GREEN
        {
            if (!statusSprite)
            {
                return;
            }
            if (parameter > 0.5f)
            {
                statusSprite.color = new Color(-2.0f * parameter + 2.0f, 1.0f, 0.0f);
            }
            else
            {
                statusSprite.color = new Color(1.0f, 2.0f * parameter, 0.0f);
            }
        }

        public virtual void spriteRadiation()
        {
            spriteNoColor();
        }

        /// <summary>
        /// Uses the health fraction; for example, 50 health out of 200 gives 0.25, which is
        /// coloured orange (1, 0.5, 0).
        /// </summary>
        public virtual void spriteStructure()
        {
            spriteColorFromParameter(Entity.Health.Get() / m_MaxHealth);
        }

        public virtual void spritePressure()
        {
            spriteNoColor();
        }

        /// <summary>
        /// Its single PieceVitals parameter matches OnSpriteColor, so it can be hooked up as a
        /// listener that clears the colour.
        /// </summary>
        public virtual void spriteNoColorPiece(PieceVitals vitals)
        {
            spriteNoColor();
        }

        public virtual void spriteOxygen()
        {
            DoOnOxygenSpriteColor.Invoke(this);
        }

        public virtual void spriteEnergy()
        {
            DoOnPowerSpriteColor.Invoke(this);
        }
        public virtual void spriteWater()
        {
            DoOnWaterSpriteColor.Invoke(this);
        }

        /// <summary>
        /// Returns false and leaves the panel untouched until build progress reaches CompletMax.
        /// Otherwise it shows HP to one decimal, such as "75.0 / 100.0", hides the pressure,
        /// radiation and all-building power rows, and lets the DoOnDetailedInfo listeners adjust
        /// the rest.
        /// </summary>
        public virtual bool setMapDetailedInfo(BasePanel basePanel)
        {
            if (buildStepByStepBase.Progres < buildStepByStepBase.CompletMax)
            {
                return false;
            }
            basePanel.BuildingInfoPanel.SetValueHPText(true, Entity.Health.Get().ToString("F1") + " / " + m_MaxHealth.ToString("F1"));
            basePanel.BuildingInfoPanel.SetValuePressureText(false, "");
            basePanel.BuildingInfoPanel.SetValueRadiationText(false, "");
            basePanel.BuildingInfoPanel.SetValuePowerAllBuildingText(false, "");
            DoOnDetailedInfo.Invoke(this, basePanel);
            return true;
        }

        /// <summary>
        /// A DoOnDetailedInfo listener that hides the oxygen, water and methane storage rows.
        /// </summary>
        public void setMapDetailedInfoHideStorage(PieceVitals vitals, BasePanel basePanel)
        {
            basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
        }

        public void setMapDetailedInfoHideWater(PieceVitals vitals, BasePanel basePanel)
        {
            basePanel.BuildingInfoPanel.SetValueWaterText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
        }

        public void setMapDetailedInfoHideOxygen(PieceVitals vitals, BasePanel basePanel)
        {
            basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
        }

        public void setMapDetailedInfoHideMethane(PieceVitals vitals, BasePanel basePanel)
        {
            basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
        }

        public void setMapDetailedInfoHidePower(PieceVitals vitals, BasePanel basePanel)
        {
            basePanel.BuildingInfoPanel.SetValuePowerText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazinePowerText(false, "");
        }

        /// <summary>
        /// These forwarders start the search at transform.parent, so they skip this object's own
        /// PieceVitals. They pass the original vitals on, so the parent's listeners act on the
        /// child.
        /// </summary>
        public void spriteParentOxygen(PieceVitals vitals)
        {
            transform.parent.GetComponentInParent<PieceVitals>().DoOnOxygenSpriteColor.Invoke(vitals);
        }

        public void spriteParentEnergy(PieceVitals vitals)
        {
            transform.parent.GetComponentInParent<PieceVitals>().DoOnPowerSpriteColor.Invoke(vitals);
        }

        public void spriteParentWater(PieceVitals vitals)
        {
            transform.parent.GetComponentInParent<PieceVitals>().DoOnWaterSpriteColor.Invoke(vitals);
        }

        public void setParentMapDetailedInfo(PieceVitals vitals, BasePanel basePanel)
        {
            transform.parent.GetComponentInParent<PieceVitals>().DoOnDetailedInfo.Invoke(vitals, basePanel);
        }

        public Monitor2 GetRemotePanel()
        {
            return remotePanel;
        }

        /// <summary>
        /// HideStatus and ShowStatus toggle the status sprite and the range sprite together. They
        /// use buildingPiece, which Awake fills from a sibling component when it is left
        /// unassigned.
        /// </summary>
        public void HideStatus()
        {
            if (statusSprite)
            {
                statusSprite.gameObject.SetActive(false);
            }
            if (buildingPiece.RemoteRangeBuilding)
            {
                buildingPiece.RemoteRangeBuilding.HideRangeSprite();
            }
        }

        public void ShowStatus()
        {
            if (statusSprite)
            {
                statusSprite.gameObject.SetActive(true);
            }
            if (buildingPiece.RemoteRangeBuilding)
            {
                buildingPiece.RemoteRangeBuilding.ShowRangeSprite();
            }
        }

        /// <summary>Runs while the piece's health regenerates; while it runs the saved state is refreshed first.</summary>
        protected Coroutine regenerationCor;

        /// <summary>
        /// In any other case nothing is written here, and the saved state is whatever the last
        /// refreshSave produced.
        /// </summary>
        public override void onSave()
        {
            if (regenerationCor != null || IsForcedToSave)  // if it's needed, statut has to be actualized before saving
            {
                refreshSave();
            }
        }

        /// <summary>
        /// The subscription is made only when buildStepByStepBase is set, and the cast assumes its
        /// concrete type is BuildStepByStep.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            if (buildingPiece == null)
            {
                buildingPiece = GetComponent<BuildingPiece>();
            }
            if (addToPieceVitalsList && buildStepByStepBase)
            {
                (buildStepByStepBase as BuildStepByStep).OnBuildComplete += addToAllStandalonePieceVitals;

            }
        }
        /// <summary>
        /// The handler unsubscribes itself after adding the piece, so later OnBuildComplete events
        /// cannot add it to the list twice.
        /// </summary>
        public virtual void addToAllStandalonePieceVitals()
        {
            MonoSingleton<GameControllerSecond>.Instance.allStandalonePieceVitals.Add(this);

            (buildStepByStepBase as BuildStepByStep).OnBuildComplete -= addToAllStandalonePieceVitals;

        }
        //HEALTH PUBLIC METHODS

        public override bool Try_ChangeHealth(HealthEventData healthEventData, EntityEventHandler.DamageType damageType, bool canKill)
        {
            // The checks run in order: the disable flag first, then Normal damage is refused until
            // the piece is Builded. Other damage types pass even while the piece is under
            // construction.
            if (disableChangingHP)
            {
                return false;
            }
            if (damageType == EntityEventHandler.DamageType.Normal && BuildingPiece.State != PieceState.Builded)
            {
                return false;
            }

            bool damaged = base.Try_ChangeHealth(healthEventData, damageType, canKill);

            //The save is updated only with a 1.4 second delay,
            //for combat situations when it is damaged by the enemy several times in a very short time.
            if (damaged == true)
            {
                // Each successful change restarts the timer. Three hits 0.5 s apart therefore
                // produce one refreshSave, 1.4 s after the last hit.
                CancelInvoke(nameof(refreshSave));
                Invoke(nameof(refreshSave), 1.4f);
            }

            return damaged;
        }

        public override void basicDeathMethod()
        {
            // Any pending delayed save is cancelled so no data is written after death. Items go
            // back to the inventory before the base death handling runs.
            CancelInvoke(nameof(refreshSave));
            ReturnAllItemsToInventory();
            base.basicDeathMethod();
        }

        // POWER HUBS AND PLUGS METHODS

        public override void GetPowerHubsAndSetListeners()
        {
            // Antenna pieces are matched by name. They collect their hubs, including inactive
            // children, and subscribe to supply changes themselves. All other pieces use the base
            // wiring.
            if (BuildingPiece.Name == "Antenna_Small" || BuildingPiece.Name == "Antenne_Medium" || BuildingPiece.Name == "Antenne_Large")
            {
                List<ElecSubsUnit<PowerDragCable, SinglePowerDevice, SingleSectionManager, PowerHubManager, PowerContainer>> listOfDevices = new List<ElecSubsUnit<PowerDragCable, SinglePowerDevice, SingleSectionManager, PowerHubManager, PowerContainer>>();
                GetComponentsInChildren(true, powerHubsList);
                for (int i = 0; i < powerHubsList.Count; i++)
                {
                    // listOfDevices removes duplicates among devices shared by several hubs, so
                    // each device gets its two listeners only once.
                    if (!listOfDevices.Contains(powerHubsList[i].currentDevice))
                    {
                        listOfDevices.Add(powerHubsList[i].currentDevice);
                        powerHubsList[i].currentDevice.isSupplied.AddChangeListener(setPlugStatusBySupply);
                        powerHubsList[i].currentDevice.isSupplied.AddChangeListener(Checkt5GNetwork);
                    }
                    for (int a = 0; a < powerHubsList[i].plugs.Count; a++)
                    {
                        // Only the first plug of each hub can become the fuse socket. A later hub
                        // with a fused first plug overwrites the field.
                        if (a == 0 && powerHubsList[i].plugs[a] is PowerPlugSocketWithFuse)
                        {
                            powerPlugSocketWithFuse = powerHubsList[i].plugs[a] as PowerPlugSocketWithFuse;
                        }
                        // Every plug of every hub is initialised with this piece.
                        powerHubsList[i].plugs[a].Init(this);
                    }
                }
            }
            else
            {
                base.GetPowerHubsAndSetListeners();
            }
        }
        
        /// <summary>
        /// Removes only the 5G listener and leaves setPlugStatusBySupply attached. A device shared
        /// by several hubs gets one removal call per hub.
        /// </summary>
        public override void Unset5GListener()
        {
            for (int i = 0; i < powerHubsList.Count; i++)
            {
                powerHubsList[i].currentDevice.isSupplied.RemoveChangeListener(Checkt5GNetwork);
            }
        }

        private void Checkt5GNetwork()
        {
            UltimateSurvivalMod.GameControllerSecond.Achievements.Check5GNetWork();
        }

        // PUBLIC METHODS

        public override void refreshSave()
        {
            if (notSavable)
            {
                return;
            }

            // A piece parented under another BuildingPiece is saved relative to that parent; any
            // other piece is saved standalone. Either way the force flag is cleared afterwards.
            if(transform.parent != null && transform.parent.TryGetComponent<BuildingPiece>(out BuildingPiece _parentpiece))
            {
                BuildingData.CreateDataInside(BuildingPiece.ID, transform, _parentpiece, BuildingPiece.buildingColor);
            }
            else
            {
                BuildingData.CreateData(BuildingPiece.ID, transform, BuildingPiece.buildingColor);
            }
            IsForcedToSave = false;
        }

        // SYSTEM METHODS

        protected override void OnDestroy()
        {
            if (buildingPiece != null)
            {
                if (BuildingPiece.Name == "Antenna_Small" || BuildingPiece.Name == "Antenne_Medium" || BuildingPiece.Name == "Antenne_Large")
                {
                    GetPowerHubsAndSetListeners();
                }
            }
            base.OnDestroy();
            // This mirrors addToAllStandalonePieceVitals. If the build never completed, the piece
            // is not in the list and List.Remove simply returns false.
            if (addToPieceVitalsList && MonoSingleton<GameControllerSecond>.Instance != null)
            {
                MonoSingleton<GameControllerSecond>.Instance.allStandalonePieceVitals.Remove(this);
            }
        }

        /// <summary>
        /// Acts only on completed builds. Trash objects that carry a ResourcesSourcue become
        /// dynamic with physics enabled, and any others are ignored. When no trash objects are
        /// configured, the build step drops its items instead.
        /// </summary>
        public override void fillRSDynamicByMatUseNatural()
        {
            if (buildStepByStepBase && buildStepByStepBase.Progres >= buildStepByStepBase.CompletMax)
            {
                if (trashObjects.Length != 0)
                {
                    foreach (GameObject o in trashObjects)
                    {
	                    if (o.TryGetComponent<ResourcesSourcue>(out var resourceSource))
	                    {
		                    resourceSource.SetDynamic();
		                    resourceSource.EnableRigid();
	                    }
                    }
                }
                else
                {
                    buildStepByStepBase.dropAllItems();
                }
            }
        }
        /// <summary>
        /// Finds the first child socket whose offset for this piece name, converted to world space,
        /// lies within PositionOffsetError of the removed piece, and decrements its count once. For
        /// example, a socket at the origin with offset (1,0,0) and no rotation or scale matches a
        /// piece at (1,0.005,0), since 0.005 &lt; 0.01.
        /// </summary>
        public void onUpgradeDeath(BuildingPiece _build)
        {
            Socket[] array = GetComponentsInChildren<Socket>();
	        foreach (Socket socket in array)
	        {
		        if (socket.GetPieceOffsetByName(_build.Name, out var offset) && Vector3.Distance(_build.transform.position, socket.transform.position + socket.transform.TransformVector(offset.PositionOffset)) < PositionOffsetError)
                {
			        socket.howManyPieceIsPlaced--;
			        return;
		        }
	        }
        }
    }
}
