/*
 * Tutorial step that waits for the player to interact with the shredder's monitor. Init clears the
 * recipe inventory and finds the monitor and queue elements, either under a BigShredder in the
 * scene or, if none exists, under the tutorial object. It can stock the shredder with resources
 * and disables each queue element's cancel button. The monitor's interact event sets the flag that
 * ends the step, and an optional tip is shown on finishing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvival.GUISystem;

[CreateAssetMenuAttribute(fileName = "InteractWithShredderStep", menuName = "NewTutorials/Shredder/InteractWithShredderStep", order = 9)]
public class InteractWithShredderStep : TutorialBaseStep {
    [SerializeField]
    private bool setResources;
    [SerializeField]
    private float resourcesAmount;
    private List<QueueElement> queueElements = new List<QueueElement>();
    [SerializeField]
    private string tipName;
    private BigShredder shredder;
    private Monitor2 monitor;
    private bool isInteracting;

    public override void Init(GameObject tutorialObject, NewTutorialController listener) {
        MonoSingleton<InventoryController>.Instance.recipeInventory.Clear();
        shredder = FindObjectOfType<BigShredder>();
        if (shredder) {
            monitor = shredder.GetComponentInChildren<Monitor2>();
            // Passing true includes inactive queue elements, so hidden ones also get their cancel
            // button disabled.
            queueElements = new List<QueueElement>(shredder.GetComponentsInChildren<QueueElement>(true));
        } else {
            monitor = tutorialObject.GetComponent<Monitor2>();
            queueElements = new List<QueueElement>(tutorialObject.GetComponentsInChildren<QueueElement>(true));
        }
        if (setResources) {
            SetResourcesForShredder();
        }
        monitor.DoOnInteract.AddListener(SetIsInteracting);
        if (queueElements.Count > 0) {
            foreach (QueueElement queueElement in queueElements) {
                queueElement.m_CancelButton.interactable = false;
            }
        }
        isInteracting = false;
        // The object handed to base.Init is the shredder's printer panel when a shredder exists,
        // otherwise the monitor's own object.
        if (shredder != null) {
            tutorialObject = shredder.shredderPrinterPanel.gameObject;
        } else {
            tutorialObject = monitor.gameObject;                
        }
        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
    }

    private void SetResourcesForShredder() {
        // The same resourcesAmount goes to each of three resources; for example 50 gives 50 iron,
        // 50 calcium and 50 aluminium.
        shredder.AddResources(RockResources.Iron, resourcesAmount);
        shredder.AddResources(RockResources.Calcium, resourcesAmount);
        shredder.AddResources(RockResources.Aluminium, resourcesAmount);
    }

    public void SetIsInteracting() {
        isInteracting = true;
    }

    public override void UpdateStep() {
        base.UpdateStep();
        if (CheckFinishCondition()) {
            OnStepFinished();
        }    
    }

    public override bool CheckFinishCondition() {
        if (isInteracting) {
            return true;
        } else {
            return false;
        }            
    }

    public override void OnStepFinished() {
        if (tipName != "") {
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName);
        }
        base.OnStepFinished();
    }
}
