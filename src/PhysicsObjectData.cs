/*
 * Saves and restores a physics object's position and rotation through DataManager's new-game,
 * save, load and load-finished events. Each instance keys its save entries by its name plus its
 * starting position, so same-named objects at different spots keep separate entries. While a load
 * or new game is under way the rigidbody is kept kinematic, and StartGame releases it once loading
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class PhysicsObjectData : MonoBehaviour
{
    [Tooltip("Wysokość od ziemi na jakiej obiekt zostanie ustawiony")]
    public float SpawnOffset;

    string id;

    void Start()
    {
        // The key is built from the position at Start, before any load moves the object, so it
        // matches between sessions only while the scene places the object at the same spot.
        id = name + " " + StandardCords.GetSaveString(transform.position);
        DataManager.OnNewGame += NewGame;
        DataManager.OnSaveData += SaveGame;
        DataManager.OnLoadData += LoadGame;
        DataManager.OnLoadFinish += StartGame;

        if(DataManager.isLoadData || DataManager.createNewGame)
        {
            GetComponent<Rigidbody>().isKinematic = true;
        }
    }

    private void NewGame()
    {
        // Snaps the object onto the terrain below, lifted by SpawnOffset, then saves it at once so
        // a later load finds both entries.
        transform.SnapToTerrainOnlyDown(100, out RaycastHit hit, new Vector3(0, SpawnOffset, 0));
        ES2.Save(new CordsES2(StandardCords.GetCordsPosition(transform.position)), "EnviroData?tag=Position " + id);
        ES2.Save(transform.rotation, "EnviroData?tag=Rotation " + id);
    }

    private void LoadGame()
    {
        try
        {
            Vector3 pos = StandardCords.GetRelativePosition(ES2.Load<CordsES2>("EnviroData?tag=Position " + id));
            // Places the object 0.25 units above its saved height before physics is released.
            transform.position = new Vector3(pos.x, pos.y + 0.25f, pos.z);

            Quaternion rot = ES2.Load<Quaternion>("EnviroData?tag=Rotation " + id);
            transform.rotation = rot;
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    private void SaveGame()
    {
        try
        {
            ES2.Save(new CordsES2(StandardCords.GetCordsPosition(transform.position)), "EnviroData?tag=Position " + id);
            ES2.Save(transform.rotation, "EnviroData?tag=Rotation " + id);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    private void StartGame()
    {
        try
        {
            GetComponent<Rigidbody>().isKinematic = false;
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// The events are static, so unsubscribing here stops them from calling into a destroyed
    /// object.
    /// </summary>
    private void OnDestroy()
    {
        DataManager.OnNewGame -= NewGame;
        DataManager.OnSaveData -= SaveGame;
        DataManager.OnLoadData -= LoadGame;
        DataManager.OnLoadFinish -= StartGame;
    }
}
