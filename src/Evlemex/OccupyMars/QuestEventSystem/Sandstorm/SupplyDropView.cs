/*
 * Controls a supply drop container that falls, lands and is opened to release a loot box. Awake
 * starts a looping wind sound. Update keeps the body kinematic during a load until the first
 * collision, caps its speed, and moves it above the loot spawn point if it drops to y 0 or lower.
 * Each collision plays the landing sound, slows the body and restarts a coroutine that freezes
 * physics once it settles. CreateParts opens one side, spawns the loot box and frees the parts,
 * and the open state is saved and restored per container ID through ES2. When the container dies,
 * the loot box is dropped onto the terrain.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.QuestEventSystem.Sandstorm
{
    public class SupplyDropView : MonoBehaviour
    {
        [SerializeField] private PatachuteSim parachute;
        [SerializeField] private SandstormInventoryBoxView sandstormInventoryBoxView;
        [SerializeField] private Transform lootSpawnPoint;
        [SerializeField] private GameObject interactableFront;
        [SerializeField] private GameObject interactableBack;
        [SerializeField] private ResourcesSourcue frontDoor;
        [SerializeField] private ResourcesSourcue backDoor;
        [SerializeField] private GameObject interact;
        [SerializeField] private PieceVitals vitals;
        [SerializeField] private BuildingPiece containerBuildingPiece;
        [SerializeField] private Rigidbody rigidbody;
        [SerializeField] private MeshCollider collider;
        /// <summary>
        /// Start makes these parts indestructible; opening the container, or loading an opened one,
        /// makes them destructible again.
        /// </summary>
        [SerializeField] private List<IdentifiableSupplyDropPart> simpleRbAddPushes = new List<IdentifiableSupplyDropPart>();
        [SerializeField] private float maxSpeed;
        /// <summary>
        /// Speed cap applied at every collision.
        /// </summary>
        [SerializeField] private float maxSpeedAfterCollision = 3;
        /// <summary>
        /// The settle coroutine waits until the velocity magnitude is at or below this value before
        /// freezing the body.
        /// </summary>
        [SerializeField] private float minVelocityToStopPhysics = 0.1f;
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip landingAudioClip;
        [SerializeField] private AudioClip interactAudioClip;

        public PieceVitals Vitals => vitals;
        
        /// <summary>
        /// Set by the first collision. Until then, Update makes the body kinematic exactly while a
        /// save is loading.
        /// </summary>
        private bool collided;
        private Coroutine delayedCoroutine;
        private WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
        /// <summary>
        /// Polling interval used while waiting for the body to slow down.
        /// </summary>
        private WaitForSeconds waitForSeconds = new WaitForSeconds(2f);
        
        /// <summary>
        /// True once the container is opened; a second CreateParts call returns at once.
        /// </summary>
        private bool wasAwaken;
        private bool wasOpenedFromFront;
        private bool wasContainerSpawned;
        private SandstormInventoryBoxView spawnedLoot;
        /// <summary>
        /// ID of the spawned loot box, used to find the box through SaveIDManager when spawnedLoot
        /// is null.
        /// </summary>
        private int boxID;
        private bool endEventListenerSetted;
        /// <summary>
        /// Marks a listener request made before the loot box existed; CreateParts or
        /// OnContainerGrinded adds endEventCall once the box is available.
        /// </summary>
        private bool needSetEndEventListener;
        private UnityAction endEventCall;

        public void CreateParts(bool frontUse)
        {
            if(wasAwaken)
                return;
            
            vitals.m_Resistance = 0.1f;
            // The loot box is spawned at lootSpawnPoint and put in its built state before its ID
            // is stored and its loot is created.
            spawnedLoot = Instantiate(sandstormInventoryBoxView, lootSpawnPoint.position, lootSpawnPoint.rotation);
            spawnedLoot.SetBuiltState();
            boxID = spawnedLoot.ID;
            audioSource.clip = MonoSingleton<SoundManager>.Instance.envClips[(int) SoundManager.EnvClipName.SPACESHIP_FIRE_OPENING];
            audioSource.loop = false;
            audioSource.Play();
            
            Debug.LogError("LootSPAWNED");
            spawnedLoot.CreateLoot(false);

            // Attaches a listener requested before the box existed and marks it as set, so
            // SetEndEventListener does not add it again.
            if (needSetEndEventListener)
            {
                needSetEndEventListener = false;
                endEventListenerSetted = true;
                spawnedLoot.Monitor2.DoOnInteract.AddListener(endEventCall);
            }

            interact.SetActive(false);
            // Destroys only the ResourcesSourcue component of the door on the chosen side, and
            // records that side for saving.
            Destroy(frontUse ? frontDoor : backDoor);
            wasOpenedFromFront = frontUse;
            wasAwaken = true;

            foreach (var identifiableSupplyDropPart in simpleRbAddPushes)
            {
                identifiableSupplyDropPart.Resource.IsDistractable = true;
            }
            
            // After all parts are made destructible, each part that still has a Resource is
            // switched to dynamic and its Rigidbody is enabled.
            foreach (var identifiableSupplyDropPart in simpleRbAddPushes)
            {
                if (identifiableSupplyDropPart.Resource)
                {
                    identifiableSupplyDropPart.Resource.SetDynamic();
                    identifiableSupplyDropPart.Resource.Rigid = identifiableSupplyDropPart.Resource.GetComponent<Rigidbody>();
                    identifiableSupplyDropPart.Resource.EnableRigid();
                }
            }
        }

        private void Awake()
        {
            // Parachute velocity handling stays off until the first collision turns it on.
            parachute.rbVeloActivate = false;
            
            audioSource.clip = MonoSingleton<SoundManager>.Instance.envClips[(int) SoundManager.EnvClipName.SPACESHIP_WIND];
            audioSource.loop = true;
            audioSource.Play();
        }

        private void Start()
        {
            // Unsubscribed in OnDestroy; the Death listener is also removed in OnContainerGrinded,
            // so it fires at most once.
            DataManager.OnSaveData += OnSaveData;
            DataManager.OnLoadDataAfterBuildings += OnLoadDataAfterBuildings;
            vitals.Entity.Death.AddListener(OnContainerGrinded);
            
            foreach (var part in simpleRbAddPushes)
            {
                part.Resource.IsDistractable = false;
            }
        }

        /// <summary>
        /// Adds or removes `call` on the loot box's interact event. With value true and a box
        /// present, the call is added only if endEventListenerSetted is false; with no box, the
        /// request is marked pending. With value false, the call is removed if the box exists;
        /// otherwise any pending request is cancelled. endEventCall is overwritten on every call,
        /// so a pending request uses the latest one.
        /// </summary>
        public void SetEndEventListener(bool value, UnityAction call)
        {
            endEventCall = call;

            if (value)
            {
                if (spawnedLoot)
                {
                    if (!endEventListenerSetted)
                    {
                        needSetEndEventListener = false;
                        endEventListenerSetted = true;
                        spawnedLoot.Monitor2.DoOnInteract.AddListener(call);
                    }
                }
                else
                {
                    needSetEndEventListener = true;
                    endEventListenerSetted = false;
                }
            }
            else
            {
                if (spawnedLoot)
                {
                    needSetEndEventListener = false;
                    endEventListenerSetted = false;
                    spawnedLoot.Monitor2.DoOnInteract.RemoveListener(call);
                }
                else
                {
                    needSetEndEventListener = false;
                }
            }
        }
        
        /// <summary>
        /// Runs when the container's entity dies. It removes itself first, recovers the loot box by
        /// boxID if the reference is null, attaches any pending listener, and then drops the box to
        /// the ground.
        /// </summary>
        private void OnContainerGrinded()
        {
            vitals.Entity.Death.RemoveListener(OnContainerGrinded);
            if (spawnedLoot == null)
            {
                BuildingPiece buildingPiece = GameControllerSecond.Instance.SaveIDManager.TryGetBuildingOfID(boxID);
                // With no building registered under boxID, there is no box to move and nothing
                // more happens.
                if (buildingPiece == null)
                    return;
                spawnedLoot = buildingPiece.GetComponent<SandstormInventoryBoxView>();
            }
            RaycastHit raycastHit;
            if(spawnedLoot == null)
                return;
            
            if (needSetEndEventListener)
            {
                needSetEndEventListener = false;
                endEventListenerSetted = true;
                spawnedLoot.Monitor2.DoOnInteract.AddListener(endEventCall);
            }
            
            // Casts down from 1000 units above the box against only the MAPMAGIC layer. On a hit,
            // the box is placed 0.2 above the hit point and its save data is refreshed; for
            // example, ground at y 12 puts the box at y 12.2. With no hit, the box stays where it
            // is.
            if (Physics.Raycast(new Vector3(spawnedLoot.transform.position.x, spawnedLoot.transform.position.y + 1000,spawnedLoot.transform.position.z), Vector3.down, out raycastHit, Mathf.Infinity, 1 << Values.LayerValue.MAPMAGIC))
            {
                spawnedLoot.transform.position = new Vector3(raycastHit.point.x,
                    raycastHit.point.y + 0.2f, raycastHit.point.z);
                spawnedLoot.pieceVitals.refreshSave();   
            }
        }

        private void OnDestroy()
        {
            DataManager.OnSaveData -= OnSaveData;
            DataManager.OnLoadDataAfterBuildings -= OnLoadDataAfterBuildings;
            if(vitals)
                vitals.Entity.Death.RemoveListener(OnContainerGrinded);
        }

        private void OnSaveData()
        {
            // The key is a fixed prefix plus the container's building piece ID, so each container
            // has its own record; loading uses the same key.
            ES2.Save<SupplyDropViewES2>(new SupplyDropViewES2(wasOpenedFromFront, wasAwaken, boxID, collided), "EnviroData?tag=SupplyDropView" + containerBuildingPiece.ID.ToString());
        }
        
        private void OnLoadDataAfterBuildings()
        {
            // With no record for this ID, the container keeps its scene defaults.
            if (!ES2.Exists("EnviroData?tag=SupplyDropView" + containerBuildingPiece.ID.ToString())) return;
            SupplyDropViewES2 data = ES2.Load<SupplyDropViewES2>("EnviroData?tag=SupplyDropView" + containerBuildingPiece.ID.ToString());
            wasAwaken = data.WasAwaken;
            wasOpenedFromFront = data.WasOpenedFromFront;
            // A container loaded as grounded hides its parachute and stops the looping wind sound.
            if (data.Grounded)
            {
                parachute.gameObject.SetActive(false);
                audioSource.Stop();
                audioSource.loop = false;
            }
            if (wasAwaken)
            {
                foreach (var identifiableSupplyDropPart in simpleRbAddPushes)
                {
                    identifiableSupplyDropPart.Resource.IsDistractable = true;
                }
                interact.SetActive(false);
                vitals.m_Resistance = 0.1f;
                // A stored BoxID of 0 leaves the current boxID unchanged.
                if (data.BoxID != 0)
                    boxID = data.BoxID;
                
                for (int i = 0; i < simpleRbAddPushes.Count; i++)
                {
                    // Keeps active only the door part that matches the opened side and deactivates
                    // every other part in the list. Example: when opened from the front, only the
                    // part whose Resource is frontDoor stays active.
                    if (!(frontDoor == simpleRbAddPushes[i].Resource && wasOpenedFromFront || backDoor == simpleRbAddPushes[i].Resource && !wasOpenedFromFront))
                    {
                        simpleRbAddPushes[i].Resource.gameObject.SetActive(false);
                    }
                }
            }
        }
        
        
        
        private void Update()
        {
            // Before the first collision, the body stays kinematic while a save is loading, so it
            // does not fall during the load.
            if(!collided)
                rigidbody.isKinematic = DataManager.isLoadData;
            
            if (rigidbody.isKinematic) 
                return;
            
            ResetIfUnderground();
            // Caps speed every frame; with maxSpeed 10, a velocity of 15 becomes 10 in the same
            // direction.
            rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity , maxSpeed);
        }

        private void ResetIfUnderground()
        {
            // If the container drops to y 0 or below, it is moved to one unit above
            // lootSpawnPoint.
            if (transform.position.y <= 0)
            {
                transform.position = lootSpawnPoint.transform.position + new Vector3(0, 1, 0);
            }
        }

        private void OnCollisionEnter(Collision other)
        {
            // Every collision stops the running settle coroutine and starts a new one, so physics
            // is frozen only after the latest contact has settled.
            collided = true;
            audioSource.Stop();
            audioSource.clip = MonoSingleton<SoundManager>.Instance.envClips[(int) SoundManager.EnvClipName.SPACESHIP_SMASHING_GROUND_0];
            audioSource.loop = false;
            audioSource.Play();
            rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity , maxSpeedAfterCollision);
            vitals.refreshSave();
            parachute.rbVeloActivate = true;            
            if (delayedCoroutine != null)
            {
                StopCoroutine(delayedCoroutine);
                delayedCoroutine = null;
            }
            delayedCoroutine = StartCoroutine(DelayedPhysicsDisable());
        }
        
        private IEnumerator DelayedPhysicsDisable()
        {
            // Waits one physics step so the capped velocity takes effect, then checks every two
            // seconds until the body has slowed down.
            yield return waitForFixedUpdate;
            while (rigidbody.velocity.magnitude > minVelocityToStopPhysics)
            {
                yield return waitForSeconds;
            }
            rigidbody.isKinematic = true;
            rigidbody.useGravity = false;
            // Unity allows a non-convex MeshCollider only on a kinematic body, so isKinematic is
            // set before convex is turned off.
            collider.convex = false;
            collided = true;
        }
    }
}
