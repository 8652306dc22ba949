using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events; //we need it to use unity events
using UltimateSurvivalMod;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine.Serialization;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	public class BuildingRoom : MonoBehaviour
	{
		public int NumberOfRoomsDamaged {
			get {
				return numberOfRoomsDamaged;
			}
			set {
				numberOfRoomsDamaged = value;
			}
		}
		public bool InsidesActive {
			get {
				return insidesActive;
			}
			set {
				insidesActive = value;
			}
		}
		public List<AirlockBase> Airlocks
		{
			get
			{
				return airlocks;
			}
			set
			{
				airlocks = value;
			}
		}
		public BuildingHolder Building
		{
			get
			{
				return building;
			}
			set
			{
				building = value;
			}
		}
		public bool SwapWithIn
		{
			get
			{
				return swapWithIn;
			}
			set
			{
				swapWithIn = value;
			}
		}
		public bool SwapWithOut
		{
			get
			{
				return swapWithOut;
			}
			set
			{
				swapWithOut = value;
			}
		}
        public List<GameObject> FireObj {
            get {
                return fireObj;
            }
        }
        public int TotalVolume {
            get {
                return totalVolume;
            }
        }
        public bool HasInsideState
        {
            get
            {
                return hasInsideState;
            }
            set
            {
                hasInsideState = value;
            }
        }
        public List<PieceParameters> Pieces {
            get {
                return pieces;
            }
        }

        protected List<PieceParameters> pieces = new List<PieceParameters>();

        [ContextMenu("showPress")]
        public void showPress(){Debug.Log(getPressure());}

        [ContextMenu("showTemp")]
        public void showTemp(){Debug.Log(getTemperature());}
        #region TotalValues
        protected Value<float> totalPressure = new Value<float>(0);
        protected Value<float> totalTemperature = new Value<float>(15f);
        #endregion
        protected BuildingHolder building;
        protected bool hasInsideState = false;
        protected List<GameObject> fireObj = new List<GameObject>(); //spawned fire object, is set there by PieceHandler
        protected List<BasePlantController> basePlantControllers = new List<BasePlantController>(); //plants of the pieces of this room
        protected int totalVolume = 0; //sum of its objects volumes
        // true if this event is started, if there is any problem, reset it by function stopPress and start it by function startPress
        protected bool pressureEventStarted = false; 
        protected bool temperatureEventStarted = false;
        protected bool swapWithOut = false;
        protected bool swapWithIn = false;
        protected bool isPlayerInside = false;
        protected bool isPlayerInsideToSave = false;
        protected SinglePowerDevice deviceForTemperatureEvent = null;
        protected List<AirlockBase> airlocks = new List<AirlockBase>();
        protected EntityEventHandler entityEventHandler = null;
        protected bool insidesActive = false;
        protected int numberOfRoomsDamaged = 0;

        private void Awake()
        {
            #if UNITY_EDITOR
            if (Application.isPlaying)
            {
            #endif
                setTemperature(GameControllerSecond.unistorm.Temperature);
                HasInsideState = true;
            #if UNITY_EDITOR
            }
            #endif
        }

        /// <summary>
        /// set events for changing pressure and temperature
        /// </summary>
        public void Start()
        {
            #if UNITY_EDITOR
            if (Application.isPlaying)
            {
            #endif
            startPressureCor();
            startTemperatureCor();
            GameControllerSecond.unistorm.OnTemperatureChangeEvent.AddListener(startTemperatureCor);
            #if UNITY_EDITOR
            }
            #endif
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
            if (deviceForTemperatureEvent != null)
                deviceForTemperatureEvent.valueGainedPer10Min.RemoveChangeListener(startTemperatureCor);
            if (GameControllerSecond.unistorm)
                GameControllerSecond.unistorm.OnTemperatureChangeEvent.RemoveListener(startTemperatureCor);
            global::MainTimeControler.OneMinuteUpdateEvent -= modifyTemperature;
            global::MainTimeControler.forceBefore10MinuteEvent -= modifyTemperature10x;
            global::MainTimeControler.OneMinuteUpdateEvent -= ChangePressure;
            global::MainTimeControler.forceBefore10MinuteEvent -= ChangePressure10x;
        }

        /// <summary>
        /// Decompress rooms while not equal pressure
        /// </summary>
        public void Decompress(BuildingRoom secondRoom,AirlockBase airlock)
        {
            if (HasInsideState)
            {
                if (secondRoom.HasInsideState)
                    DecompressBothRoomHasInsideState(this,secondRoom,airlock);
                else
                    DecompressOneRoomHasInsideState(this,secondRoom,airlock);
            }
            else
            {
                if (secondRoom.HasInsideState)
                {
                    DecompressOneRoomHasInsideState(secondRoom, this,airlock);
                }
            }
        }
        
        protected static void DecompressOneRoomHasInsideState(BuildingRoom roomWithInsideState, BuildingRoom roomWithoutInsideState, AirlockBase airlock)
        {
            if (roomWithInsideState.totalVolume > 0)
            {
                roomWithInsideState.setPressure(Mathf.Clamp(roomWithInsideState.getPressure() - Values.BuildSystemValue.ROOM_PRESSURE_DECOMPRESS / roomWithInsideState.totalVolume, 0, 100));
            }
            else
            {
                roomWithInsideState.setPressure(0);
            }
            //check when it is the end to stop decompress
            if (roomWithInsideState.getPressure() == 0)
                airlock.stopDecompress();
        }
        
        protected static void DecompressBothRoomHasInsideState(BuildingRoom firstRoomWithInsideState, BuildingRoom secondRoomWithInsideState, AirlockBase airlock)
        {
            if (firstRoomWithInsideState.getPressure() > secondRoomWithInsideState.getPressure())
            {
                DecompressBothRoomHasInsideStateChangePressure(firstRoomWithInsideState, secondRoomWithInsideState, airlock);
            }
            else if (firstRoomWithInsideState.getPressure() < secondRoomWithInsideState.getPressure())
            {
                DecompressBothRoomHasInsideStateChangePressure(secondRoomWithInsideState, firstRoomWithInsideState, airlock);
            }
            else
            {
                airlock.stopDecompress();
            }
        }

        protected static void DecompressBothRoomHasInsideStateChangePressure(BuildingRoom roomWithHigherPressure, BuildingRoom roomWithLowerPressure, AirlockBase airlock)
        {
            float maxVal = roomWithHigherPressure.getPressure();
            if (roomWithLowerPressure.totalVolume > 0)
                roomWithLowerPressure.setPressure(Mathf.Clamp(roomWithLowerPressure.getPressure() + Values.BuildSystemValue.ROOM_PRESSURE_DECOMPRESS / roomWithLowerPressure.totalVolume, 0, maxVal));
            else
                roomWithLowerPressure.setPressure(maxVal);
            //check when it is the end to stop decompress
            if (Mathf.Approximately(roomWithLowerPressure.getPressure(), maxVal))
                airlock.stopDecompress();
        }

        /// <summary>
        /// equalize pressure and temperature of this room and the second room
        /// </summary>
        /// <param name="secondRoom"></param>
        public void swapPressureAndTemperature(BuildingRoom secondRoom)
        {
            float totalValue = totalVolume + secondRoom.totalVolume;
            if (totalValue != 0)
            {
                if (HasInsideState)
                {
                    if (secondRoom.HasInsideState)
                    {
                        SwapWithIn = true;
                        secondRoom.SwapWithIn = true;
                        if (getPressure() > secondRoom.getPressure())
                        {
                            //higher pressure
                            float equalPress = getPressure() * (totalVolume / totalValue) + secondRoom.getPressure() * (secondRoom.totalVolume / totalValue);
                            if (totalVolume > 0)
                                setPressure(Mathf.Clamp(getPressure() - 8000f / totalVolume, equalPress, 100));
                            else
                                setPressure(equalPress);
                            if (secondRoom.totalVolume > 0)
                                secondRoom.setPressure(Mathf.Clamp(secondRoom.getPressure() + 8000f / secondRoom.totalVolume, 0, equalPress));
                            else
                                secondRoom.setPressure(equalPress);
                        }
                        else if (getPressure() < secondRoom.getPressure())
                        {
                            //lower pressure
                            float equalPress = getPressure() * (totalVolume / totalValue) + secondRoom.getPressure() * (secondRoom.totalVolume / totalValue);
                            if (totalVolume > 0)
                                setPressure(Mathf.Clamp(getPressure() + 8000f / totalVolume, 0, equalPress));
                            else
                                setPressure(equalPress);
                            if (secondRoom.totalVolume > 0)
                                secondRoom.setPressure(Mathf.Clamp(secondRoom.getPressure() - 8000f / secondRoom.totalVolume, equalPress, 100));
                            else
                                secondRoom.setPressure(equalPress);
                        }

                        if (getTemperature() > secondRoom.getTemperature())
                        {
                            //higher temperature
                            float equalTemp = getTemperature() * (totalVolume / totalValue) + secondRoom.getTemperature() * (secondRoom.totalVolume / totalValue);
                            if (totalVolume > 0)
                                setTemperature(Mathf.Clamp(getTemperature() - 5000f / totalVolume, equalTemp, Values.BuildSystemValue.TARGET_TEMPERATURE)); //max 21°C
                            else
                                setTemperature(equalTemp);
                            if (secondRoom.totalVolume > 0)
                                secondRoom.setTemperature(Mathf.Clamp(secondRoom.getTemperature() + 5000f / secondRoom.totalVolume, secondRoom.getTemperature(), equalTemp));
                            else
                                secondRoom.setTemperature(equalTemp);
                        }
                        else if (getTemperature() < secondRoom.getTemperature())
                        {
                            //lower temperature
                            float equalTemp = getTemperature() * (totalVolume / totalValue) + secondRoom.getTemperature() * (secondRoom.totalVolume / totalValue);
                            if (totalVolume > 0)
                                setTemperature(Mathf.Clamp(getTemperature() + 5000f / totalVolume, getTemperature(), equalTemp));
                            else
                                setTemperature(equalTemp);
                            if (secondRoom.totalVolume > 0)
                                secondRoom.setTemperature(Mathf.Clamp(secondRoom.getTemperature() - 5000f / secondRoom.totalVolume, equalTemp, Values.BuildSystemValue.TARGET_TEMPERATURE)); //max temperature is 21°C
                            else
                                secondRoom.setTemperature(equalTemp);
                        }
                    }
                    else
                    {
                        SwapWithOut = true;
                        if (totalVolume > 0)
                        {
                            setPressure(Mathf.Clamp(getPressure() - Values.BuildSystemValue.ROOM_PRESSURE_DROP_OUTSIDE / totalVolume, 0, 100));
                            setTemperature(Mathf.Clamp(getTemperature() - Values.BuildSystemValue.ROOM_TEMPERATURE_DROP_OUTSIDE / totalVolume, GameControllerSecond.unistorm.Temperature, Values.BuildSystemValue.TARGET_TEMPERATURE));
                        }
                        else
                        {
                            setPressure(0);
                            secondRoom.setTemperature(GameControllerSecond.unistorm.Temperature);
                        }
                    }
                }
                else
                {
                    if (secondRoom.HasInsideState)
                    {
                        secondRoom.SwapWithOut = true;
                        if (secondRoom.totalVolume > 0)
                        {
                            secondRoom.setPressure(Mathf.Clamp(secondRoom.getPressure() - Values.BuildSystemValue.ROOM_PRESSURE_DROP_OUTSIDE / secondRoom.totalVolume, 0, 100));
                            secondRoom.setTemperature(Mathf.Clamp(secondRoom.getTemperature() - Values.BuildSystemValue.ROOM_TEMPERATURE_DROP_OUTSIDE / secondRoom.totalVolume, GameControllerSecond.unistorm.Temperature, Values.BuildSystemValue.TARGET_TEMPERATURE));
                        }
                        else
                        {
                            secondRoom.setPressure(0);
                            secondRoom.setTemperature(GameControllerSecond.unistorm.Temperature);
                        }
                    }
                }
            }
            else
            {
                if (HasInsideState)
                {
                    if (secondRoom.HasInsideState)
                    {
                        SwapWithIn = true;
                        secondRoom.SwapWithIn = true;
                        setPressure(100);
                        secondRoom.setPressure(100);
                        if (Pieces[0].powerDevice.isEnoughValue())
                        {
                            setTemperature(Values.BuildSystemValue.TARGET_TEMPERATURE);
                            secondRoom.setTemperature(Values.BuildSystemValue.TARGET_TEMPERATURE);
                        }
                        else
                        {
                            setTemperature(GameControllerSecond.unistorm.Temperature);
                            secondRoom.setTemperature(GameControllerSecond.unistorm.Temperature);
                        }
                    }
                    else
                    {
                        SwapWithOut = true;
                        setPressure(0);
                        secondRoom.setTemperature(GameControllerSecond.unistorm.Temperature);
                    }
                }
                else
                {
                    if (secondRoom.HasInsideState)
                    {
                        SwapWithOut = true;
                        secondRoom.setPressure(0);
                        secondRoom.setTemperature(GameControllerSecond.unistorm.Temperature);
                    }
                }
            }
        }

        /// <summary>
        /// Add imput piece in this room (and set room in pieceHandler)
        /// </summary>
        public void AddPiece(PieceParameters piece, int indexOfRoomInPiece = 0)
        {
            if (!piece)
            {
                Debug.Log("NULL reference!");
                return;
            }
            piece.RoomHandler.Rooms[indexOfRoomInPiece] = this;
            if (piece.BuildingPiece.airlock)
            {
                if (airlocks.Contains(piece.BuildingPiece.airlock))
                    return;
                airlocks.Add(piece.BuildingPiece.airlock);
            }
            Pieces.Add(piece);
            if (this.Building)
                Building.AddPiece(piece.BuildingPiece);
            if (piece.powerDevice && !deviceForTemperatureEvent)
            {
                deviceForTemperatureEvent = piece.powerDevice;
                piece.powerDevice.valueGainedPer10Min.AddChangeListener(startTemperatureCor);
            }
            if (piece.BuildingPiece.airlock && piece.BuildingPiece.airlock is IrisOpener)
                totalPressure.AddChangeListener((piece.BuildingPiece.airlock as IrisOpener).setPressureText);
            System.Action deathAction = () => OnPieceDeath(piece);
            piece.BuildingDeathActions.BuildingRoomDeathAction[indexOfRoomInPiece] = deathAction;
            recalculateTotalVolume();
            if (piece.RoomHandler.BasePlantController)
            {
                basePlantControllers.Add(piece.RoomHandler.BasePlantController);
            }
        }

        /// <summary>
        /// remove death action of this room from the piece
        /// </summary>
        /// <param name="piece"></param>
        public void RemoveDeathAction(PieceParameters piece)
        {
            if (piece.RoomHandler.Rooms[0] == this) {
                piece.BuildingDeathActions.BuildingRoomDeathAction[0] = null;
            }
            else {
                piece.BuildingDeathActions.BuildingRoomDeathAction[1] = null;
            }
        }

        /// <summary>
        /// Remove imput piece from this room (and set room in pieceHandler)
        /// </summary>
        public void RemovePiece(PieceParameters piece)
        {
            if (!piece)
            {
                Debug.Log("NULL reference!");
                return;
            }
            //only this piece is removed, so do not change other pieces in other rooms or room itself
            if (this.Building)
                Building.RemovePiece(piece.BuildingPiece);
            PieceRemoveBase(piece);
            if (piece.BuildingPiece.airlock) {
                airlocks.Remove(piece.BuildingPiece.airlock);
                if (piece.BuildingPiece.airlock is IrisOpener)
                    totalPressure.RemoveChangeListener((piece.BuildingPiece.airlock as IrisOpener).setPressureText);
                if (Pieces.Count > 0) {
                    recalculateTotalVolume();
                }
            }
            else if (Pieces.Count > 0) {
                recalculateTotalVolume();
            }
        }

        protected void OnPieceDeath(PieceParameters piece)
        {
            //remove piece from individual lists, if last one destroy object
            PieceRemoveBase(piece);
            if (piece.BuildingPiece.airlock) {
                airlocks.Remove(piece.BuildingPiece.airlock);
                if (piece.BuildingPiece.airlock is IrisOpener)
                    totalPressure.RemoveChangeListener((piece.BuildingPiece.airlock as IrisOpener).setPressureText);
                if (Pieces.Count > 0) {
                    MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.CheckRoomsConnectionAfterPieceRemove = true;
                    recalculateTotalVolume();
                }
                else {
                    MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.RoomsBeforeRemove.Add(this);
                    MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.CheckRoomsConnectionAfterPieceRemove = true;
                    if (this.Building)
                        Building.RemoveRoom(this);
                }
            }
            else if (Pieces.Count > 0) {
                MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.RoomsBeforeRemove.Add(this);
                MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.CheckRoomsConnectionAfterPieceRemove = true;
                recalculateTotalVolume();
            }
            else {
                MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.CheckRoomsConnectionAfterPieceRemove = false;
                if (gameObject != null)
                {
                    if (this.Building)
                        Building.RemoveRoom(this);
                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// remove plants, death action and temperature listener of the piece from this room
        /// </summary>
        /// <param name="piece"></param>
        protected void PieceRemoveBase(PieceParameters piece)
        {
            if (piece.RoomHandler.BasePlantController)
            {
                basePlantControllers.Remove(piece.RoomHandler.BasePlantController);
            }
            //unsubscribe piece action
            RemoveDeathAction(piece);
            Pieces.Remove(piece);
            if (deviceForTemperatureEvent == piece.powerDevice)
            {
                piece.powerDevice.valueGainedPer10Min.RemoveChangeListener(startTemperatureCor);
                if (Pieces.Count > 0)
                {
                    deviceForTemperatureEvent = Pieces[0].powerDevice;
                    Pieces[0].powerDevice.valueGainedPer10Min.AddChangeListener(startTemperatureCor);
                }
                else
                    deviceForTemperatureEvent = null;
            }
        }

        /// <summary>
        /// recalculate totalvolume after remove or destroy some object
        /// </summary>
        public void recalculateTotalVolume()
        {
            int oldTotalVolume = totalVolume;
            totalVolume = 0;
            foreach (var piece in Pieces)
            {
                totalVolume = totalVolume + piece.Volume;
            }
            if (totalVolume > oldTotalVolume)
            {
                //transfer some of pressure and temperature for enlarged volum
                float rate = (float)oldTotalVolume / totalVolume;
                if (rate != 0) {
                    setPressure(rate * getPressure());
                    setTemperature(rate * getTemperature() + (1 - rate) * GameControllerSecond.unistorm.Temperature);
                }
            }
            startPressureCor();
            startTemperatureCor();
        }

        #region pressure
        public float getPressure()
        {
            return totalPressure.Get();
        }

        public string GetPressureText()
        {
			return (((int)(7 + totalPressure.Get() / 100 * 1006))).ToString();
        }

        public void setPressure(float value)
        {
            totalPressure.Set(value);
        }

        public void startPressureCor()
        {
            if (!pressureEventStarted)
            {
				pressureEventStarted = true;
				global::MainTimeControler.OneMinuteUpdateEvent += ChangePressure;
                global::MainTimeControler.forceBefore10MinuteEvent += ChangePressure10x;
			}
		}
		
		public void stopPressureCor()
        {
            if (pressureEventStarted)
            {
                pressureEventStarted = false;
				global::MainTimeControler.OneMinuteUpdateEvent -= ChangePressure;
                global::MainTimeControler.forceBefore10MinuteEvent -= ChangePressure10x;
            }
        }
        
        private void ChangePressure()
        {
            ChangePressureSub(1);
        }

        private void ChangePressure10x()
        {
            ChangePressureSub(10);
        }
        
        private void ChangePressureSub(int howMany)
        {
            try {
                bool hasDamage = false;
                //decompress always , because there can be one, but big hole and after that it will be slowly and slowly decreased
                foreach (PieceParameters piece in Pieces) {
                    if ((piece.BuildingPiece.State == PieceState.Builded) && piece.LoosePressure) {
                        hasDamage = true;
                        break;
                    }
                }
                if (!SwapWithOut) {
                    if (!HasInsideState) {
                        setPressure(0);
                        stopPressureCor();
                    }
                    else {
                        if (totalVolume != 0) {
                            if (!hasDamage) {
                                setPressure(Mathf.Clamp(getPressure() + Values.BuildSystemValue.ROOM_PRESSURE_RAISE * howMany / totalVolume, 0, 100)); //prirust be 2000*howMany
                                if (Mathf.Approximately(getPressure(), 100)) {
                                    stopPressureCor();
                                }
                            }
                            else {
                                setPressure(Mathf.Clamp(getPressure() - Values.BuildSystemValue.ROOM_PRESSURE_DROP * howMany / totalVolume, 0, 100));
                                if (Mathf.Approximately(getPressure(), 0))
                                    stopPressureCor();
                            }
                        }
                        else {
                            setPressure(100);
                            stopPressureCor();
                        }
                    }
                }
            }
            catch (System.Exception ex) {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
        #endregion

        #region temperature

        public void setTemperatureListener(System.Action callabck)
        {
            totalTemperature.AddChangeListener(callabck);
        }

        public void removeTemperatureListener(System.Action callabck)
        {
            totalTemperature.RemoveChangeListener(callabck);
        }

        public float getTemperature()
        {
            return totalTemperature.Get();
        }

        public void setTemperature(float value)
        {
            totalTemperature.Set(value);
        }

        public void startTemperatureCor()
        {
            if (!temperatureEventStarted)
            {
                temperatureEventStarted = true;
                MainTimeControler.OneMinuteUpdateEvent += modifyTemperature;
                MainTimeControler.forceBefore10MinuteEvent += modifyTemperature10x;
            }
        }
        
        public void stopTemperatureCor()
        {
            if (temperatureEventStarted)
            {
                temperatureEventStarted = false;
				MainTimeControler.OneMinuteUpdateEvent -= modifyTemperature;
                MainTimeControler.forceBefore10MinuteEvent -= modifyTemperature10x;
            }
        }
        
        private void modifyTemperatureSub(int howMany)
        {
            if (Pieces.Count <= 0)
                return;
            var powerDevice = Pieces[0].powerDevice;
            bool hasPower = powerDevice.isEnoughValue();
            if (!SwapWithOut)
            {
				if (!HasInsideState)
				{
                        setTemperature(GameControllerSecond.unistorm.Temperature);
                        stopTemperatureCor();
				}
				else
				{
					if (totalVolume != 0)
					{
                            if (hasPower)
                            {
                                setTemperature(Mathf.Clamp(getTemperature() + Values.BuildSystemValue.ROOM_TEMPERATURE_RAISE * howMany / totalVolume, getTemperature(), Values.BuildSystemValue.TARGET_TEMPERATURE));
                                if (Mathf.Approximately(getTemperature(), Values.BuildSystemValue.TARGET_TEMPERATURE))
                                    stopTemperatureCor();
                            }
                            else
                            {
                                if (getTemperature() < GameControllerSecond.unistorm.Temperature)
                                {
                                    setTemperature(Mathf.Clamp(getTemperature() + Values.BuildSystemValue.ROOM_TEMPERATURE_RAISE * howMany / totalVolume, getTemperature(), GameControllerSecond.unistorm.Temperature));
                                    if (Mathf.Approximately(getTemperature(), GameControllerSecond.unistorm.Temperature))
                                        stopTemperatureCor();
                                }
                                else
                                {
                                    setTemperature(Mathf.Clamp(getTemperature() - Values.BuildSystemValue.ROOM_TEMPERATURE_DROP * howMany / totalVolume, GameControllerSecond.unistorm.Temperature, getTemperature()));
                                    if (Mathf.Approximately(getTemperature(), GameControllerSecond.unistorm.Temperature))
                                        stopTemperatureCor();
                                }
                            }
					}
                    else
                    {
                        if (!SwapWithIn)
                        {
                            if (Pieces[0].powerDevice.isEnoughValue())
                                setTemperature(Values.BuildSystemValue.TARGET_TEMPERATURE);
                            else
                                setTemperature(GameControllerSecond.unistorm.Temperature);
                            stopTemperatureCor();
                        }
                    }
				}
			}
        }

        private void modifyTemperature10x()
        {
            modifyTemperatureSub(10);
        }

        private void modifyTemperature()
        {
            modifyTemperatureSub(1);
        }
        #endregion

        /// <summary>
        /// set inside of room active
        /// </summary>
        /// <param name="isActive"></param>
        public void SetActiveRoomInterior(bool isActive, BuildingRoom noChangeRoom = null)
        {
            InsidesActive = isActive;
            MonoSingleton<GameEvents>.Instance.CallOnInteriorChange(isActive);
            if (isActive)
            {
                foreach (BasePlantController pl in basePlantControllers)
                {
                    pl.ForceUpdateAnimators();
                }
            }
            foreach (var piece in Pieces)
            {
                piece.RenderInsides(isActive, noChangeRoom);
            }
        }

        public void changeOnSleep(bool active)
        {
            active = !active;
            if (active)
            {
                foreach (var piece in Pieces)
                {
                    piece.NoFogZone.SetActive(active);//true
                }
                MonoSingleton<GameControllerSecond>.Instance.forceSetPostprocces(GameControllerSecond.PlayerState.Inside);
            }
            else
            {
                foreach (var piece in Pieces)
                {
                    piece.NoFogZone.SetActive(active);//false
                }
                MonoSingleton<GameControllerSecond>.Instance.forceSetPostprocces(GameControllerSecond.PlayerState.Outside);
            }
        }

        public void ManageInteriorObjectOnTabletShow(Monitor2 monitor2)
        {
            foreach (var piece in pieces)
            {
                piece.ManageInteriorObjectOnTabletShow(monitor2);
            }
        }

        public void ManageInteriorObjectOnTabletHide()
        {
            foreach (var piece in pieces)
            {
                piece.ManageInteriorObjectOnTabletHide();
            }
        }

        protected bool getIsPlayerInside()
        {
			return isPlayerInside;
		}

        public bool GetIsPlayerInsideToSave()
        {
            if (GameControllerSecond.Instance.airlockTrigger || GameControllerSecond.Instance.airlockInAnimation)
                return isPlayerInsideToSave;
            return getIsPlayerInside();
        }

        /// <summary>
        /// called on room-end -> to save player in some room before airlock is opened
        /// </summary>
        /// <param name="value"></param>
        public void SetIsPlayerInsideToSave(bool value, bool changeActualRoom = true)
        {
            if (changeActualRoom)
            {
                if (value)
                {
                    MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.SetActualRoomToSave(this);
                }
                else
                {
                    MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.SetActualRoomToSave(null);
                }
            }
            isPlayerInsideToSave = value;
        }

        public void SetPlayerInsideAndRemoveOldInsideRoom(PieceParameters roomPieceParameters)
        {
            if (MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom())
            {
                MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom().setPlayerNotInside();
            }
            setPlayerInside(roomPieceParameters);
        }

        /// <summary>
        /// set isPlayerInside, set this room as the actual room and listen to its temperature and pressure
        /// </summary>
        /// <param name="roomPieceParameters"></param>
		public void setPlayerInside(PieceParameters roomPieceParameters)
        {
			isPlayerInside = true;
            MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.SetActualRoom(this, roomPieceParameters);
            totalTemperature.AddChangeListener(GameControllerSecond.helmetGUI.OnChanged_TemperatureInRoom);
            totalPressure.AddChangeListener(GameControllerSecond.damageGUI.canvasFadePlayerEffect.onChangedPressure);
            totalPressure.AddChangeListener(CheckPressureDeath);
            GameControllerSecond.helmetGUI.OnChanged_TemperatureInRoom();
            GameControllerSecond.damageGUI.canvasFadePlayerEffect.onChangedPressure();
        }

        /// <summary>
        /// reset isPlayerInside and stop listening to temperature and pressure of this room
        /// </summary>
        public void setPlayerNotInside()
        {
			totalTemperature.RemoveChangeListener(GameControllerSecond.helmetGUI.OnChanged_TemperatureInRoom);
            totalPressure.RemoveChangeListener(GameControllerSecond.damageGUI.canvasFadePlayerEffect.onChangedPressure);
            totalPressure.RemoveChangeListener(CheckPressureDeath);
            isPlayerInside = false;
            SetIsPlayerInsideToSave(false);
        }

        private void CheckPressureDeath()
        {
            if (!MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet && MonoSingleton<global::PlayerOxygenUsage>.Instance.CheckRemoveHelmetDyingConditions()) {
                GameController.LocalPlayer.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-10000), EntityEventHandler.DamageType.Suffocation,
                      true);
            }
        }

        /// <summary>
        /// used when builiding some object
        /// </summary>
        /// <param name="roomToMerge"></param>
        public void MergeRoom(BuildingRoom roomToMerge)
        {
            float secondPressure = roomToMerge.getPressure(), secondTemp = roomToMerge.getTemperature(), secondVolume = roomToMerge.totalVolume;
            float firstPressure = getPressure(), firstTemp = getTemperature();

            if (roomToMerge.Building)
                roomToMerge.Building.RemoveRoom(roomToMerge);

            for (int i = roomToMerge.Pieces.Count - 1; i >= 0; i--)
            {
                bool doubledAirlock = false;
                var piece = roomToMerge.Pieces[i];
                int indexOfRoomInPiece = piece.RoomHandler.Rooms.IndexOf(roomToMerge);
                if (piece.BuildingPiece.airlock && (piece.RoomHandler.Rooms[0] == piece.RoomHandler.Rooms[1]))
                {
                    doubledAirlock = true;
                }
                roomToMerge.RemovePiece(piece);
                AddPiece(piece, indexOfRoomInPiece);
                if (doubledAirlock)
                {
                    piece.RoomHandler.Rooms[(indexOfRoomInPiece + 1) % 2] = piece.RoomHandler.Rooms[indexOfRoomInPiece];
                }
            }

            setPressure(((totalVolume - secondVolume) / totalVolume) * firstPressure + (secondVolume / totalVolume) * secondPressure);
            setTemperature(((totalVolume - secondVolume) / totalVolume) * firstTemp + (secondVolume / totalVolume) * secondTemp);
        }

        /// <summary>
        /// used as a helpfull function when Start or OnDestroy are not called as I expect, for example after build mod
        /// </summary>
        public void CheckInsideState()
        {
            HasInsideState = true;
            if (pieces.Count == 1 && airlocks.Count == 1)
            {
                HasInsideState = false;
                return;
            }
            foreach (var piece in pieces)
            {
                if (piece.RoomHandler.IsAlwaysOutside)
                {
                    HasInsideState = false;
                    return;
                }
            }
        }

        public void RegenerateInsideState()
        {
            foreach (var airlock in Airlocks)
            {
                MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomInsideStateHandler.CheckIsAirlockEndDoor(airlock.pieceParameters.BuildingPiece);
            }
        }
    }
}
