/*
 * Tutorial step that waits for the player to use the monitor on a container held by the shredder's
 * gantry grabber. Each update keeps the shredder doors closed and, until a container appears,
 * searches the grabber's children for one. Once found, it subscribes to that container monitor's
 * interact event and makes the monitor a mission target. The flag set by that event ends the step,
 * which can then schedule a return to the main menu.
 */
using UnityEngine;
using PackageDecryptor;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;

[CreateAssetMenuAttribute(fileName = "InteractWithContainerStep", menuName = "NewTutorials/Shredder/InteractWithContainerStep", order = 9)]
public class InteractWithContainerStep : TutorialBaseStep {
    [SerializeField]
    private bool loadMainMenuAfterTask;
    [SerializeField]
    private float delayTimeAfterTask;
    [SerializeField]
    private string tipName;
    private BigShredder shredder;
    private GameObject container;
    private Monitor2 monitor;
    private bool isContainerInitialized;
    private bool isInteracting;

    public override void Init(GameObject tutorialObject, NewTutorialController listener) {        
        shredder = FindObjectOfType<BigShredder>();
        isContainerInitialized = false;
        isInteracting = false;
        if (tipName != "") {
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName);
        }
        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
        // Drops the tutorial object as a transform target; the container's monitor is added as the
        // target later in UpdateStep.
        TargetManager.RemoveTransformTarget(tutorialObject.transform);
    }

    private GameObject FindContainer() {
        SemiTrailerData container = shredder.GetComponent<TrailerChanger>().gantryGrabber.GetComponentInChildren<SemiTrailerData>();
        // Returns null when the grabber holds nothing or holds a semi-trailer whose type is not
        // Container.
        if (container && container.semiTrailerType == Trailer.SemiTruckType.Container) {
            return container.gameObject;
        }
        return null;
    }

    public void SetIsInteracting() {
        isInteracting = true;
    }

    public override void UpdateStep() {
        base.UpdateStep();
        if (!isContainerInitialized) {
            container = FindContainer();
        }
        shredder.CloseShredderDoors();
        // The flag makes the subscription and targeting run once, even though the container stays
        // found on later frames.
        if (!isContainerInitialized && container) {
            isContainerInitialized = true;
            monitor = container.GetComponentInChildren<Monitor2>();
            monitor.DoOnInteract.AddListener(SetIsInteracting);
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(monitor.gameObject.transform, TargetType.Mission);
        }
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
        TargetManager.RemoveTransformTarget(monitor.gameObject.transform);
        base.OnStepFinished();
        if (loadMainMenuAfterTask) {
            // A ScriptableObject cannot start coroutines itself, so the LoadMainMenu coroutine,
            // given delayTimeAfterTask, is run on the DataManager instance.
            DataManager.Instance.StartCoroutine(MonoSingleton<TutorialHelper>.Instance.LoadMainMenu(delayTimeAfterTask));
        }                
    }
}
