/*
 * Runs one outpost: it waits until generation has finished and the player is near, initializes its
 * rooms, tracks the player's room, and sets the static weather flags and strengths on BigTornado,
 * DustDevilsOperator and SandStormAuraPart. Room adjacency and door changes, and player entry and
 * exit, all end in AffectPlayer, which chooses the exposure. Rooms are expected as children of the
 * first child transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;


public class OutpostRoot : MonoBehaviour
{
    public List<GameObject> outpostRooms = new List<GameObject>();
    public OutpostRoom playerRoom;
    public OutpostRoom lastPlayerRoom;
    public bool baseSealed;
    public bool hardUnsealed;
    public bool affect;
    GameObject closestObject;
    public bool childFound;
    /// <summary>
    /// Guards CheckClosest so only one polling loop runs; clearing it ends the loop on its next
    /// pass.
    /// </summary>
    public bool isCheckClosestRunning;
    public bool initialized;

   

    

    public Transform closestChild;
    /// <summary>
    /// Smallest ghost-child distance seen so far; starting at float.MaxValue lets the first child
    /// found win.
    /// </summary>
    float closestDistance=float.MaxValue;
    /// <summary>
    /// Initialization needs the player closer than this, and CheckIsIsInbase deinitializes only
    /// beyond this plus 5, so with 60 the outpost turns on under 60 units and off past 65.
    /// </summary>
    public float EnterExitDist = 60;
    public float affectPower = 1;

    void Start()
    {
        StartCoroutine(InitDistCheck(false));
    }

    [ContextMenu("Init")]
    public void Init()
    {
        // Every room registers and enables its triggers before any Init2 runs, so door checks
        // happen only after all rooms are set up.
        childFound = false;
        foreach (Transform child in transform.GetChild(0))
        {
            OutpostRoom test = child.GetComponent<OutpostRoom>();

            if (test != null)
            {
                test.outpostRoot = this;
                test.Init();
            }

        }
        foreach (Transform child in transform.GetChild(0))
        {
            OutpostRoom test = child.GetComponent<OutpostRoom>();

            if (test != null)
            {
                test.Init2();
            }

        }

        IsInTrigger();
        AffectPlayer();
    }

    public void DeInit()
    {
        // Restores full exposure at power 1, stops every coroutine including the distance and
        // proximity polls, and switches off each room's triggers.
        WeatherAffect(true, 1);
        StopAllCoroutines();
        for (int i=0;i< outpostRooms.Count;i++)
        {
            outpostRooms [i].GetComponent<OutpostRoom>().DeInit();
        }

    }

    public void AddOutpostRoom(GameObject newOutpostRoom)
    {
        if (!outpostRooms.Contains(newOutpostRoom))
        {
            outpostRooms.Add(newOutpostRoom);
        }
    }

    public void RemoveOutpostRoom(GameObject outpostRoomToRemove)
    {
        

        // Destroyed rooms compare equal to null in Unity and are purged; i-- keeps the index on
        // the element that shifted into the removed slot.
        outpostRooms.Remove(outpostRoomToRemove);

        for(int i = 0; i < outpostRooms.Count; i++)
        {
            if(outpostRooms[i] == null)
            {
                outpostRooms.RemoveAt(i);
                i--;
            }
        }
        

        foreach (GameObject outpostRoom in outpostRooms)
        {
            outpostRoom.GetComponent<OutpostRoom>().RemoveAdjacentRoom(outpostRoomToRemove);
        }


        // Coroutines can't start on an inactive object, so the 0.2 s last-door refresh is
        // scheduled only while active in the hierarchy.
        if (gameObject.activeInHierarchy) {
            StartCoroutine(UpdateLastDoor());
        }
    }

    IEnumerator UpdateLastDoor() {
        yield return new WaitForSeconds(0.2f);

        UpdateForLastDoor();
    }

    void UpdateForLastDoor() {
        foreach (Transform child in transform.GetChild(0))
        {
            OutpostRoom test = child.GetComponent<OutpostRoom>();

            if (test != null)
            {
                test.CheckIfLastDoor();
            }

        }

        AffectPlayer();
    }

    public void OnPlayerEnterRoom(OutpostRoom room)
    {
        playerRoom = room;
        

        AffectPlayer();

    }

    public void OnPlayerExitRoom(OutpostRoom room)
    {

        // Leaving a room other than the current one means the player has already entered a new
        // room, so only the previous room is remembered; leaving the current room clears both.
        if (room != playerRoom)
        {
           
            lastPlayerRoom = playerRoom;
            AffectPlayer();
        }
        else if(room == playerRoom)
        {
            playerRoom = null;
            lastPlayerRoom = null;
            AffectPlayer();

        }
        else
        {
            AffectPlayer();
        }

    }

    /// <summary>
    /// Outside any room: full exposure at power 1. In a room with ghost neighbors, an open door
    /// exposes the player, while a closed door exposes them only when the nearest ghost child is
    /// under 1 unit away; at 1.5 units, or with no child found yet (infinite distance), effects go
    /// off and polling stops. A room with no door is always exposed. Without ghost neighbors,
    /// self-standing or opened rooms expose the player and any other room seals them off.
    /// </summary>
    [ContextMenu("AffectPlayer")]
    public void AffectPlayer()
    {
        if (playerRoom != null)
        {
            if (playerRoom.haveGhostRoomNeightbors) {

                if (!isCheckClosestRunning)
                {
                    isCheckClosestRunning = true;
                    StartCoroutine(CheckClosest());
                }

                if (playerRoom.hasDoor && playerRoom.isDoorOpen)
                {
                    // Strength 0 only raises the flags; the power keeps the value CheckClosest
                    // last computed.
                    WeatherAffect(true, 0);
                    affect = true;

                }
                else
                {
                    if (playerRoom.hasDoor && playerRoom.isDoorOpen == false && GetDistanceToClosestChild() >= 1) {
                        WeatherAffect(false, 0);
                        isCheckClosestRunning = false;
                        affect = false;
                    }
                    else if(playerRoom.hasDoor && GetDistanceToClosestChild() <= 2)
                    {
                        WeatherAffect(true, 0);
                        affect = true;
                    }
                    else if(playerRoom.hasDoor && GetDistanceToClosestChild() > 2)
                    {
                        isCheckClosestRunning = false;
                        WeatherAffect(false, 0);
                        affect = false;
                    }
                    else
                    {
                        WeatherAffect(true, 0);
                        affect = true;
                    }
                }
            }
            else 
            {

                if (playerRoom.selfStand)
                {

                    if (!isCheckClosestRunning) {
                        isCheckClosestRunning = true;
                        StartCoroutine(CheckClosest());
                    }
                    
                    WeatherAffect(true, 0);

                    affect = true;

                }
                else if (playerRoom.opened) {

                    if (!isCheckClosestRunning)
                    {
                        isCheckClosestRunning = true;
                        StartCoroutine(CheckClosest());
                    }

                    WeatherAffect(true, 0);

                    affect = true;

                }
                else {
                    WeatherAffect(false, 0);

                    affect = false;
                    isCheckClosestRunning = false;
                }
            }
        }
        else
        {
            WeatherAffect(true, 1);

            affect = true;
            isCheckClosestRunning = false;
        }
    }

    public void OnDoorStateChange(OutpostRoom room)
    {
    }

    public void OnEndRoomDoorOpened(OutpostRoom room)
    {
        CheckBaseSeal(room);
    }

    public void CheckBaseSeal(OutpostRoom room)
    {
        AffectPlayer();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == Values.LayerValue.PLAYER_LAYER && this.enabled && playerRoom == null)
        {
            StartCoroutine(InitDistCheck(true));    
        }
    }
    IEnumerator InitCoru() {

        // Set before the 1 s delay so the distance poll can't schedule a second Init meanwhile.
        initialized = true;

        yield return new WaitForSeconds(1);

        Init();
    }

    /// <summary>
    /// Polls once per second by restarting itself. After a trigger entry it waits only for
    /// MapMagicOutpost to report finished; otherwise it also needs the player within EnterExitDist,
    /// no prior initialization and this component enabled.
    /// </summary>
    IEnumerator InitDistCheck(bool triggerEnter) {

        yield return new WaitForSeconds(1);
        if (triggerEnter)
        {
       
            if (transform.GetComponent<MapMagicOutpost>() != null && GetComponent<MapMagicOutpost>().finished == true)
            {
                StartCoroutine(InitCoru());
            }
            else
            {
                StartCoroutine(InitDistCheck(true));
            }
        }
        else {
           
            if (transform.GetComponent<MapMagicOutpost>() != null && GetComponent<MapMagicOutpost>().finished==true)
            {
               
                if (Vector3.Distance(UltimateSurvival.GameController.LocalPlayer.transform.position, transform.position) < EnterExitDist && initialized == false && enabled==true)
                {
                    StartCoroutine(InitCoru());
                }
                else {
                    StartCoroutine(InitDistCheck(false));
                }
            }
            else
            {
                StartCoroutine(InitDistCheck(false));
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == Values.LayerValue.PLAYER_LAYER && this.enabled)
        {
           
            DeInit();
        }
    }

    void IsInTrigger() {
        StartCoroutine(CheckIsIsInbase());
    }

    IEnumerator CheckIsIsInbase() {
        yield return new WaitForSeconds(2);

        if (Vector3.Distance(UltimateSurvival.GameController.LocalPlayer.transform.position, transform.position) > EnterExitDist+5 && initialized == true){

            DeInit();
        }
        else
        {
            StartCoroutine(CheckIsIsInbase());
        }
    }

    IEnumerator CheckClosest() {
       
        // Every 0.1 s, ghost children are compared against the persisting closestDistance and the
        // distance is turned into power: with affectDistance 3 and the nearest child 1.5 away,
        // Clamp01(0.5) is 0.5 and Lerp(1, 0, 0.5) gives 0.5; at 3 or more the power is 0.
        while (isCheckClosestRunning) { 
        if(playerRoom != null && playerRoom.GhostRooms != null) {
                foreach(GameObject ghostRoom in playerRoom.GhostRooms)
                {
                    foreach(Transform child in ghostRoom.transform)
                    {
                        float distance = Vector3.Distance(UltimateSurvival.GameController.LocalPlayer.transform.position, child.position);
                        if (distance < closestDistance)
                        {
                            closestChild = child;
                            closestDistance = distance;
                        }
                    }
                }
                if (closestChild != null) {
                    float affectPow = Mathf.Clamp01(GetDistanceToClosestChild() / playerRoom.affectDistance);
                    affectPower = Mathf.Lerp(1, 0, affectPow);

                    BigTornado.affectPower = affectPower;
                    DustDevilsOperator.affectPowerop = affectPower;
                    SandStormAuraPart.affectPowerop = affectPower;
                }
            }
        yield return new WaitForSeconds(0.1f);
        }
    }

    Transform GetClosestChild() {

        Transform closestUnderTransform = null;
        float cloDist = Mathf.Infinity;
        foreach (GameObject ghostRoom in playerRoom.GhostRooms)
        {
            foreach (Transform child in ghostRoom.transform)
            {
                float distance = Vector3.Distance(UltimateSurvival.GameController.LocalPlayer.transform.position, child.position);
                if (distance < cloDist)
                {
                    closestUnderTransform = child;
                    cloDist = distance;
                }
            }
        }

        return closestUnderTransform;
    }

    /// <summary>
    /// Infinity when no child is cached, which AffectPlayer treats as far away; otherwise a fresh
    /// scan swaps in a nearer child, storing the old child's distance.
    /// </summary>
    float GetDistanceToClosestChild() {
        if (closestChild == null) {
            return Mathf.Infinity;
        }
        float distanceClosest = Vector3.Distance(UltimateSurvival.GameController.LocalPlayer.transform.position, closestChild.position);

        if (closestChild != null && closestChild != GetClosestChild()) {
            closestChild = GetClosestChild();
            closestDistance = distanceClosest;
        }
        return distanceClosest;
    }

    /// <summary>
    /// affect with str 0 raises the flags, and affect with str 1 also forces power 1; anything else
    /// clears them. The fields are static, so the change applies to every instance.
    /// </summary>
    void WeatherAffect(bool affect,float str) {
        if (affect && str == 0)
        {

            BigTornado.affectPlayer = true;
            DustDevilsOperator.affectPlayerop = true;
            SandStormAuraPart.affectPlayerop = true;
        }
        else if (affect && str == 1) {

            BigTornado.affectPlayer = true;
            BigTornado.affectPower = 1;
            DustDevilsOperator.affectPlayerop = true;
            DustDevilsOperator.affectPowerop = 1;
            SandStormAuraPart.affectPlayerop = true;
            SandStormAuraPart.affectPowerop = 1;
        }

        else
        {
            BigTornado.affectPlayer = false;
            DustDevilsOperator.affectPlayerop = false;
            SandStormAuraPart.affectPlayerop = false;
        }
    }

}
