/*
 * Completes the OpenCapsuleDoor quest on the first toggle of the referenced door at which that
 * quest can end, and persists the door's open state. The state is saved under a key built from
 * this object's position. On load after buildings, the door is toggled through OnInteractLoad only
 * when the saved state differs from its current one.
 */
using Evlemex.OccupyMars.QuestSystem;
using System;
using System.Collections.Generic;
using UltimateSurvival.Building;
using UnityEngine;

public class OpenDoorMissionHandler : MonoBehaviour {
    [SerializeField]
    Door door;

    // Start is called before the first frame update
    void Start() {
        door.DoOnOpenClose.AddListener(CheckOpenCapsuleMission);
    }

    void CheckOpenCapsuleMission(UltimateSurvival.Building.Door door) {
        if (QuestController.Instance == null) return;

        // Until the quest can end, each door toggle is ignored and the listener stays attached;
        // once the quest completes, the handler unsubscribes so it runs only once.
        if (QuestController.Instance.CheckCanSetEnd("OpenCapsuleDoor")) {
            QuestController.Instance.QuestEnd("OpenCapsuleDoor");
            door.DoOnOpenClose.RemoveListener(CheckOpenCapsuleMission);
        }
    }

    private bool data;

    private void OnSave() {
        try {
            ES2.Save(door.IsOpen, "EnviroData?tag=SurvivalCapsuleDoor" + StandardCords.GetSaveString(transform.position));
        } catch(System.Exception ex){
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }


    private void OnLoad() {
        try {
            // A missing key leaves the door as it is, for example when nothing was saved yet.
            if (ES2.Exists("EnviroData?tag=SurvivalCapsuleDoor" + StandardCords.GetSaveString(transform.position))) {
                data = ES2.Load<bool>("EnviroData?tag=SurvivalCapsuleDoor" + StandardCords.GetSaveString(transform.position));

                if (data != door.IsOpen) {
                    door.OnInteractLoad(UltimateSurvival.GameController.LocalPlayer);
                }
            }
        } catch (System.Exception ex) {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    private void OnEnable() {
        DataManager.OnLoadDataAfter2xBuildings += OnLoad;
        DataManager.OnSaveData += OnSave;
    }

    private void OnDisable() {
        DataManager.OnLoadDataAfter2xBuildings -= OnLoad;
        DataManager.OnSaveData -= OnSave;
    }

    /// <summary>
    /// Removing the handlers again after OnDisable does nothing, because removing an absent
    /// delegate from a C# event is a no-op.
    /// </summary>
    void OnDestroy() {
        DataManager.OnLoadDataAfter2xBuildings -= OnLoad;
        DataManager.OnSaveData -= OnSave;
    }
}
