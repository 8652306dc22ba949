/*
 * Moves an elevator car between evenly spaced floors and handles what happens while the player
 * rides it. GoToFloor takes a floor request and checks it through TryGoToFloor, which needs power
 * and a working circuit board. It then closes doors or barriers and runs a single coroutine that
 * lerps the car toward the target, asking ElevatorModeHandler to keep the player on the car.
 * Entering and leaving the trigger area switches lights, buttons, jumping, monitors and the shared
 * LastElevator reference, and the coroutine checks that reference to abort a move.
 * ElevatorEnablerAudio, on the same object, fades a movement sound by the car's distance to its
 * target.
 */
using System.Linq;
using System;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.CircuitBoardController.Tutorial;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Points;
using Evlemex.OccupyMars.Utils;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ElevatorEnabler : PlayerTriggerArea
{
    public Collider ElevatorCollider
    {
        get => elevatorCollider;
    }
    public int FloorIndex
    { 
        get => floorIndex;
        private set => floorIndex = value;
    }

    /// <summary>
    /// True only while the shared ElevatorModeHandler points at this elevator. It is set on entry
    /// and cleared on exit, and the save data records it.
    /// </summary>
    public bool IsPlayerInside => elevatorModeHandler.LastElevator == this;

    public SinglePowerDevice SinglePowerDevice
    {
        get => singlePowerDevice;
    }


    public ElevatorEnablerUI ElevatorEnablerUI
    {
        get => elevatorEnablerUI;
    }


    [SerializeField]
    private SinglePowerDevice singlePowerDevice;
    [SerializeField]
    private ElevatorBoardController elevatorBoradController;

    [SerializeField]
    private Transform elevatorTransform;
    [SerializeField]
    private Transform[] floors;

    /// <summary>
    /// Exclusive upper bound for requested floors; minusFloors gives the lower bound. For example,
    /// minusFloors -1 with numberOfFloors 3 allows floors -1, 0, 1 and 2.
    /// </summary>
    [SerializeField]
    private int numberOfFloors;
    [SerializeField]
    private int floorIndex;
    [SerializeField]
    private bool isMoving;


    [SerializeField]
    private float elevatorSpeed = 1;
    /// <summary>
    /// Local distance under which the car counts as arrived and is snapped onto its target.
    /// </summary>
    [SerializeField]
    private float isMovingDistanceThreshold = 0.1f;

    [Header("Monitor2 interactable objects to disable when player is inside elevator")]
    [SerializeField]
    private List<Monitor2> monitorInteractablesToDisable = new List<Monitor2>();

    [SerializeField]
    private Collider elevatorCollider;

    [SerializeField]
    private bool elevatorWithLight;
    [SerializeField]
    private GameObject elevatorLightParent;
    [SerializeField]
    private MeshRenderer emissionMesh;
    private Material emissionMaterial;

    [SerializeField]
    private DoorCheckingTypes doorCheckingType;

    [SerializeField]
    private List<OccPortalToogleDelayer> doorsToggleDelayers = new List<OccPortalToogleDelayer>();
    /// <summary>
    /// Filled in Awake from doorsToggleDelayers in the same order, so index i in both lists is the
    /// same door; GoToFloor relies on that.
    /// </summary>
    private List<DoOnInteract> doorsInteractions = new List<DoOnInteract>();

    [SerializeField]
    private BarriersOpening barriersOpening;


    /// <summary>
    /// Offset from floors[0] to floors[1]; each floor sits this far from the previous one.
    /// </summary>
    private Vector3 localDifference;
    /// <summary>
    /// Target the car lerps toward; changing it during a move redirects the running coroutine.
    /// </summary>
    private Vector3 newElevatorLocalPosition;
    /// <summary>
    /// Floor the car left on its last request; the coroutine rolls back to it if the player leaves
    /// before the car moves.
    /// </summary>
    private int lastFloorIndex;
    private bool playerInRange;
    private ElevatorEnablerUI elevatorEnablerUI;
    private ElevatorEnablerAudio elevatorEnablerAudio;

    /// <summary>
    /// Non-null while a move is in progress, so a second request reuses the running coroutine
    /// instead of starting another.
    /// </summary>
    private Coroutine updateCoroutine;
    private ElevatorModeHandler elevatorModeHandler;
    [Range(-2,0)]
    [SerializeField] int minusFloors;

    public event Action OnFloor0Action;

    public bool IsPlayerInRange => playerInRange;

    private void SetActiveElevatorSystem(bool active)
    {
        // Returns early when nothing changes, so the UI component is toggled only on real
        // transitions.
        if (active == playerInRange)
        {
            return;
        }

        playerInRange = active;
        this.ElevatorEnablerUI.enabled = active;
    }

    void Awake()
    {
        elevatorEnablerUI = GetComponent<ElevatorEnablerUI>();

        // Door interactions are collected only in Door mode; otherwise the list stays empty and
        // ChangeDoorsBlock does nothing.
        if (doorCheckingType == DoorCheckingTypes.Door)
        {
            foreach (OccPortalToogleDelayer toggleDelayer in doorsToggleDelayers)
            {
                doorsInteractions.Add(toggleDelayer.GetComponent<DoOnInteract>());
            }
        }

        
    }

    void Start()
    {
        // The emission material is found by a name fragment among the renderer's materials, then
        // set to black so the car starts unlit until the player enters.
        if (elevatorWithLight)
        {
            elevatorLightParent.SetActive(false);

            List<Material> materials = new List<Material>();
            emissionMesh.GetMaterials(materials);
            for (int i = 0; i < materials.Count; i++)
            {
                if (materials[i].name.Contains("BuildingEmiss"))
                {
                    emissionMaterial = materials[i];
                    break;
                }
            }
            emissionMaterial.SetColor("_emissColor", Color.black);
        }

        elevatorEnablerAudio = GetComponent<ElevatorEnablerAudio>();

        // lastFloorIndex starts equal to the current floor, so an aborted first move stays where
        // it is.
        lastFloorIndex = FloorIndex;
        SetActiveElevatorSystem(false);
        // Must run before any floor position is computed; with localDifference still zero every
        // floor would resolve to floors[0].
        CalculateLocalFloorPositionDifference();
        newElevatorLocalPosition = GetFloorLocalPosition(FloorIndex);
        elevatorTransform.localPosition = GetFloorLocalPosition(FloorIndex);

        elevatorBoradController.Init();

        if (doorCheckingType == DoorCheckingTypes.Barriers && barriersOpening != null)
        {
            // Barrier indices are the floor index plus one, e.g. floor 0 uses barrier 1 and floor
            // -1 uses barrier 0.
            barriersOpening.LastFloor = floorIndex + 1;
        }
        
        // Buttons start blocked and are unblocked only when the player enters.
        elevatorEnablerUI.BlockButtons();
        elevatorModeHandler = ElevatorModeHandler.Instance;
    }

    void OnDestroy()
    {
        // Takes the audio source off the SoundManager pause list so no entry remains for a
        // destroyed elevator.
        if (elevatorEnablerAudio.audioSource && SoundManager.Instance.audioSourcesToPause.Contains(elevatorEnablerAudio.audioSource))
        {
            SoundManager.Instance.audioSourcesToPause.Remove(elevatorEnablerAudio.audioSource);
        }      
    }

    /// <summary>
    /// Reverses OnCounterChangeFrom0: monitors are re-enabled, lights go off, the audio source
    /// leaves the pause list, buttons block and jumping is allowed again. Clearing LastElevator
    /// also makes a pending UpdateCoroutine roll back instead of moving.
    /// </summary>
    protected override void OnCounterSetTo0()
    {
        base.OnCounterSetTo0();

        foreach (Monitor2 monitorInteractable in monitorInteractablesToDisable)
        {
            monitorInteractable.enabled = true;
        }


        if (elevatorWithLight)
        {
            elevatorLightParent.SetActive(false);
            emissionMaterial.SetColor("_emissColor", Color.black);
        }
        if (elevatorEnablerAudio.audioSource && SoundManager.Instance.audioSourcesToPause.Contains(elevatorEnablerAudio.audioSource))
        {
            SoundManager.Instance.audioSourcesToPause.Remove(elevatorEnablerAudio.audioSource);
        }
        elevatorEnablerUI.BlockButtons();
        elevatorModeHandler.SetCanJump(true);
        elevatorModeHandler.LastElevator = null;
        SetActiveElevatorSystem(false);
    }

    /// <summary>
    /// Entry path: disables the listed monitors, lights the car, registers the audio source for
    /// pausing, shows usable buttons, claims LastElevator and stops jumping. The audio component is
    /// re-enabled here because it switches itself off when idle.
    /// </summary>
    protected override void OnCounterChangeFrom0() 
    {
        base.OnCounterChangeFrom0();

        foreach (Monitor2 monitorInteractable in monitorInteractablesToDisable)
        {
            monitorInteractable.enabled = false;
        }

        if (elevatorWithLight)
        {
            elevatorLightParent.SetActive(true);
            emissionMaterial.SetColor("_emissColor", Color.white);
        }
        if(elevatorEnablerAudio.audioSource && !SoundManager.Instance.audioSourcesToPause.Contains(elevatorEnablerAudio.audioSource))
        {
            SoundManager.Instance.audioSourcesToPause.Add(elevatorEnablerAudio.audioSource);
        }
        elevatorEnablerUI.UnBlockButtons();
        elevatorModeHandler.LastElevator = this;
        elevatorModeHandler.SetCanJump(false);
        SetActiveElevatorSystem(true);
        elevatorEnablerAudio.enabled = true;
    }

    /// <summary>
    /// Performs one move. It waits until the player is grounded and records the player's height
    /// above the elevator collider, then waits for barriers or doors to finish closing. If the
    /// player left meanwhile the request is reverted; otherwise the car lerps each frame until
    /// UpdateIsMoving reports arrival.
    /// </summary>
    private IEnumerator UpdateCoroutine()
    {
        if (elevatorModeHandler.IsGrounded() == false)
        {
            yield return new WaitUntil(() => elevatorModeHandler.IsGrounded());
        }
        // Measured after grounding so it is the standing height. For example, a player at y 5.1
        // over a collider at y 4 gives 1.1, which the handler adds back each frame.
        elevatorModeHandler.HeightOffset = elevatorModeHandler.transform.position.y - ElevatorCollider.transform.position.y;

        

        if (doorCheckingType == DoorCheckingTypes.Barriers && barriersOpening != null)
        {
            yield return new WaitUntil(() => barriersOpening.Closing == false);
        }
        else if (doorCheckingType == DoorCheckingTypes.Door)
        {
            foreach (OccPortalToogleDelayer doorDelayer in doorsToggleDelayers)
            {
                // Each open or still-animating door is awaited in turn, then its pending toggles
                // are stopped so it cannot reopen during the ride.
                if (doorDelayer.occPort.open || doorDelayer.IsChangingState == true)
                {
                    yield return new WaitUntil(() => doorDelayer.occPort.open == false && doorDelayer.IsChangingState == false);
                    doorDelayer.StopCoroutines();
                }
            }

            ChangeDoorsBlock(true);
        }

        // LastElevator is null when the player stepped out during the waits above. The target
        // rolls back to lastFloorIndex and that floor's barrier reopens, without moving the car.
        if (elevatorModeHandler.LastElevator == null)
        {
            if (doorCheckingType == DoorCheckingTypes.Barriers && barriersOpening != null)
            {
                barriersOpening.OpenBarrier(lastFloorIndex + 1);
            }

            floorIndex = lastFloorIndex;
            this.ElevatorEnablerUI.UpdateUI();
            UpdateCurrentFloorHeight();

            ChangeDoorsBlock(false);

            // Cleared before exiting so the next GoToFloor can start a new coroutine.
            updateCoroutine = null;
            if (Touchscreen.Instance)
            {
                Touchscreen.Instance.IsBlocked = false;
            }
            yield break;
        }

        UpdateIsMoving();
        while (isMoving)
        {
            MoveToPosition();

            // Refreshing the handler's timer every frame keeps the player snapped to the car while
            // it moves and briefly after.
            elevatorModeHandler.DoUpdate();
            UpdateIsMoving();
            yield return null;
        }


        ChangeDoorsBlock(false);

        updateCoroutine = null;

        if (Touchscreen.Instance)
        {
            Touchscreen.Instance.IsBlocked = false;
        }
    }

    /// <summary>
    /// Moves a fixed fraction of the remaining distance each frame, so the car slows near the
    /// target. With elevatorSpeed 1 and a 0.02 s frame, 3 units left becomes 2.94. It never exactly
    /// reaches the target, which is why UpdateIsMoving snaps it.
    /// </summary>
    private void MoveToPosition()
    {
        elevatorTransform.localPosition = Vector3.Lerp(elevatorTransform.localPosition,
            newElevatorLocalPosition,
            elevatorSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Within isMovingDistanceThreshold the car is placed exactly on the target and, in Barriers
    /// mode with barriers present, the new floor's barrier opens; isMoving then turns false and the
    /// move loop ends.
    /// </summary>
    private void UpdateIsMoving()
    {
        bool isMovingByThreshold = IsMovingByThreshold(isMovingDistanceThreshold);
        if (isMovingByThreshold == false)
        {
            elevatorTransform.localPosition = newElevatorLocalPosition;
            if (doorCheckingType == DoorCheckingTypes.Barriers && barriersOpening != null && barriersOpening.HaveBarriers)
            {
                barriersOpening.OpenBarrier(FloorIndex + 1);
            }
        }
        isMoving = isMovingByThreshold;
    }

    /// <summary>
    /// Keeps only the floor's height; x and z of the target are set to zero.
    /// </summary>
    private void UpdateCurrentFloorHeight()
    {
        newElevatorLocalPosition = new Vector3(0, GetFloorLocalPosition(FloorIndex).y, 0);
    }

    /// <summary>
    /// Linear in the index from floors[0]: with floors[0] at y 0 and floors[1] at y 4, floor 3
    /// gives y 12 and floor -1 gives y -4. Indices at or above numberOfFloors fall back to
    /// floors[0].
    /// </summary>
    private Vector3 GetFloorLocalPosition(int floorIndex)
    {
        if (floorIndex < numberOfFloors)
        {
            return floors[0].localPosition + localDifference * floorIndex;
        }

        return floors[0].localPosition;
    }

    /// <summary>
    /// Needs exactly two floor markers, one floor apart; any other count throws, which stops Start
    /// before the car is positioned.
    /// </summary>
    private void CalculateLocalFloorPositionDifference()
    {
        if (floors.Length == 2)
        {
            localDifference = floors[1].localPosition - floors[0].localPosition;
        }
        else
        {
            throw new Exception("floors.Length should be == 2");
        }
    }

    /// <summary>
    /// Public so ElevatorEnablerAudio can test distance to the target with its own threshold.
    /// </summary>
    public bool IsMovingByThreshold(float distanceThreshold)
    {
        if (Vector3.Distance(elevatorTransform.localPosition, newElevatorLocalPosition) < distanceThreshold)
        {
            return false;
        }

        return true;  
    }

    /// <summary>
    /// Restores a saved floor without animating. The index is clamped to minusFloors..numberOfFloors. The
    /// parameter shadows the field, so this.floorIndex is the value just stored through FloorIndex.
    /// </summary>
    public void GoToFloorOnLoad(int floorIndex, bool isPlayerInside)
    {
        floorIndex = Mathf.Clamp(floorIndex, minusFloors, numberOfFloors);
        lastFloorIndex = FloorIndex;
        FloorIndex = floorIndex;
        // Places the car directly; no coroutine runs, so doors and barriers are not closed first.
        elevatorTransform.localPosition = GetFloorLocalPosition(this.floorIndex);
        if (isPlayerInside)
        {
            // Replays the entry path so lights, buttons and LastElevator match a player saved
            // inside, then places the player using the handler's stored height offset.
            OnCounterChangeFrom0();
            elevatorModeHandler.OnPlayerInElevatorLoad();
        }
        this.ElevatorEnablerUI.UpdateUI();
        if (doorCheckingType == DoorCheckingTypes.Barriers && barriersOpening != null)
        {
            barriersOpening.OpenBarrier(floorIndex + 1);
        }
        UpdateCurrentFloorHeight();
    }

    /// <summary>
    /// Rejected requests change nothing. Otherwise the touchscreen is locked until the coroutine
    /// ends, the current floor's barrier closes, doors get toggled and blocked, and the target
    /// floor is stored before the move starts.
    /// </summary>
    public void GoToFloor(int floorIndex)
    {
        if(TryGoToFloor(floorIndex) == false)
        {
            return;
        }

        if (Touchscreen.Instance)
        {
            Touchscreen.Instance.IsBlocked = true;
        }

        if (doorCheckingType == DoorCheckingTypes.Barriers && barriersOpening != null)
        {
            barriersOpening.CloseBarrier(FloorIndex + 1);
        }

        if (doorCheckingType == DoorCheckingTypes.Door)
        {
            for (int i = 0; i < doorsToggleDelayers.Count; i++)
            {
                // Two door states get one interaction each, open and idle or closed but changing
                // state, and the door is then blocked; UpdateCoroutine later waits for each to be
                // closed and idle.
                if (doorsToggleDelayers[i].occPort.open == true && doorsToggleDelayers[i].IsChangingState == false)
                {
                    doorsInteractions[i].OnInteract(GameController.LocalPlayer);
                    doorsInteractions[i].BlockInteraction = true;
                }
                else if (doorsToggleDelayers[i].occPort.open == false && doorsToggleDelayers[i].IsChangingState == true)
                {
                    doorsInteractions[i].OnInteract(GameController.LocalPlayer);
                    doorsInteractions[i].BlockInteraction = true;
                }
            }
        }

        // lastFloorIndex keeps the departure floor so an aborted move can return to it.
        lastFloorIndex = FloorIndex;
        FloorIndex = floorIndex;
        this.ElevatorEnablerUI.UpdateUI();

        UpdateCurrentFloorHeight();

        // If a move is already running it follows the new newElevatorLocalPosition on its next
        // frame.
        if (updateCoroutine == null)
        {
            updateCoroutine = StartCoroutine(UpdateCoroutine());
        }
        // Raised when floor 0 is requested, before the car arrives.
        if (FloorIndex == 0)
        {
            OnFloor0Action?.Invoke();
        }
    }

    /// <summary>
    /// Accepts floors from minusFloors up to numberOfFloors minus one, and only while the elevator
    /// has power and an installed, unbroken board. It changes no state, so the UI also uses it to
    /// decide which arrows to show.
    /// </summary>
    public bool TryGoToFloor(int floorIndex)
    {
        if (IsElevatorActive() == false)
        {
            return false;
        }
        if(floors == null)
        {
            return false;
        }

        if (floorIndex >= numberOfFloors || floorIndex < minusFloors)
        {
            return false;
        }

        return true;
    }

    public bool IsElevatorActive()
    {
        return CheckPower() && CheckCircuit();
    }


    private bool CheckPower()
    {
        // An elevator with no power device counts as powered.
        if (singlePowerDevice == null)
        {
            return true;
        }

        return singlePowerDevice.isEnoughValue();
    }

    private bool CheckCircuit()
    {
        return elevatorBoradController.isInstalled && !elevatorBoradController.isBroken;
    }

    /// <summary>
    /// Locks or unlocks every collected door interaction at once.
    /// </summary>
    private void ChangeDoorsBlock(bool blocked)
    {
        foreach (DoOnInteract doInteract in doorsInteractions)
        {
            doInteract.BlockInteraction = blocked;
        }
    }


    private enum DoorCheckingTypes
    {
        None,
        Door,
        Barriers
    }
}

/// <summary>
/// Fades the movement sound in and out. Start stores the inspector volume as the full level, mutes
/// the source and disables the component. ElevatorEnabler re-enables it on entry, and UpdateAudio
/// turns it off again once nothing plays and the player is out of range.
/// </summary>
public class ElevatorEnablerAudio : MonoBehaviour
{
    [SerializeField]
    public AudioSource audioSource;

    [SerializeField] 
    private float volumeLerpSpeed = 0.9f;
    [SerializeField]
    private float minVolume = 0.07f;
    /// <summary>
    /// Its default is larger than ElevatorEnabler's default movement threshold, so the sound fades
    /// out while the car is still closing in.
    /// </summary>
    [SerializeField]
    private float isMovingDistanceThreshold_Audio = 0.2f; 

    private float startVolume;
    private ElevatorEnabler elevatorEnabler;


    void Start()
    {
        elevatorEnabler = GetComponent<ElevatorEnabler>();
        startVolume = audioSource.volume;
        audioSource.volume = 0;
        
        enabled = false;
    }

    void Update()
    {
        // While player input is disabled the sound is stopped outright rather than faded.
        if (!GameControllerSecond.Instance.playerInputHandler.enabled)
        {
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
            return;
        }
        UpdateAudio();
    }


    void UpdateAudio()
    {
        if (!audioSource.isPlaying && !elevatorEnabler.IsPlayerInRange)
        {
            enabled = false;
            return;
        }

        if (elevatorEnabler.IsMovingByThreshold(isMovingDistanceThreshold_Audio)) 
        {
            // Already playing at full volume, so there is nothing to change.
            if (audioSource.isPlaying && startVolume - audioSource.volume < 0.001f)
            {
                return;
            }
            // Playback does not start while the pause menu is open.
            if(!audioSource.isPlaying && !GameControllerSecond.Instance.PauseMenuManager.IsActive)
            {
                audioSource.Play();
            }
            // Approaches startVolume by a fraction each frame; with speed 0.9 and a 0.02 s frame
            // the gap shrinks by 1.8% per frame.
            audioSource.volume = Mathf.Lerp(audioSource.volume, startVolume, volumeLerpSpeed * Time.deltaTime);
        }
        else
        {
            if (!audioSource.isPlaying && audioSource.volume == 0)
            {
                return;
            }

            audioSource.volume = Mathf.Lerp(audioSource.volume, 0, volumeLerpSpeed * Time.deltaTime);

            // Below minVolume the fade is cut to silence and playback stops, since the lerp only
            // approaches zero.
            if (audioSource.volume < minVolume)
            {
                audioSource.volume = 0;
                if (audioSource.isPlaying)
                {
                    audioSource.Stop();

                }
            }
        }

    }

}
