/*
 * Runs an interactive map view through a separately instantiated orthographic camera: mouse,
 * scroll, Rewired axes and drags pan and zoom that camera, and every pointer or gamepad position
 * is turned into a 0..1 viewport coordinate that is raycast straight down onto the minimap layer
 * to find pins or building pieces. Map pins are created from those hits or from world positions,
 * stored in mapPins with ids taken from counterID, optionally added to the pin list panel, and can
 * be tracked by color, which also registers a target with TargetManager. OnEnable places the
 * camera over the local player and swaps terrain materials, and OnDisable undoes part of that.
 * Zooming resizes pins and fades the terrain grid, and OnSave and OnLoad persist pins, list order
 * and tracking through ES2.
 */
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UMA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Minimap
{
    public class BaseMap : MonoBehaviour, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IMKBlend
    {
    #region Serialize Fields

    /// <summary>
    /// Sets how fast the zoom step grows with the current size: each step is (scrollSpeed * 0.004 *
    /// size + 0.9758) * factor, so with 8 at size 100 one step is 4.1758 units.
    /// </summary>
    [SerializeField] protected int scrollSpeed = 8;
    /// <summary>
    /// Upper clamp for the camera's orthographic size in ZoomMap and UnzoomMap; Update also divides
    /// the current size by it to scale pan speed.
    /// </summary>
    [SerializeField] protected int MaxOrthographicSize = 1000;
    [SerializeField] protected int MinOrthographicSize = 5;
    /// <summary>
    /// Sizes between minLineAplhaOnOrthographicSize and this value map linearly to grid alpha 0..1.
    /// With the defaults and MaxOrthographicSize at 1000, alpha peaks at (1000 - 80) / 1420, about
    /// 0.65.
    /// </summary>
    [SerializeField] protected int maxLineAplhaOnOrthographicSize = 1500;
    [SerializeField] protected int minLineAplhaOnOrthographicSize = 80;
    /// <summary>
    /// Base pan distance per frame for a full axis deflection in Update. It is scaled by size /
    /// MaxOrthographicSize and not by frame time.
    /// </summary>
    [SerializeField] protected float sensitive = 10;

    /// <summary>
    /// Starts as a prefab reference and is replaced by a scene instance in Awake; every other
    /// member works on that instance.
    /// </summary>
    [SerializeField] protected BaseMapCamera baseMapCamera;
    [SerializeField] protected BoxCollider mapCollider;
    [SerializeField] protected BasePanel basePanel;
    [SerializeField] protected GameObject gamepadCursor;
    [SerializeField] protected GameObject targetPointPrefab;
    [SerializeField] protected GameObject pinPointPrefab;
    [SerializeField] protected MapPinContextMenu mapPinContextMenu;
    [SerializeField] protected MiniMapDatabase miniMapDatabase;
    [SerializeField] protected MapPinsList mapPinsList;

    /// <summary>
    /// Holds every pin created here or loaded. GetMapPin, resizing, hover tweens and OnSave all
    /// iterate it, and RemoveElementFromDestroyPin takes entries out.
    /// </summary>
    [SerializeField] protected List<MapPin> mapPins = new List<MapPin>();
    /// <summary>
    /// Pins with special tracking conditions; each is told when the map is enabled.
    /// </summary>
    protected List<SpecialConditionTracking> specialTrackingPins = new List<SpecialConditionTracking>();
    /// <summary>
    /// Pairs of pin and track color. Searches return the first match, so lookups by color find the
    /// earliest entry with that color.
    /// </summary>
    [SerializeField] protected List<TrackedPin> trackedPins = new List<TrackedPin>();

    /// <summary>
    /// Written by CheckBuildingInfo for each hit it scans, so after a scan it holds the first
    /// PieceVitals found, or null if the last scanned hit had none; it is left unchanged when
    /// nothing is hit.
    /// </summary>
    [SerializeField] private PieceVitals acutalVitalsToInspect;

    [Header("Remote Range Button references")]
    [SerializeField] private Image remoteRangeBtn;
    [SerializeField] private Sprite remoteRangeBtnOn;
    [SerializeField] private Sprite remoteRangeBtnOff;
    [SerializeField] private Material mapTerrainMaterial; 

    #endregion
    #region Fields

    /// <summary>
    /// Set by OnBeginDrag for a left-button drag and cleared at the end of OnPointerClick, not in
    /// OnEndDrag; OnDrag acts only while it is set and OnPointerClick skips its actions while it is
    /// set.
    /// </summary>
    protected bool duringDrag = false;
    /// <summary>
    /// Viewport UV of the previous drag sample; OnDrag moves the camera by the world distance
    /// between it and the current sample.
    /// </summary>
    protected Vector2 lastMapHoldPixelUV;
    /// <summary>
    /// Truncated copy of the camera's orthographic size, compared with the previous value in
    /// SetOrthographicSize to decide when pins need resizing.
    /// </summary>
    protected int actualOrthographicSize;
    protected bool visabilityMapRange = true;
    /// <summary>
    /// Height at which the map camera and new pins are placed before pins are snapped down to
    /// terrain; SetCameraPositionYOffset shifts it cumulatively.
    /// </summary>
    private float cameraPositionY = 605;
    /// <summary>
    /// Id given to the next new pin; it is incremented after each Init and raised past the highest
    /// loaded id in OnLoad.
    /// </summary>
    protected int counterID = 0;
    /// <summary>
    /// Reused buffer for OnSave, cleared and refilled on every save.
    /// </summary>
    private List<MapPinEs2> toES2 = new List<MapPinEs2>();
    
    /// <summary>
    /// Used let correctly blend camera after teleport when <br/>
    /// SetNoisePosition was call before BaseMapCamera was Instantiate
    /// </summary>
    private bool offsetAdded = false;
    /// <summary>
    /// Holds the most recent offset passed while no camera existed; OnEnable applies it once after
    /// setting the noise position.
    /// </summary>
    private float offsetToAdd = 0;
    
    #endregion

    /// <summary>
    /// Links a pin to its track color, and the constructor pushes that color onto the pin
    /// immediately so its display matches the list entry.
    /// </summary>
    [Serializable] public class TrackedPin
    {
        private MapPin mapPin;
        private TrackButtonColor color;
        public TrackedPin(MapPin mapPin, TrackButtonColor trackStatus)
        {
            this.mapPin = mapPin;
            this.color = trackStatus;
            mapPin.SetTrackStatus(color);
        }

        public MapPin MapPin { get => mapPin; }
        /// <summary>
        /// Linear scan for the first entry with the given color; returns -1 when none exists, which
        /// UntrackPin treats as nothing to do.
        /// </summary>
        public static int SearchPinIndex(List<TrackedPin> trackedPins, TrackButtonColor searchedColor)
        {
            for (int i = 0; i < trackedPins.Count; i++)
            {
                if(trackedPins[i].color == searchedColor)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Linear scan for the entry holding this exact pin, compared with ==; returns -1 when the
        /// pin is not tracked.
        /// </summary>
        public static int SearchPinIndex(List<TrackedPin> trackedPins, MapPin searchedPin)
        {
            for (int i = 0; i < trackedPins.Count; i++)
            {
                if(trackedPins[i].mapPin == searchedPin)
                    return i;
            }
            return -1;
        }
    }

    public BaseMapCamera BaseMapCamera { get { return baseMapCamera; } }
    /// <summary>
    /// Built from this component's own transform x and z, lifted to cameraPositionY, rather than
    /// from the local player transform that OnEnable reads.
    /// </summary>
    Vector3 playerPosition => new Vector3(transform.position.x, cameraPositionY, transform.position.z);
    public Vector3 PlayerPosition => playerPosition;
    public MiniMapDatabase MiniMapDatabase { get => miniMapDatabase; }
    public List<MapPin> MapPins { get => mapPins; }
    public MapPinsList MapPinsList { get => mapPinsList; }
    public PieceVitals AcutalVitalsToInspect { get => acutalVitalsToInspect; }
    public float CameraPositionY { get => cameraPositionY; }

    /// <summary>
    /// Raised by both CreatePin overloads right after instantiation and before Init, with the
    /// prefab root object rather than the MapPin child. Pins made in OnEnable or OnLoad do not
    /// raise it.
    /// </summary>
    public event Action<GameObject> OnMapPinCreated; 

    /// <summary>
    /// Resolves the pin to a list index and untracks it; an untracked pin leaves everything
    /// unchanged.
    /// </summary>
    public void UntrackPin(MapPin mapPin)
    {
        int index = TrackedPin.SearchPinIndex(trackedPins, mapPin);
        UntrackPin(index);
    }

    public void UntrackPin(TrackButtonColor color)
    {
        int index = TrackedPin.SearchPinIndex(trackedPins, color);
        UntrackPin(index);
    }

    /// <summary>
    /// Resets the pin's status, removes the TargetManager target keyed by the pin's parent object
    /// (the same key TrackPin registers), then drops the entry. The entry is read before RemoveAt
    /// because its pin is needed for both calls.
    /// </summary>
    private void UntrackPin(int index)
    {
        if (index != -1)
        {
            trackedPins[index].MapPin.SetTrackStatus(TrackButtonColor.NONE);
            MonoSingleton<TargetManager>.Instance.RemoveMapPinTarget(trackedPins[index].MapPin.transform.parent.gameObject);
            trackedPins.RemoveAt(index);
        }
    }

    public void TrackPin(MapPin mapPin, TrackButtonColor trackStatus)
    {
        // Appends a new entry without checking for an existing one with this pin or color, then
        // registers the pin's parent object as a target colored by MiniMapDatabase.
        trackedPins.Add(new TrackedPin(mapPin, trackStatus));
        MonoSingleton<TargetManager>.Instance.AddMapPinTarget(mapPin.transform.parent.gameObject,MiniMapDatabase.SearchTargetColor(trackStatus));

        // The mission attempt happens only when a quest controller exists and the pin marks a
        // water spot.
        if(MonoSingleton<QuestSystem.QuestController>.Instance && WaterDetector.IsWaterSpotMapPinExists(mapPin))
        {
            MonoSingleton<QuestSystem.QuestController>.Instance.TryCompleteMission("TrackWaterMapPin");
        }
    }

    /// <summary>
    /// It will change CameraPositionY
    /// </summary>
    public void SetCameraPositionYOffset(float offset)
    {
        // Offsets accumulate in cameraPositionY. If the camera exists the noise position moves at
        // once; otherwise the value is kept in offsetToAdd and offsetAdded is cleared so OnEnable
        // applies it.
        cameraPositionY += offset;
        
        if (BaseMapCamera)
        {
            BaseMapCamera.ChangeNoisePosition(new Vector3(0, offset, 0));
            offsetAdded = true;
        }
        else
        {
            offsetAdded = false;
            offsetToAdd = offset;
        }
    }

    public void AddPinToList(MapPin mapPin)
    {
        mapPinsList.AddPinToList(mapPin);
    }

    private void Awake()
    {
        // Clones the assigned prefab so the camera lives in the scene; the field now points at the
        // clone.
        baseMapCamera = Instantiate(baseMapCamera);
    }

    /// <summary>
    /// Positive values grow the orthographic size through ZoomMap and negative values shrink it
    /// through UnzoomMap by the magnitude; zero changes nothing. It reports the scroll as handled
    /// in every case.
    /// </summary>
    public bool OnScrollVertical(float value)
    {
        if (value > 0)
        {
            ZoomMap(value);
        }
        else if (value < 0)
        {
            UnzoomMap(Mathf.Abs(value));
        }

        return true;
    }

    public virtual void OnControllerLastUseChange(Controller controller)
    {
        // The gamepad cursor is shown only while the last used device is a joystick.
        if (controller.type == ControllerType.Joystick)
            gamepadCursor.SetActive(true); 
        else
            gamepadCursor.SetActive(false);
    }

    private void OnEnable()
    {
        baseMapCamera.Camera.gameObject.SetActive(true);
        // Centers the camera above the local player's local position at cameraPositionY.
        baseMapCamera.Camera.transform.position = new Vector3(GameController.LocalPlayer.transform.localPosition.x, cameraPositionY , GameController.LocalPlayer.transform.localPosition.z);
        
        // Syncs the cached size with the camera so the first SetOrthographicSize compares against
        // the real starting value.
        actualOrthographicSize = (int)baseMapCamera.Camera.orthographicSize;

        if (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject)
        {
            MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.ChangeSonarMaterial(false);
            MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.ChangeMinimapMaterial(true);
        }

        PadDetector.Instance.OnControllerLastUseChange += OnControllerLastUseChange;
        // Subscribes for future device changes, then calls once with the current device so the
        // cursor is correct straight away.
        OnControllerLastUseChange(PadDetector.Instance.GetLastUsedDevice());

        RaycastHit rayHit;
        // Casts down from one unit above the player for up to 3000 units against the MAPMAGIC
        // layer only, and uses the hit collider's transform position, not the hit point.
        if (Physics.Raycast(GameController.LocalPlayer.transform.position + Vector3.up,
            Vector3.down, out rayHit, 3000f, 1 << Values.LayerValue.MAPMAGIC))
        {
            baseMapCamera.SetNoisePosition(rayHit.collider.transform.position);
            
            // Applies an offset that SetCameraPositionYOffset could not deliver earlier, and only
            // once, because offsetAdded is then set.
            if (!offsetAdded)
            {
                offsetAdded = true;
                baseMapCamera.ChangeNoisePosition(new Vector3(0, offsetToAdd, 0));
            }
        }

        foreach (var temp in specialTrackingPins)
        {
            temp.OnBaseMapEnable();
        }

        // Creates a pin on the first building once per save: the ES2 flag blocks repeats and at
        // least one building must exist. It uses the first piece of the first room of building 0
        // and is added to the list regardless of AutoAddToggle.
        if (!ES2.Exists("GameData?tag=MapPinFirstBuilding") && MonoSingleton<GameControllerSecond>.Instance.allBuildings.Count > 0)
        {
            MapPin pin = Instantiate(pinPointPrefab, Vector3.zero,
                Quaternion.identity).GetComponentInChildren<MapPin>();
            mapPins.Add(pin);

            Transform firstBuildingTransform = MonoSingleton<GameControllerSecond>.Instance.allBuildings[0].Rooms[0].Pieces[0].transform;
            pin.Init(this, firstBuildingTransform.GetComponent<UnitVitals>().GetTranslationName() , null, counterID);
            counterID++;
            pin.transform.parent.position = firstBuildingTransform.position;
            
            AddPinToList(pin);
            ES2.Save(true, "GameData?tag=MapPinFirstBuilding");
        }
        
        // Refreshes grid alpha for the size read above, since zoom may not have run yet.
        UpdateLinesAlpha();
    }

    private void OnDisable()
    {
        // Closes the context menu immediately so it does not stay open over a hidden map.
        mapPinContextMenu.InstantClose();
        
        // Null checks let this run during teardown, when the camera or singletons may already be
        // destroyed.
        if( baseMapCamera && baseMapCamera.Camera )
            baseMapCamera.Camera.gameObject.SetActive(false);

        if (MonoSingleton<GameControllerSecond>.Instance && MonoSingleton<GameControllerSecond>.Instance.MapMagicObject)
        {
            MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.ChangeMinimapMaterial(false);
        }
       
        if(PadDetector.Instance)
            PadDetector.Instance.OnControllerLastUseChange -= OnControllerLastUseChange;
    }

    /// <summary>
    /// Keeps pin size between 60 and 240 and avoids resizing on every zoom step. Below 60 or above
    /// 240 pins are resized only when the size crosses that bound. Inside the range they resize
    /// when size / 5 changes: 100 to 103 gives 20 and 20, no resize; 103 to 105 gives 20 and 21,
    /// resize.
    /// </summary>
    private void SetOrthographicSize()
    {
        int oldOrthographicSize = actualOrthographicSize;
        actualOrthographicSize = (int)baseMapCamera.Camera.orthographicSize;

        if (actualOrthographicSize < 60)
        {
            if (oldOrthographicSize >= 60)
            {
                foreach (MapPin pin in mapPins)
                    pin.SetSize(60);
            }
        }
        else if (actualOrthographicSize > 240)
        {
            if (oldOrthographicSize <= 240)
            {
                foreach (MapPin pin in mapPins)
                    pin.SetSize(240);
            }
        }
        else if (oldOrthographicSize / 5 != actualOrthographicSize / 5)
        {
            foreach (MapPin pin in mapPins) pin.SetSize(actualOrthographicSize);
        }
        
        UpdateLinesAlpha();
    }

    /// <summary>
    /// Maps the size linearly into 0..1 between the two line-alpha bounds, with 0 below the lower
    /// bound. With 80 and 1500, size 790 gives (790 - 80) / 1420 = 0.5. Above the upper bound the
    /// value exceeds 1.
    /// </summary>
    protected void UpdateLinesAlpha()
    {
        float mapGridLinesProc;
        if (actualOrthographicSize >= minLineAplhaOnOrthographicSize)
            mapGridLinesProc = (actualOrthographicSize - minLineAplhaOnOrthographicSize) /
                               (float)(maxLineAplhaOnOrthographicSize - minLineAplhaOnOrthographicSize);
        else
            mapGridLinesProc = 0;

        // Writes straight into mapTerrainMaterial's _GridColor, so every renderer sharing that
        // material shows the new alpha.
        var gridColor = mapTerrainMaterial.GetColor("_GridColor");
        gridColor.a = mapGridLinesProc;
        mapTerrainMaterial.SetColor("_GridColor", gridColor);
    }

    public void ZoomMap(float factor)
    {
        // Grows the size by a step that scales with the current size and then clamps it. With
        // scrollSpeed 8, size 100 and factor 1 the result is 100 + 4.1758 = 104.1758.
        baseMapCamera.Camera.orthographicSize = Mathf.Clamp(baseMapCamera.Camera.orthographicSize + ((scrollSpeed * 0.004f) * baseMapCamera.Camera.orthographicSize + 0.9758f) * factor, MinOrthographicSize, MaxOrthographicSize);
        SetOrthographicSize();
    }

    public void UnzoomMap(float factor)
    {
        // Mirror of ZoomMap: the same step is subtracted, so size 100 becomes 95.8242 before
        // clamping.
        baseMapCamera.Camera.orthographicSize = Mathf.Clamp(baseMapCamera.Camera.orthographicSize - ((scrollSpeed * 0.004f) * baseMapCamera.Camera.orthographicSize + 0.9758f) * factor, MinOrthographicSize, MaxOrthographicSize);
        SetOrthographicSize();
    }

    private void Update()
    {
        if (basePanel.enabled)
        {
            Vector2 pointerMapUV;
            Vector2 localCursor;

            // With a gamepad the pointer is always the viewport center and local point (0, 0);
            // otherwise the mouse is mapped onto the map rect.
            if (PadDetector.Instance.GetLastUsedDevice().type == ControllerType.Joystick)  //GAMEPAD
            {
                pointerMapUV = GetGamepadPosition(out localCursor);
            }
            else //MOUSE & KEYBOARD
            {
                GetPointerMapUV(out pointerMapUV, out localCursor);
                 
            }
            // Runs every frame, so the hovered pin gets its hover tween and every other pin its
            // exit tween each frame.
            CheckIfPin(pointerMapUV);

            // Unity mouse events are not working when not on the current display
            if (basePanel.GetActualLevel() == -1)
            {
                // Here a negative scroll grows the size, the opposite direction from
                // OnScrollVertical.
                if (GameControllerSecond.RewiredInput.inputVarTouchscreen.mouseScrollMap < 0)
                {
                    ZoomMap(1);
                }
                else if (GameControllerSecond.RewiredInput.inputVarTouchscreen.mouseScrollMap > 0)
                {
                    UnzoomMap(1);
                }

                if (GameControllerSecond.RewiredInput.inputVarUI.horizontal != 0 ||
                GameControllerSecond.RewiredInput.inputVarUI.vertical != 0)
                {
                    // Pan speed follows zoom: at size 500 with max 1000, a full axis moves 10 *
                    // 0.5 = 5 units per frame.
                    float sensitiveProcentProportionalZoom = baseMapCamera.Camera.orthographicSize / MaxOrthographicSize;
                    baseMapCamera.Camera.transform.position = new Vector3(baseMapCamera.Camera.transform.position.x + GameControllerSecond.RewiredInput.inputVarUI.horizontal * sensitive * sensitiveProcentProportionalZoom, cameraPositionY, baseMapCamera.Camera.transform.position.z + GameControllerSecond.RewiredInput.inputVarUI.vertical * sensitive * sensitiveProcentProportionalZoom);
                    // Stops any running camera transition so it does not pull the camera back
                    // against manual panning.
                    OnBlendFinished();
                }
            }
            if (GameControllerSecond.RewiredInput.inputVarTouchscreen.mapGoToPlayerDown)
            {
                FocusCameraOnPlayer();
            }

            if (GameControllerSecond.RewiredInput.inputVarTouchscreen.mapOpenPinList)
            {
                mapPinsList.ChangePinsListState();
            }

            if (GameControllerSecond.RewiredInput.inputVarTouchscreen.remoteRange)
            {
                ToggleVisibilityMapRange();
            }

            if (GameControllerSecond.RewiredInput.inputVarTouchscreen.mapPinDown)
            {
                // While a panel element is queued, the pin button closes it instead of placing a
                // pin.
                if (basePanel.GetActualLevel() != -1)
                {
                    basePanel.RemoveFromSelectableQueue(0); // remove BuildingInfoPanel
                }
                else
                {
                    CreatePin(pointerMapUV, localCursor);
                }
            }

            // Refreshed every frame so the text follows panning, dragging and transitions.
            UpdatePositionText();
        }
    }

    public void ToggleVisibilityMapRange()
    {
        // Flips the local flag, swaps the button sprite to match and passes the new state to the
        // remote range controller.
        visabilityMapRange = !visabilityMapRange;
        if (visabilityMapRange)
            remoteRangeBtn.sprite = remoteRangeBtnOn;
        else
            remoteRangeBtn.sprite = remoteRangeBtnOff;
        MonoSingleton<GameControllerSecond>.Instance.RemoteRangeController.ToggleVisabilityMapRangeSprite(visabilityMapRange);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!duringDrag)
        {
            // Drops clicks that fall outside the map rect.
            if(!GetPointerMapUV(eventData, out Vector2 pixelUV, out Vector2 localCursor))
            {
                return;
            }

            // While a panel is queued, a left click on another building refreshes the building
            // info or fuse panel and a miss closes it; any other button, or any other queued
            // element, closes the first queued element.
            if (basePanel.GetActualLevel() != -1)
            {
                if(basePanel.GetSelectableQueueElement() != null &&
                (basePanel.GetSelectableQueueElement().Selectable == basePanel.BuildingInfoPanel ||
                 basePanel.GetSelectableQueueElement().Selectable == basePanel.BuildingFusePanel))
                {
                    if (eventData.button == PointerEventData.InputButton.Left)
                    {
                        if (CheckBuildingInfo(pixelUV) == false)
                        {
                            basePanel.RemoveFromSelectableQueue(0);
                        }
                    }
                    else
                    {
                        basePanel.RemoveFromSelectableQueue(0);
                    }
                }
                else
                {
                    basePanel.RemoveFromSelectableQueue(0);
                }
            }
            else
            {
                // With nothing queued, a right click places a pin or opens the menu of an existing
                // pin, and a left click shows building info.
                if (eventData.button == PointerEventData.InputButton.Right)
                {
                    CreatePin(pixelUV, localCursor);
                }
                else if (eventData.button == PointerEventData.InputButton.Left)
                {
                    CheckBuildingInfo(pixelUV);
                }

                CheckIfPin(pixelUV);
            }
        }
        duringDrag = false;
    }

    /// <summary>
    /// Converts the screen point into the rect's local space, truncates to int, shifts by half the
    /// collider size so the origin moves to a corner, and divides by that size. With a 1000 by 800
    /// collider, local (-250, 100) becomes (250, 500) and then UV (0.25, 0.625). It returns false
    /// when the point cannot be mapped, leaving pixelUV at zero.
    /// </summary>
    protected bool GetPointerMapUV(PointerEventData eventData, out Vector2 pixelUV, out Vector2 localCursor)
    {
        pixelUV = new Vector2();
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position,
            eventData.pressEventCamera, out localCursor))
        {
            return false;
        }

        int x = (int)localCursor.x;
        int y = (int)localCursor.y;

        x += (int)(mapCollider.size.x / 2);
        y += (int)(mapCollider.size.y / 2);

        pixelUV.x = x / mapCollider.size.x;
        pixelUV.y = y / mapCollider.size.y;

        return true;
    }

    /// <summary>
    /// Same mapping for the mouse position, projected through GameController.WorldCamera instead of
    /// the event's camera.
    /// </summary>
    protected bool GetPointerMapUV(out Vector2 pixelUV, out Vector2 localCursor)
    {
        pixelUV = new Vector2();
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), Input.mousePosition,
            GameController.WorldCamera, out localCursor))
        {
            return false;
        }

        int x = (int)localCursor.x;
        int y = (int)localCursor.y;

        x += (int)(mapCollider.size.x / 2);
        y += (int)(mapCollider.size.y / 2);

        pixelUV.x = x / mapCollider.size.x;
        pixelUV.y = y / mapCollider.size.y;

        return true;
    }

    /// <summary>
    /// Linear search by id; returns null when no pin has it.
    /// </summary>
    public MapPin GetMapPin(int id)
    {
        foreach (MapPin mapPin in mapPins)
        {
            if (mapPin.Id == id) return mapPin;
        }
        return null;
    }

    //this is used for TargetManager
    public MapPin CreatePin(Vector3 worldPosition, KeyTranslation translation, bool forceAddPinToList = false)
    {
        // Pins made from a world position get no special tracking and use a translated label
        // instead of a hit name.
        SpecialConditionTracking specialTrackingConditions = null;

        GameObject mapPinObj = Instantiate(pinPointPrefab, Vector3.zero,
            Quaternion.identity);
        OnMapPinCreated?.Invoke(mapPinObj);
        
        MapPin pin = mapPinObj.GetComponentInChildren<MapPin>();

        pin.Init(this,Language.Get(translation) ,specialTrackingConditions, counterID);
        counterID++;

        mapPins.Add(pin);

        if (mapPinsList.AutoAddToggle.isOn || forceAddPinToList)
        {
            AddPinToList(pin);
        }

        // Places the pin at camera height above the target's x and z and then snaps it down onto
        // the terrain.
        mapPinObj.transform.position = new Vector3(worldPosition.x, cameraPositionY, worldPosition.z);
        SetHeightOnTerrain(mapPinObj.transform);

        return pin;
    }
    protected void CreatePin(Vector2 pixelUV, Vector2 localCursor, bool forceAddPinToList = false)
    {
        // Raycasts fill the shared GameControllerSecond.MemoryBuffer array, so results must be
        // read before any other raycast reuses it. RaycastNonAlloc does not sort hits, so "first"
        // below means first in the buffer, not nearest.
        SpecialConditionTracking specialTrackingConditions = null;
        string pointerHitName = "";
        bool pinInContext = false;

        int hits = Physics.RaycastNonAlloc(
              baseMapCamera.Camera.ViewportToWorldPoint(new Vector3(pixelUV.x, pixelUV.y, 6)),
              Vector3.down, GameControllerSecond.MemoryBuffer.RaycastHit, 3000f, 1 << Values.LayerValue.MINIMAP);

        // Clicking an existing pin opens its context menu and creates nothing new.
        for (int i = 0; i < hits; i++)
        {
            MapPin mapPin = GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.GetComponent<MapPin>();
            if (mapPin)
            {
                mapPinContextMenu.SetInfo(mapPin, localCursor);
                mapPinContextMenu.Open();
                pinInContext = true;
                break;
            }
        }

        if (!pinInContext)
        {
            // Takes the name and special conditions from the first hit with a UnitVitals in its
            // parents; with no such hit the pin gets an empty name.
            for (int i = 0; i < hits; i++)
            {
                UnitVitals unitVitals = GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.GetComponentInParent<UnitVitals>();
                if (unitVitals)
                {
                    pointerHitName = unitVitals.GetTranslationName();
                    specialTrackingConditions = SpecialConditionTracking.CheckAllSpecialConditions(unitVitals.gameObject);
                    break;
                }
            }
        }
        
        if (!pinInContext)
        {
            GameObject mapPinObj = Instantiate(pinPointPrefab, Vector3.zero,
                Quaternion.identity);
            OnMapPinCreated?.Invoke(mapPinObj);
            
            MapPin pin = mapPinObj.GetComponentInChildren<MapPin>();
            pin.Init(this, pointerHitName, specialTrackingConditions, counterID);
            counterID++;

            if (mapPinsList.AutoAddToggle.isOn || forceAddPinToList)
            {
                AddPinToList(pin);
            }
            
            mapPins.Add(pin);
            // Viewport depth 6 gives a world point in front of the camera, and SetHeightOnTerrain
            // then drops the pin onto the ground below it.
            mapPinObj.transform.position = baseMapCamera.Camera.ViewportToWorldPoint(new Vector3(pixelUV.x, pixelUV.y, 6));
            SetHeightOnTerrain(mapPinObj.transform);

            // Only pins made over units with special conditions are configured and registered for
            // OnBaseMapEnable notifications.
            if (specialTrackingConditions != null)
            {
                specialTrackingConditions.ConfigureMapPin(pin);
                specialTrackingPins.Add(specialTrackingConditions);
            }
          
            // Opens the context menu on the new pin so it can be edited or tracked at once.
            mapPinContextMenu.SetInfo(pin, localCursor);
            mapPinContextMenu.Open();
        }
    }

    /// <summary>
    /// Only removes bookkeeping entries; it neither untracks nor destroys the pin.
    /// </summary>
    public void RemoveElementFromDestroyPin(MapPin targetPin)
    {
        mapPins.Remove(targetPin);
        if (targetPin.SpecialConditionTracking != null)
        {
            specialTrackingPins.Remove(targetPin.SpecialConditionTracking);
        }
    }
    /// <summary>
    /// Untracks first so the TargetManager target is removed, fires the pin's removal callback,
    /// then destroys the prefab root. It does not remove the pin from mapPins itself.
    /// </summary>
    public void RemovePin(MapPin targetPin)
    {
        UntrackPin(targetPin);
        targetPin.OnMapPinRemoved?.Invoke();
        Destroy(targetPin.transform.parent.gameObject);
    }

    private bool CheckBuildingInfo(Vector2 pixelUV)
    {
        // Scans hits under the point for a PieceVitals in any parent, shows the first one found in
        // the base panel and returns true; with none it returns false so callers can close the
        // panel.
        int hits = Physics.RaycastNonAlloc(
              baseMapCamera.Camera.ViewportToWorldPoint(new Vector3(pixelUV.x, pixelUV.y, 6)),
              Vector3.down, GameControllerSecond.MemoryBuffer.RaycastHit, 3000f, 1 << Values.LayerValue.MINIMAP);

        for (int i = 0; i < hits; i++)
        {
            PieceVitals pieceVitals = GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.GetComponentInParent<PieceVitals>();
            acutalVitalsToInspect = pieceVitals;
            if (pieceVitals)
            {
                basePanel.setMapDetailedInfo(pieceVitals);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Plays the hover tween on the first pin hit and exit tweens on all other pins; with no pin
    /// hit, every pin gets the exit tween.
    /// </summary>
    private bool CheckIfPin(Vector2 pixelUV)
    {
        int hits = Physics.RaycastNonAlloc(
              baseMapCamera.Camera.ViewportToWorldPoint(new Vector3(pixelUV.x, pixelUV.y, 6)),
              Vector3.down, GameControllerSecond.MemoryBuffer.RaycastHit, 3000f, 1 << Values.LayerValue.MINIMAP);

        for (int i = 0; i < hits; i++)
        {
            MapPin mapPin = GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.GetComponent<MapPin>();
            if (mapPin)
            {
                mapPin.GetComponentInParent<TweenManagerPin>().OnHoverTween();

                DeselectAllPins(mapPin);
                return true;
            }
        }

        DeselectAllPins(null);
        return false;
    }

    public void DeselectAllPins(MapPin currentPin)
    {
        foreach (var mapPin in mapPins)
        {
            if (mapPin != currentPin)
                mapPin.GetComponentInParent<TweenManagerPin>().OnExit();
        }
    }

    /// <summary>
    /// Always returns the viewport center. The local cursor becomes (0, 0) because half the
    /// collider size is added and subtracted again: with width 1000, 0.5 * 1000 - 500 = 0.
    /// </summary>
    private Vector2 GetGamepadPosition(out Vector2 localCursor)
    {
        Vector2 pixelUV = new Vector2(0.5f, 0.5f);

        int x = (int)(pixelUV.x * mapCollider.size.x);
        int y = (int)(pixelUV.y * mapCollider.size.y);

        x -= (int)(mapCollider.size.x / 2);
        y -= (int)(mapCollider.size.y / 2);

        localCursor = new Vector2(x, y);

        return pixelUV;
    }

    /// <summary>
    /// Gamepad counterpart of a left click, using the viewport center instead of a pointer
    /// position.
    /// </summary>
    public void joySubmit()
    {
        if (basePanel.GetActualLevel() != -1)
        {
            if (basePanel.GetSelectableQueueElement() != null &&
                    (basePanel.GetSelectableQueueElement().Selectable == basePanel.BuildingInfoPanel ||
                    basePanel.GetSelectableQueueElement().Selectable == basePanel.BuildingFusePanel))
            {

                    Vector2 cursor = GetGamepadPosition(out _);
                    if (CheckBuildingInfo(cursor) == false)
                    {
                        basePanel.RemoveFromSelectableQueue(0);
                    }
            }
            else
                basePanel.RemoveFromSelectableQueue(0);
        }
        else
        {
            Vector2 cursor = GetGamepadPosition(out _);
            CheckBuildingInfo(cursor);
        }
    }

    private void SetHeightOnTerrain(Transform objectTransform)
    {
        // Snaps the object down onto terrain, searching up to 3000 units below it.
        objectTransform.SnapToTerrainOnlyDown(3000.0f, out _, Vector3.zero);
    }

    public void FocusCameraOnTarget(Transform target)
    {
        // Stops any earlier transition so only one coroutine moves the camera.
        OnBlendFinished();
        StartCoroutine(TransistCamera(new Vector3(target.position.x, cameraPositionY, target.position.z)));
    }

    public void FocusCameraOnPlayer()
    {
        // When a panel is queued the call only closes it and the camera stays where it is.
        if (basePanel.GetActualLevel() != -1)
        {
            basePanel.RemoveFromSelectableQueue(0); // remove BuildingInfoPanel
            return;
        }

        OnBlendFinished();
        StartCoroutine(TransistCamera(playerPosition));
    }

    public void OnBlendFinished()
    {
        // Stops every coroutine on this component; in this class the only one is TransistCamera.
        StopAllCoroutines();
    }

    /// <summary>
    /// Eases the camera toward the target with Lerp and unscaled time, so it also runs while the
    /// game is paused. At 60 fps each frame covers 5 percent of the remaining distance. The loop
    /// continues while the distance exceeds 1 or fewer than 1000 frames have passed, so it runs at
    /// least 1000 frames unless stopped.
    /// </summary>
    private IEnumerator TransistCamera(Vector3 target)
    {
        var counter = 0;
        while(Vector3.Distance(baseMapCamera.Camera.transform.position, target) > 1f || counter < 1000)
        {
            baseMapCamera.Camera.transform.position = Vector3.Lerp(baseMapCamera.Camera.transform.position, target, Time.unscaledDeltaTime * 3);
            counter++;
            yield return null;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!duringDrag)
            return;

        // With a mouse, the drag is ignored when a ray from the main camera hits a collider whose
        // name is not "BaseMap".
        if (PadDetector.Instance.GetLastUsedDevice().type != ControllerType.Joystick &&
            Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit) &&
            hit.collider != null && hit.collider.name != "BaseMap")
        {
            return;
        }

        if (!GetPointerMapUV(eventData, out Vector2 pixelUV, out Vector2 localCursor))
        {
            return;
        }

        // Moves the camera by the world distance between the previous and current pointer
        // positions, so the ground under the cursor stays under it.
        Vector3 offset =
              baseMapCamera.Camera.ViewportToWorldPoint(new Vector3(lastMapHoldPixelUV.x, lastMapHoldPixelUV.y, 6)) -
              baseMapCamera.Camera.ViewportToWorldPoint(new Vector3(pixelUV.x, pixelUV.y, 6));
        baseMapCamera.Camera.transform.position += offset;
        lastMapHoldPixelUV = pixelUV;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Only left-button drags pan the map.
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        duringDrag = true;

        if (basePanel.GetActualLevel() != -1)
        {
            basePanel.RemoveFromSelectableQueue(0); // remove BuildingInfoPanel
        }

        // Stores the start UV for OnDrag. If the point cannot be mapped, the running transition is
        // left alone, but duringDrag is already set.
        if (!GetPointerMapUV(eventData, out lastMapHoldPixelUV, out Vector2 localCursor))
        {
            return;
        }
        OnBlendFinished();
    }

    /// <summary>
    /// duringDrag is cleared in OnPointerClick, not here.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
    }

    [Header("Compass Panel")]
    [SerializeField] private TextMeshProUGUI posText;

    public void UpdatePositionText()
    {
        // Shows the camera center, converted by StandardCords, as x and z with two decimals on
        // separate lines.
        var cursorPositon = StandardCords.GetAbsolutePosition(baseMapCamera.Camera.transform.position);
        posText.text = cursorPositon.x.ToString("F2") + '\n' + cursorPositon.z.ToString("F2");
    }

    public void SelectMap()
    {
        basePanel.SelectLastSelected();
    }

    /// <summary>
    /// Restores the auto-add toggle, then rebuilds each saved pin from its prefab. counterID is
    /// raised past the highest loaded id: ids 0, 4 and 2 leave it at 5.
    /// </summary>
    public void OnLoad()
    {
        if (ES2.Exists("EnviroData?tag=AutoAddToggle"))
        {
            bool autoAdd = ES2.Load<bool>("EnviroData?tag=AutoAddToggle");
            mapPinsList.AutoAddToggle.isOn = autoAdd;
        }

        if (ES2.Exists("EnviroData?tag=MapPins"))
        {
            MapPinEs2[] mapPinLoaded = ES2.LoadArray<MapPinEs2>("EnviroData?tag=MapPins");
            List<MapPin> mapPinsForList = new List<MapPin>();
            for (int i = 0; i < mapPinLoaded.Length; i++)
            {
                MapPin pin = Instantiate(pinPointPrefab, Vector3.zero,
                    Quaternion.identity).GetComponentInChildren<MapPin>();

                mapPins.Add(pin);
                pin.InitFromLoad(this, mapPinLoaded[i]);

                if (pin.Id >= counterID)
                    counterID = pin.Id + 1;

                // Saved list positions are gathered and added in ascending order below, so the
                // list panel keeps its saved order.
                if (mapPinLoaded[i].positionInList != -1)
                {
                    mapPinsForList.Add(pin);
                    pin.PositionInList = mapPinLoaded[i].positionInList;
                }

                // A stored color of 0 means untracked; any other value is tracked again through
                // TrackPin, which also restores the TargetManager target.
                if (mapPinLoaded[i].trackColor != 0)
                {
                    TrackPin(pin, (TrackButtonColor)mapPinLoaded[i].trackColor);
                }

                if (mapPinLoaded[i].specialConditionTracking != -1)
                {
                    specialTrackingPins.Add(pin.SpecialConditionTracking);
                }
            }

            // OrderBy keeps loaded order for equal positions.
            var sortedList = mapPinsForList.OrderBy(o => o.PositionInList).ToList();
            foreach(var pin in sortedList)
            {
                AddPinToList(pin);
            }
        }
    }

    public void OnSave()
    {
        // Saves every pin in mapPins, including the first-building pin and pins not shown in the
        // list, together with the auto-add toggle state.
        toES2.Clear();

        for (int i = 0; i < mapPins.Count; i++)
        {
            toES2.Add(new MapPinEs2(mapPins[i]));
        }
        ES2.Save(toES2.ToArray(), "EnviroData?tag=MapPins");
        ES2.Save(mapPinsList.AutoAddToggle.isOn, "EnviroData?tag=AutoAddToggle");
    }
}
}
