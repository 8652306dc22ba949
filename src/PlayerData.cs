/*
 * Keeps the player's saved position, explored-chunk list and chunk music in step with game events.
 * Start hooks SAVE and LOAD to DataManager and, when loading or starting a new game, freezes the
 * controller, mouse look and input; in FreePlay or when loading, OnLoadFinish calls StartGame to
 * restore them. A one-minute timer event raycasts for terrain and moves the player onto it when
 * they are buried, storing the hit. CheckCurrentChunk, on a separate timer event, reads that hit
 * to pick chunk music and record newly explored chunks in ES2. OnDestroy removes every
 * subscription Start added.
 */
using System;
using System.Collections.Generic;
using EasyBuildSystem.Features.Scripts.Core.Base.Builder;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Random = UnityEngine.Random;
using Evlemex.OccupyMars.Utils.Keys;

public class PlayerData : MonoBehaviour
{
    /// <summary>
    /// How far in world units the ground may sit above the player before a teleport; with 1, ground
    /// 3 units above triggers it and ground 0.5 above does not.
    /// </summary>
    [SerializeField] private int offsetToTeleportPlayer = 1;
    /// <summary>
    /// Names of ground colliders the player has stood over, each added once and saved to ES2 under
    /// the ExploredChunks tag; Start replaces it with the saved list when one exists.
    /// </summary>
    public List<string> chunks = new List<string>();
    [SerializeField] private ChunksMusicPlayer chunksMusic;
    [SerializeField] private CapsuleCollider[] clothColliders;

    public PlayerInputHandler PlayerInputHandler { get; private set; }
    public CharacterController CharacterController { get; private set; }
    public CapsuleCollider[] ClothColliders => clothColliders;

    /// <summary>
    /// Static, so one value is shared by every PlayerData; LOAD lifts it to 0.25 when it is zero or
    /// less.
    /// </summary>
    private static float startHeight;
    public bool SaveOnQuit = false;
    private ChunkMusicPlayer lastChunkMusic;
    /// <summary>
    /// Last ground hit from TeleportPlayerAboveGroundIfNeeded; CheckCurrentChunk reads it, so chunk
    /// detection only sees the result of the latest timed raycast.
    /// </summary>
    private RaycastHit hit;
    /// <summary>
    /// Set by each ground check; CheckCurrentChunk skips music and exploration while it is false.
    /// </summary>
    private bool isPlayerHigherThanGround;
    private const string ICE_CHUNK_NAME = "8,3";
    private const int Y_OFFSET = 1000;

    private void Awake()
    {
        CharacterController = GetComponent<CharacterController>();
        PlayerInputHandler = GetComponent<PlayerInputHandler>();
    }

    private void Start()
    {
        DataManager.OnSaveData += SAVE;
        DataManager.OnLoadData += LOAD;
        // Both loading and new games freeze control here; StartGame is hooked to undo it only in
        // FreePlay or when loading.
        if (DataManager.isLoadData || DataManager.createNewGame)
        {
            CharacterController.enabled = false;
            GetComponentInChildren<MouseLook>().enabled = false;
            PlayerInputHandler.enabled = false;

            if (DataManager.Instance.GetMode() == GameMode.FreePlay || DataManager.isLoadData)
            {
                DataManager.OnLoadFinish += StartGame;
            }
        }

        MainTimeControler.after10MinuteUpdateEvent += CheckCurrentChunk;
        MainTimeControler.OneMinuteUpdateEvent += TeleportPlayerAboveGroundIfNeeded;

        if (ES2.Exists("GameData?tag=ExploredChunks"))
        {
            chunks = ES2.LoadList<string>("GameData?tag=ExploredChunks");
        }
    }

    private void OnDestroy()
    {
        DataManager.OnSaveData -= SAVE;
        DataManager.OnLoadData -= LOAD;
        // Removing a handler that was never added does nothing, so StartGame can be removed
        // whether or not Start subscribed it.
        DataManager.OnLoadFinish -= StartGame;
        MainTimeControler.after10MinuteUpdateEvent -= CheckCurrentChunk;
        MainTimeControler.OneMinuteUpdateEvent -= TeleportPlayerAboveGroundIfNeeded;
    }

    private void OnApplicationQuit()
    {
        if (SaveOnQuit)
        {
            SAVE();
        }
    }

    private void TeleportPlayerAboveGroundIfNeeded()
    {
        if (!GameControllerSecond.Instance.MapMagicObject)
            return;
        
        // While a load is in progress the check is skipped, leaving positioning to LOAD.
        if (DataManager.isLoadData)
        {
            return;
        }

        // Only the MapMagic terrain layer counts as ground in both raycasts.
        int detectionLayer = (1 << Values.LayerValue.MAPMAGIC);
        Vector3 playerPosition = transform.position;

        // Ground below the player means they are above the terrain, so the hit is kept and no
        // teleport happens.
        if (Physics.Raycast(playerPosition, Vector3.down, out hit, Mathf.Infinity, detectionLayer))
        {
            isPlayerHigherThanGround = true;
            return;
        }
        // The player is under the terrain, so cast again straight down from y 1000 at the same x
        // and z to find the surface above them; no hit means no terrain there and nothing changes.
        if (!Physics.Raycast(new Vector3(playerPosition.x, 1000, playerPosition.z), Vector3.down, out hit, Mathf.Infinity, detectionLayer))
        {
            return;
        }

        // Example: player at y 5, ground at y 8, offset 1 gives 3 > 1, so the player is moved;
        // ground at y 5.5 gives 0.5 and the player stays put but counts as above ground.
        if ((hit.point.y - transform.position.y) > offsetToTeleportPlayer)
        {
            isPlayerHigherThanGround = false;
            Debug.Log($"Player is at {playerPosition.y} y, ground found at {hit.point.y} y. Teleporting.");
            TeleportPlayer(hit);
            return;
        }

        isPlayerHigherThanGround = true;
    }

    private void TeleportPlayer(RaycastHit hitToResolve)
    {
        // Disabling the CharacterController first lets the position change take effect; StartGame
        // turns control back on afterwards.
        SleepPlayer();
        GameControllerSecond.CCDriven.m_CurrentVelocity = Vector3.zero;
        // The target y is the hit height plus the MapMagic object's y position.
        GameController.LocalPlayer.transform.position = new Vector3(hitToResolve.point.x, hitToResolve.point.y + GameControllerSecond.Instance.MapMagicObject.transform.position.y, hitToResolve.point.z);
        isPlayerHigherThanGround = true;
        StartGame();
    }

    /// <summary>
    /// Matches the stored hit's parent name against each chunk music player's ChunkCoordinates as a
    /// suffix and stops at the first match. When the matched chunk differs from the last one, the
    /// previous chunk's music is ended before the new one plays as priority music.
    /// </summary>
    private void CheckCurrentChunk()
    {
        if (hit.collider == null)
        {
            return;
        }

        if (!isPlayerHigherThanGround)
        {
            return;
        }

        try
        {
            foreach (var chunkMusicPlayer in chunksMusic.ChunkMusicPlayers)
            {
                if (hit.collider.transform.parent.name.EndsWith(chunkMusicPlayer.ChunkCoordinates))
                {
                    if (lastChunkMusic != chunkMusicPlayer && lastChunkMusic != null)
                    {
                        lastChunkMusic.MusicFinished();
                    }

                    lastChunkMusic = chunkMusicPlayer;
                    
                    SoundManager.Instance.PlayPriorityMusic(SoundManager.Instance.musicAudio, SoundManager.Instance.musicClips, lastChunkMusic);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }

        // New collider names are appended and the whole list is saved at once, so each name is
        // stored only once.
        if (!chunks.Exists(s => s == hit.collider.name))
        {
            chunks.Add(hit.collider.name);
            ES2.Save(chunks, "GameData?tag=ExploredChunks");
        }
    }

    [ContextMenu("save player position")]
    void SAVE()
    {
        try
        {
            ES2.Save(transform.position, "GameData?tag=PlayerPosition");
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    [ContextMenu("Load player position")]
    void LOAD()
    {
        try
        {
            GetComponentInChildren<MouseLook>().enabled = false;
            if (ES2.Exists("GameData?tag=PlayerPosition"))
            {
                // Example: a saved y of 10 with startHeight 0 loads at y 10.25, slightly above the
                // saved spot.
                if (startHeight <= 0)
                {
                    startHeight = 0.25f;
                }

                Vector3 load = ES2.Load<Vector3>("GameData?tag=PlayerPosition");
                transform.position = new Vector3(load.x, load.y + startHeight, load.z);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    public void StartGame()
    {
        try
        {
            // The controller stays off in a vehicle or while still loading, but mouse look and
            // input are turned on in every case.
            if (GameControllerSecond.Instance
                && GameControllerSecond.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle
                && !DataManager.isLoadData)
            {
                CharacterController.enabled = true;
            }

            ChangeMouseInput(true);
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Counterpart to StartGame: turns off the controller, mouse look and input that StartGame
    /// turns back on.
    /// </summary>
    public void SleepPlayer()
    {
        Debug.Log("Gravity for player was disabled");
        CharacterController.enabled = false;
        ChangeMouseInput(false);
    }

    public void ChangeMouseInput(bool enable)
    {
        MouseLook.Instance.enabled = enable;
        PlayerInputHandler.enabled = enable;
    }
}
