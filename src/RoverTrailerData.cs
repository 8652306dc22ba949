/*
 * Keeps the trailer's pose in the save through DataManager events: NewGame snaps the trailer to
 * the ground and writes its position and rotation, SaveGame writes them, and LoadGame reads them
 * back under the same two keys. During a load or new game the rigidbody stays kinematic until
 * OnLoadFinish runs StartGame, and failures in load, save and start are only logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UltimateSurvival;

public class RoverTrailerData : MonoBehaviour
{
    [SerializeField]
    private float snapOffset = 0.25f;

    void Start(){
        DataManager.OnNewGame += new DataManager.OnDataManagerEvent(this.NewGame);
        DataManager.OnSaveData += new DataManager.OnDataManagerEvent(this.SaveGame);
        DataManager.OnLoadData += new DataManager.OnDataManagerEvent(this.LoadGame);
        DataManager.OnLoadFinish += new DataManager.OnDataManagerEvent(this.StartGame);
        

        // This freezes physics while the pose is restored, and only StartGame, on OnLoadFinish,
        // clears the flag.
        if(DataManager.isLoadData || DataManager.createNewGame){
            this.GetComponent<Rigidbody>().isKinematic = true;
        }
    }

    void OnDestroy(){
        // A new delegate for the same method on this instance compares equal, so this removes the
        // subscription made in Start.
        DataManager.OnNewGame -= new DataManager.OnDataManagerEvent(this.NewGame);
        DataManager.OnSaveData -= new DataManager.OnDataManagerEvent(this.SaveGame);
        DataManager.OnLoadData -= new DataManager.OnDataManagerEvent(this.LoadGame);
        DataManager.OnLoadFinish -= new DataManager.OnDataManagerEvent(this.StartGame);
    }

    [ContextMenu("Snap")]
    private void NewGame(){
        this.transform.SnapToTerrainOnlyDown(100, out RaycastHit hit, new Vector3(0, snapOffset, 0));
       // The pose is saved only after snapping, so the stored position includes the snapOffset
       // lift.
       ES2.Save(new CordsES2(StandardCords.GetCordsPosition(this.transform.position)), "GameData?tag=RoverTrailerPosition");
        ES2.Save(this.transform.rotation, "GameData?tag=RoverTrailerRotation");
    }

    private void LoadGame(){
        try{
            Vector3 savePosition = StandardCords.GetRelativePosition(ES2.Load<CordsES2>("GameData?tag=RoverTrailerPosition"));
            // This raises the loaded y by a fixed 0.25 units, independent of snapOffset.
            this.transform.position = new Vector3(savePosition.x, savePosition.y + 0.25f, savePosition.z);
            Quaternion saveRotation = ES2.Load<Quaternion>("GameData?tag=RoverTrailerRotation");
            this.transform.rotation = saveRotation;
        }catch(Exception e){
            UnityEngine.Debug.LogError("Exception caught: " + e.Message);
            UnityEngine.Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    private void SaveGame(){
        try{
            ES2.Save(new CordsES2(StandardCords.GetCordsPosition(this.transform.position)), "GameData?tag=RoverTrailerPosition");
            ES2.Save(this.transform.rotation, "GameData?tag=RoverTrailerRotation");
        }catch(Exception e){
            UnityEngine.Debug.LogError("Exception caught: " + e.Message);
            UnityEngine.Debug.LogError("Stack Trace: " + e.StackTrace);
            
        }
    }
    
    private void StartGame(){
        try{
            this.GetComponent<Rigidbody>().isKinematic = false;
        } catch (Exception e){
            UnityEngine.Debug.LogError("Exception caught: " + e.Message);
            
            UnityEngine.Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

}
