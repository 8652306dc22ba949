/*
 * Tracks every semi-trailer in the scene and saves and restores them through ES2 under fixed tag
 * keys. Each instance joins the static trailersList in Start. SaveGameStatic rebuilds the two
 * static record lists from that list and writes them. LoadSemiTrailers reads them back, spawning
 * prefabs for ids above 10, matching ids of 10 and below to trailers already in the scene, and
 * destroying scene trailers with no record. New ids come from the static counter, which starts at
 * 11 and is reset by clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UltimateSurvival;
using UltimateSurvivalMod;
using System.Linq;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Utils.Keys;

public class SemiTrailerData : MonoBehaviour
{
    public Trailer.SemiTruckType semiTrailerType;
    /// <summary>
    /// FormerlySerializedAs keeps values stored under the old field name. Each device gets its id
    /// and notDefualtSaveId in SetDevicesID, and its in and out hubs are walked when snapping
    /// plugs.
    /// </summary>
    [FormerlySerializedAs("substanceContainers")]
    public List<SingleWaterDevice> waterDevices;
    /// <summary>
    /// True while carried by a Trailer. It is saved in the record, and when it is true on load,
    /// AttachSemiTrailerFromLoad runs.
    /// </summary>
    public bool attached;
    /// <summary>
    /// Next id that SaveGame hands to a trailer still at -1. It starts at 11 because
    /// LoadSemiTrailers treats ids of 10 and below as scene trailers, which it matches rather than
    /// spawns.
    /// </summary>
    public static int counter = 11;
    /// <summary>
    /// Records built by SaveGame or read by LoadSemiTrailers; they are cleared at the start of each
    /// save.
    /// </summary>
    public static List<SemiTrailerDataES2> trailersListES2 = new List<SemiTrailerDataES2>();
    /// <summary>
    /// Live trailers: added in Start and removed in OnDestroy. SaveGameStatic saves each one.
    /// </summary>
    public static List<SemiTrailerData> trailersList = new List<SemiTrailerData>();
    /// <summary>
    /// Bucket records, one per Tipper, paired with trailers when GetID equals the trailer id.
    /// </summary>
    public static List<IRoverBucketES2> bucketsListES2 = new List<IRoverBucketES2>();
    public static List<RoverBucket> bucketsList = new List<RoverBucket>();
    /// <summary>
    /// -1 means no id yet, so SaveGame takes one from counter. SetId and LoadSemiTrailers set it
    /// directly.
    /// </summary>
    private int id = -1;

    [Header("Snaping trailer in campaingn mode")]
    public Transform snapAfterStart;
    /// <summary>
    /// Height added above snapAfterStart in snapToTarget when the trailer is not its child.
    /// </summary>
    [SerializeField] private float snapTargetOffset = .34f;

    private Rigidbody _rb;

    /// <summary>
    /// Fetches and caches the Rigidbody. If none exists it logs an error and returns null on each
    /// call, so callers check for null.
    /// </summary>
    private Rigidbody ThisRigidbody
    {
        get
        {
            if (_rb == null)
            {
                _rb = GetComponent<Rigidbody>();
            }

            if (_rb == null)
            {
                Debug.LogError("Rigidbody component not found.");
            }
            return _rb;
        }
    }

    public void SetId(int value)
    {
        id = value;
        SetDevicesID();
    }

    /// <summary>
    /// On a new game, not a load, the power device and water devices get fresh ids. On load,
    /// LoadSemiTrailers sets device ids from the saved record instead.
    /// </summary>
    private void Awake()
    {
        UnitVitals unitVitals = GetComponent<UnitVitals>();
        if (DataManager.isLoadData == false)
        {
            if (unitVitals.powerDevice != null)
            {
                unitVitals.powerDevice.SetId();
                unitVitals.powerDevice.SubscribeSaveActions();
            }
            SetDevicesID();
        }
    }

    /// <summary>
    /// Empties all four static lists and resets counter to 11, the first id for spawned trailers.
    /// </summary>
    public static void clear()
    {
        trailersListES2.Clear();
        trailersList.Clear();
        bucketsListES2.Clear();
        bucketsList.Clear();
        counter = 11;
    }

    private void Start()
    {
        // NewGame runs when the start-button event fires; OnDestroy removes it.
        DataManager.OnStartButtonClick += NewGame;

        // Kinematic bodies are not moved by physics, so the trailer stays where loading or
        // snapping puts it.
        if (DataManager.isLoadData || DataManager.createNewGame)
        {
            if (ThisRigidbody != null)
            {
                ThisRigidbody.isKinematic = true;
            }      
        }

        trailersList.Add(this);
    }

    /// <summary>
    /// The trailer moves only on a new game: in Campaign mode it snaps to snapAfterStart after 2
    /// seconds, otherwise it goes straight onto terrain. In every case the cable plugs are
    /// re-snapped after 0.5 seconds.
    /// </summary>
    private void NewGame()
    {
        if (DataManager.createNewGame)
        {
            if (DataManager.Instance.GetMode() == GameMode.Campaign)
            {
                // Invoke finds the method by its name string, so renaming snapToTarget stops this
                // call.
                if (snapAfterStart != null)
                    Invoke("snapToTarget", 2f);
            }
            else
            {
                snapToTerrain();
            }
        }
        
        SnapPlugsToSocketsWithDelay(0.5f);
    }

    /// <summary>
    /// Casts down up to 100 units against the MAPMAGIC layer only. Returns true when ground lies
    /// more than 2 units below, and false when it is closer or nothing is hit; e.g. a hit at 3.5
    /// gives true, at 1.2 false.
    /// </summary>
    public bool CheckIsHangsInAir()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 100f, 1 << Values.LayerValue.MAPMAGIC))
        {
            Debug.Log("Distance " + hit.distance); 
            if (hit.distance > 2)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    public void snapToTerrain()
    {
        Debug.LogError("snap to terrain");
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 100f, 1 << Values.LayerValue.MAPMAGIC))
        {
            // Sets the trailer 1.5 units above the hit point.
            transform.position = new Vector3(hit.point.x, hit.point.y + 1.5f, hit.point.z);
            // Adds the surface normal's components to the Euler angles in degrees; a flat normal
            // (0,1,0) turns the yaw by one degree.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x + hit.normal.x, transform.eulerAngles.y + hit.normal.y, transform.eulerAngles.z + hit.normal.z);
        }

        snapPlugsToSockets();
    }

    /// <summary>
    /// ContextMenu lets this run from the inspector.
    /// </summary>
    [ContextMenu("snap plugs to sockets")]
    public void snapPlugsToSockets()
    {
        if (waterDevices == null) return;

        foreach (SingleWaterDevice dev in waterDevices)
        {
            SnapPlugsToSockets(dev.inHub);
            SnapPlugsToSockets(dev.outHub);
        }
    }

    /// <summary>
    /// Invoke works by method name, so snapPlugsToSockets must keep this exact name.
    /// </summary>
    public void SnapPlugsToSocketsWithDelay(float delay)
    {
        Invoke("snapPlugsToSockets", delay);
    }

    /// <summary>
    /// Null hubs, null cable lists and null cables are skipped.
    /// </summary>
    private void SnapPlugsToSockets(WaterHubManager hub)
    {
        if (hub == null) { return; }
        if (hub.pluggedDragCable == null) { return; }
        foreach (var dragCable in hub.pluggedDragCable)
        {
            if (dragCable == null) { continue; }
            dragCable.SnapToSocket(); 
        }
    }
        
    /// <summary>
    /// If already a child of snapAfterStart, it zeroes its local position and refreshes the hook on
    /// _roverEnabler's Trailer. Otherwise it moves to the target's world position raised by
    /// snapTargetOffset and refreshes the hook on the Trailer of _roverEnabler.tyl. Both branches
    /// copy the target's y and z Euler angles and keep their own x.
    /// </summary>
    [ContextMenu("Snap")]
    public void snapToTarget()
    {
        Debug.LogError("snap to target");
        if (transform.parent == snapAfterStart)
        {
            transform.localPosition = Vector3.zero;

            CrainManipulation.Instance._roverEnabler.GetComponent<Trailer>().RefreshHook();
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, snapAfterStart.eulerAngles.y, snapAfterStart.eulerAngles.z); 
        }
        else
        {
            transform.position = new Vector3(snapAfterStart.position.x, snapAfterStart.position.y+ snapTargetOffset, snapAfterStart.position.z);

            CrainManipulation.Instance._roverEnabler.tyl.GetComponent<Trailer>().RefreshHook();
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, snapAfterStart.eulerAngles.y, snapAfterStart.eulerAngles.z);
        }
       
    }

    /// <summary>
    /// Both record lists are emptied before they are rebuilt from trailersList, so a save holds
    /// only trailers alive now; saveSemiTrailers then writes them.
    /// </summary>
    public static void SaveGameStatic()
    {
        trailersListES2.Clear();
        bucketsListES2.Clear();
        foreach (var item in trailersList)
        {
            item.SaveGame();
        }
        saveSemiTrailers();
    }

    /// <summary>
    /// Refreshes water device ids, then adds one record for this trailer. Containers also save
    /// their inventory under "RovCon" plus the id, and Tippers add a bucket record with the same
    /// id. Any type other than Container, Tipper or Tank3in1 is recorded as Tank.
    /// </summary>
    private void SaveGame()
    {
        SetDevicesID();

        // E.g. with counter at 11, the first trailer without an id gets 11 and counter becomes 12;
        // the id is kept, so later saves reuse it.
        if (id == -1)
        {
            id = counter;
            counter++;
        }

        if (semiTrailerType == Trailer.SemiTruckType.Container)
        {
            trailersListES2.Add(new SemiTrailerDataES2(id, attached, Trailer.SemiTruckType.Container, transform));

            ContainerData cont = GetComponent<ConteinerDataHolder>().conInvPanel.GetComponent<ContainerData>();
            // LoadSemiTrailers rebuilds this same key, so the inventory rejoins its trailer.
            cont.id = "RovCon" + id.ToString();
            cont.save();
        }
        else if(semiTrailerType == Trailer.SemiTruckType.Tipper)
        {
            trailersListES2.Add(new SemiTrailerDataES2(id, attached, Trailer.SemiTruckType.Tipper, transform));

            bucketsListES2.Add(new RoverBucketES2_V15(id, GetComponentInChildren<RoverBucket>()));
        }
        else if (semiTrailerType == Trailer.SemiTruckType.Tank3in1)
            trailersListES2.Add(new SemiTrailerDataES2(id, attached, Trailer.SemiTruckType.Tank3in1, transform));
        else
            trailersListES2.Add(new SemiTrailerDataES2(id, attached, Trailer.SemiTruckType.Tank, transform));
    }

    /// <summary>
    /// Sets the vitals' m_Resistance to 0 and adds this method to TutorialController's
    /// onFinishTutorial event.
    /// </summary>
    public void onFinishTutorial()
    {
        TutorialController.Instance.onFinishTutorial += onFinishTutorial;
        GetComponent<UnitVitals>().m_Resistance = 0;
    }

    /// <summary>
    /// Removes the handlers and drops this trailer from trailersList, so later saves skip it.
    /// </summary>
    private void OnDestroy()
    {
        DataManager.OnStartButtonClick -= NewGame;
        DataManager.OnLoadFinish -= snapPlugsToSockets;
        trailersList.Remove(this);
    }

    /// <summary>
    /// Restores counter, then appends the saved trailer and bucket records to the static lists.
    /// When no trailer records exist, every SemiTrailerData in the scene is destroyed.
    /// </summary>
    public static void LoadSemiTrailers()
    {
        if (ES2.Exists("EnviroData?tag=TrailerCounter"))
        {
            counter = ES2.Load<int>("EnviroData?tag=TrailerCounter");
        }

        if (ES2.Exists("EnviroData?tag=SemiTrailers"))
        {
            if (ES2.Exists("EnviroData?tag=SemiTrailers"))
            {
                trailersListES2.AddRange(ES2.LoadArray<SemiTrailerDataES2>("EnviroData?tag=SemiTrailers"));
            }

            if (ES2.Exists("EnviroData?tag=RoverBuckets"))
            {
                bucketsListES2.AddRange(ES2.LoadArray<RoverBucketES2_V15>("EnviroData?tag=RoverBuckets"));
            }

            // Taken before any spawning, so it holds only trailers that were already in the scene.
            SemiTrailerData[] trailers = FindObjectsOfType<SemiTrailerData>();
            List<SemiTrailerDataES2> datatemp = new List<SemiTrailerDataES2>();
            Trailer trailer = FindObjectOfType<Trailer>();

            //spawn new trailer
            foreach (SemiTrailerDataES2 newT in trailersListES2)
            {
                // Ids above 10 came from counter and are spawned from prefabs. Lower ids belong to
                // scene trailers and are matched in the loop below.
                if (newT.id > 10)
                {
                    // A failing record is logged and the loop goes on with the next one.
                    try
                    {
                        // Keeps counter ahead of loaded ids; e.g. a record with id 15 and counter
                        // 12 sets counter to 16.
                        if (newT.id > counter)
                        {
                            counter = newT.id + 1;
                        }

                        GameObject spawned = null;

                        // trailerType is the saved int of Trailer.SemiTruckType; 1, 4, 2 and 3
                        // each load the prefab named in their branch. Any other value leaves
                        // spawned null, so the next step throws and the catch logs it.
                        if (newT.trailerType == 1)
                        {
                            spawned = Instantiate(Resources.Load("Rover/Kipper") as GameObject, newT.position, newT.rotation);

                            // Every bucket record with this id is applied to the spawned bucket.
                            for (int j = 0; j < bucketsListES2.Count; j++)
                            {
                                if (bucketsListES2[j].GetID() == newT.id)
                                {
                                    spawned.GetComponentInChildren<RoverBucket>().FromLoad(bucketsListES2[j]);
                                }
                            }
                        }
                        else if (newT.trailerType == 4)
                        {
                            spawned = Instantiate(Resources.Load("Rover/Contener") as GameObject, newT.position, newT.rotation);
                            spawned.GetComponent<ConteinerDataHolder>().conInvPanel.GetComponent<ContainerData>().id = "RovCon" + newT.id;
                        }
                        else if (newT.trailerType == 2)
                        {
                            spawned = Instantiate(Resources.Load("Rover/Tank") as GameObject, newT.position, newT.rotation);
                        }
                        else if (newT.trailerType == 3)
                        {
                            spawned = Instantiate(Resources.Load("Rover/Tank3in1") as GameObject, newT.position, newT.rotation);
                        }

                        SemiTrailerData sTD = spawned.GetComponent<SemiTrailerData>();
                        // The saved id and attached flag are restored directly, then device ids
                        // are restored from the record.
                        sTD.id = newT.id;
                        sTD.attached = newT.attached;

                        spawned.GetComponent<UnitVitals>().SetDevicesIdByLoad(newT);
                        // trailer is the first Trailer found in the scene, and every attached
                        // record is hooked to it.
                        if (newT.attached)
                        {
                            sTD.AttachSemiTrailerFromLoad(trailer, (Trailer.SemiTruckType)newT.trailerType);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError("Exception caught: " + ex.Message);
                        Debug.LogError("Stack Trace: " + ex.StackTrace);
                    }
                }
                else
                {
                    datatemp.Add(newT);
                }
            }

            // Walks scene trailers backwards. A trailer whose id matches a record gets the saved
            // transform, attached flag, bucket or container id and device ids, and is re-attached
            // if needed; any trailer with no match is destroyed.
            for (int i = trailers.Length - 1; i >= 0; i--)
            {
                bool delet = true;

                for (int z = 0; z < datatemp.Count; z++)
                {
                    try
                    {
                        if (trailers[i].id == datatemp[z].id)
                        {
                            delet = false;

                            trailers[i].transform.position = datatemp[z].position;
                            trailers[i].transform.rotation = datatemp[z].rotation;

                            trailers[i].attached = datatemp[z].attached;

                            if (datatemp[z].trailerType == 1)
                            {
                                for (int j = 0; j < bucketsListES2.Count; j++)
                                {
                                    if (bucketsListES2[j].GetID() == trailers[i].id)
                                    {
                                        trailers[i].GetComponentInChildren<RoverBucket>().FromLoad(bucketsListES2[j]);
                                    }
                                }
                            }
                            else if (datatemp[z].trailerType == 4)
                            {
                                trailers[i].GetComponent<ConteinerDataHolder>().conInvPanel.GetComponent<ContainerData>().id = "RovCon" + trailers[i].id;
                            }

                            trailers[i].GetComponent<UnitVitals>().SetDevicesIdByLoad(datatemp[z]);

                            if (trailers[i].attached)
                            {
                                trailers[i].AttachSemiTrailerFromLoad(trailer, (Trailer.SemiTruckType)datatemp[z].trailerType);
                            }

                            // Stops at the first record with the same id.
                            break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError("Exception caught: " + ex.Message);
                        Debug.LogError("Stack Trace: " + ex.StackTrace);
                    }
                }

                if (delet == true)
                {
                    Destroy(trailers[i].gameObject);
                }
            }

        }
        else
        {
            // saveSemiTrailers deletes this key when no trailer was saved, so its absence means no
            // trailer should remain.
            SemiTrailerData[] trailers = FindObjectsOfType<SemiTrailerData>();

            for (int i = trailers.Length - 1; i >= 0; i--)
            {
                Destroy(trailers[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Gives a new id to any water device whose ID is 0 or less, then copies every ID into
    /// notDefualtSaveId.
    /// </summary>
    private void SetDevicesID()
    {
        if (waterDevices == null) return;

        foreach (SingleWaterDevice dev in waterDevices)
        {
            if (dev.ID <= 0)
            {
                dev.SetId();
            }

            dev.notDefualtSaveId = dev.ID;
        }
    }

    /// <summary>
    /// Always writes counter. It writes the trailer and bucket arrays when they are non-empty and
    /// deletes their keys when empty, so records from an earlier save are not loaded again.
    /// </summary>
    public static void saveSemiTrailers()
    {
        ES2.Save<int>(counter, "EnviroData?tag=TrailerCounter");

        if (trailersListES2.Count != 0)
        {
            ES2.Save(trailersListES2.ToArray(), "EnviroData?tag=SemiTrailers");
        }
        else
        {
            if (ES2.Exists("EnviroData?tag=SemiTrailers"))
            {
                ES2.Delete("EnviroData?tag=SemiTrailers");
            }
        }

        //save rover buckets
        if (bucketsListES2.Count != 0)
        {
            List<RoverBucketES2_V15> datatemp = new List<RoverBucketES2_V15>();
            foreach (var item in bucketsListES2)
            {
                // This class adds only RoverBucketES2_V15 records to the list, so the cast keeps
                // each one.
                datatemp.Add(item as RoverBucketES2_V15);
            }
            ES2.Save(datatemp.ToArray(), "EnviroData?tag=RoverBuckets");
        }
        else
        {
            if (ES2.Exists("EnviroData?tag=RoverBuckets"))
            {
                ES2.Delete("EnviroData?tag=RoverBuckets");
            }
        }
    }

    /// <summary>
    /// Undoes an attach: clears the Trailer's hook state and connection, and re-enables its listed
    /// colliders. It unparents this trailer, applies OnGround constraints, and re-enables its
    /// collider. It then shows the dropped animation and clears the rover's trailer type and
    /// inventory.
    /// </summary>
    public void ForceDeatach(Trailer trailer)
    {
        attached = false;

        trailer.isUp = false;
        trailer.isPicking = false;
        trailer.AfterDropManageSemiTrailerType();
        trailer.ConnectedObject = null;
        trailer.WhatIsConnected = Trailer.SemiTruckType.None;

        for (int i = 0; i < trailer.collidersToDisableWhenTakeContainer.Length; i++)
        {
            var tmpColliders = trailer.collidersToDisableWhenTakeContainer[i].GetComponents<Collider>();
            foreach (Collider collider in tmpColliders)
            {
                collider.enabled = true;
            }                
        }

        CrainManipulation.Instance.RPC.disableAttachHookEmis();

        transform.SetNullParent();

        if(ThisRigidbody != null)
        {
            // The body stays kinematic, so gravity does not pull on it here.
            ThisRigidbody.useGravity = true;
            ThisRigidbody.isKinematic = true;

            ThisRigidbody.constraints = trailer.OnGround;
        }
        GetComponent<Collider>().enabled = true;

        // Jumps straight to Drooped and clears pending PickUp and Droop triggers so they cannot
        // start the transition again.
        trailer.m_Animator.Play("Drooped");
        trailer.m_Animator.ResetTrigger("PickUp");
        trailer.m_Animator.ResetTrigger("Droop");

        CrainManipulation.Instance.RPC.changeSemiTruck(Trailer.SemiTruckType.None);

        trailer.inventory = null;

        RoverChangeBitController.Instance.toogleWelderPoster(false);
    }

    /// <summary>
    /// Puts the trailer on the Trailer's ParentPoint at zero local position and rotation, and
    /// disables the listed colliders and its own. It locks the body with OnPack, plays Pickeed,
    /// then connects the type-specific part to the rover RPC.
    /// </summary>
    public void AttachSemiTrailerFromLoad(Trailer trailer, Trailer.SemiTruckType trailerType)
    {
        attached = true;
        trailer.isUp = true;
        trailer.ConnectedObject = transform;
        trailer.WhatIsConnected = trailerType;

        for (int i = 0; i < trailer.collidersToDisableWhenTakeContainer.Length; i++)
        {
            var tmpColliders = trailer.collidersToDisableWhenTakeContainer[i].GetComponents<Collider>();
            foreach (Collider collider in tmpColliders)
            {
                collider.enabled = false;
            }
        }

        CrainManipulation.Instance.RPC.enableAttachHookEmis();
        transform.SetParent(trailer.ParentPoint);
        // Index 0 puts it first among ParentPoint's children.
        transform.SetSiblingIndex(0);
        if (ThisRigidbody != null)
        {
            ThisRigidbody.useGravity = false;
            ThisRigidbody.isKinematic = true;

            ThisRigidbody.constraints = trailer.OnPack;
        }
        GetComponent<Collider>().enabled = false;

        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        trailer.startCorAfterLoad(gameObject);

        trailer.m_Animator.Play("Pickeed");


        CrainManipulation.Instance.RPC.changeSemiTruck(trailerType);

        // The Tipper and Container branches return early. Tank and Tank3in1 connect their
        // TanksPanel and disable the first child's BoxCollider.
        if (trailer.WhatIsConnected == Trailer.SemiTruckType.Tipper)
        {
            RoverBucket roverBucket =
                trailer.ConnectedObject.GetComponentInChildren<RoverBucket>();
            roverBucket.connectRover(CrainManipulation.Instance.RPC);
            trailer._roverBucket = roverBucket;

            // A full bucket on load raises the tipper-full flag on the helmet GUI.
            if (trailer._roverBucket.IsFull())
            {
                GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull =
                    true;
            }
            return;
        }

        if (trailer.WhatIsConnected == Trailer.SemiTruckType.Container)
        {
            Container container =
                trailer.ConnectedObject.GetComponentInChildren<Container>();
            container.connectRover(CrainManipulation.Instance.RPC);
            trailer._container = container;

            trailer.ConnectedObject.GetComponent<ConteinerDataHolder>()
                .conInvPanel.connectRover(CrainManipulation.Instance.RPC);
            trailer.inventory = trailer.ConnectedObject.gameObject;
            return;
        }

        if (trailer.WhatIsConnected == Trailer.SemiTruckType.Tank)
        {
            trailer.ConnectedObject.GetComponentInChildren<TanksPanel>()
                .connectRover(CrainManipulation.Instance.RPC);
            trailer.ConnectedObject.GetChild(0).GetComponent<BoxCollider>().enabled = false;
        }
        else if (trailer.WhatIsConnected == Trailer.SemiTruckType.Tank3in1)
        {
            trailer.ConnectedObject.GetComponentInChildren<TanksPanel>().connectRover(CrainManipulation.Instance.RPC);
            trailer.ConnectedObject.GetChild(0).GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// If attached, it first resets the Trailer found among its parents. It then hands death to
    /// UnitVitals for Container and Tipper, to Tank3In1DeathController for Tank3in1, and to
    /// TankDeathController for every other type.
    /// </summary>
    public void basicDeathMethod()
    {
        if (attached)
        {
            Trailer trailer = GetComponentInParent<Trailer>();
            trailer.WhatIsConnected = Trailer.SemiTruckType.None;
            trailer.ResetTrailer();
            attached = false;
        }
        if (semiTrailerType == Trailer.SemiTruckType.Container)
        {
            GetComponent<UnitVitals>().basicDeathMethod();
        }
        else if (semiTrailerType == Trailer.SemiTruckType.Tipper)
        {

            GetComponent<UnitVitals>().basicDeathMethod();
        }
        else if (semiTrailerType == Trailer.SemiTruckType.Tank3in1)
        {
            GetComponent<Tank3In1DeathController>().basicDeathMethod();
        }
        else //fuelTank
        {
            GetComponent<TankDeathController>().basicDeathMethod();
        }
    }

}

/// <summary>
/// This is the saved record of one trailer. Attached trailers save a position raised by 0.25 (y 3.0
/// is saved as 3.25). Device ids stay 0 when a device is missing.
/// Save record for one semi-trailer. The four device fields hold ids that point to other devices
/// rather than the devices themselves.
/// </summary>
public class SemiTrailerDataES2 : SaveObject
{
    /// <summary>
    /// Compared with SemiTrailerData ids and bucket GetID on load; values above 10 mean the trailer
    /// is spawned from a prefab.
    /// </summary>
    public int id;

    public bool attached;
    /// <summary>
    /// Stores the enum's numeric value, so changing the values of Trailer.SemiTruckType changes
    /// which prefab loads.
    /// </summary>
    public int trailerType;

    public Vector3 position;
    public Quaternion rotation;

    public int powerDeviceId;
    public int oxygenDeviceId;
    public int methaneDeviceId;
    public int waterDeviceId;
    public SemiTrailerDataES2() { }
    public SemiTrailerDataES2(int id, bool attached, Trailer.SemiTruckType trailerType, Transform transform)
    {
        this.id = id;
        this.attached = attached;
        this.trailerType = (int)trailerType;
        if (!attached)
        {
            position = transform.position;
        }
        else
        {
            position = transform.position + new Vector3(0, 0.25f, 0);
        }

        rotation = transform.rotation;

        // The transform must carry UnitVitals, because it is read without a null check.
        UnitVitals unitVitals = transform.GetComponent<UnitVitals>();
        if (unitVitals.powerDevice != null)
        {
            powerDeviceId = unitVitals.powerDevice.ID;
        }

        if (unitVitals.waterDevice != null)
        {
            waterDeviceId = unitVitals.waterDevice.ID;
        }

        if (unitVitals.oxygenDevice != null)
        {
            oxygenDeviceId = unitVitals.oxygenDevice.ID;
        }

        if (unitVitals.methaneDevice != null)
        {
            methaneDeviceId = unitVitals.methaneDevice.ID;
        }     
    }
}
