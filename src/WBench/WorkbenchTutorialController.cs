/*
 * Drives the workbench tutorial as a queue. Init copies every step asset and starts the first step
 * with the first tutorial object. UpdateTutorial then runs the current step each frame, pulses the
 * outline effect and places the info text, and each finished step reports back through
 * OnStepFinished. Steps and objects are consumed from the front in pairs. When no steps remain,
 * DeinitTutorial hides the tutorial UI, tells the table, disables the component and raises
 * onTutorialEnd.
 */
using System;
using System.Collections.Generic;
using cakeslice;
using UnityEngine;
using UnityEngine.Events;


namespace WBench
{
    public class WorkbenchTutorialController : MonoBehaviour, IWTutorialStep
    {
        /// <summary>
        /// Paired by index with tutorialObjects: each step is started with the object at the same
        /// position.
        /// </summary>
        [SerializeField] public List<WorkbenchTutorialBaseStep> tutorialSteps;
        [Space]
        [SerializeField] public List<GameObject> tutorialObjects;
        [Space]
        [SerializeField] private TMPro.TextMeshPro infoText;
        [SerializeField] private TMPro.TextMeshPro infoText2;
        [SerializeField] private GameObject infoTextObject;
        public Transform InfoTextStartArrows;
        [SerializeField] private NotificationWorkbench notification;
        [SerializeField] private LineRenderer tutorialLineRenderer;
        public TutorialArrows tutorialarrows;

        public List<WorkbenchTutorialBaseStep> TutorialSteps { get { return tutorialSteps; } }
        public List<GameObject> TutorialsObjects { get { return tutorialObjects; } }
        public TMPro.TextMeshPro InfoText { get { return infoText; } }
        public TMPro.TextMeshPro InfoText2 { get { return infoText2; } }
        public GameObject InfoTextObject { get { return infoTextObject; } }
        public NotificationWorkbench Notification { get { return notification; } }
        public LineRenderer TutorialLineRenderer { get { return tutorialLineRenderer; } }
        public bool IsHoldLastStep { get { return isHoldLastStep; } }
        private BaseTable controller;

        public List<WorkbenchTutorialBaseStep> stepsToMake;
        public WorkbenchTutorialBaseStep currentStep;

        private OutlineEffect outlineController;
        private Animator infoTextAnimator;

        /// <summary>
        /// Added to the info text object's local position after it has been placed in front of the
        /// camera.
        /// </summary>
        public Vector3 textobjoffset;
        public EndTutorialEvent onTutorialEnd;
        [SerializeField] private bool isHoldLastStep;

        [Serializable]
        public class EndTutorialEvent : UnityEvent { }

        public void Init(BaseTable controller)
        {
            stepsToMake = new List<WorkbenchTutorialBaseStep>();
            foreach (var step in tutorialSteps)
            {
                // Copies keep the state each step sets at runtime off the shared assets. The list
                // needs at least one entry, since stepsToMake[0] is read next.
                stepsToMake.Add(Instantiate(step));
            }
            currentStep = stepsToMake[0];

            tutorialLineRenderer.gameObject.SetActive(true);
            this.controller = controller;
            // A step may finish inside its own Init; OnStepFinished then runs before the rest of
            // this method does.
            currentStep.Init(controller, infoText, infoText2, notification, tutorialObjects[0], this);

            outlineController = controller.cam.GetComponent<OutlineEffect>();

            tutorialLineRenderer.positionCount = 2;

            infoTextAnimator = infoText.GetComponent<Animator>();

            infoTextObject.SetActive(true);
        }

        public void UpdateTutorial()
        {
            if (currentStep != null && outlineController != null)
            {
                currentStep.UpdateStep();
                // (sin(2t)+1)/2 lies between 0 and 1, so the intensity swings between 0.5 and 1.5
                // every π seconds; t = 0 gives 1.0 and t = π/4 gives 1.5.
                outlineController.lineIntensity = (Mathf.Sin(Time.time * 2.0f) + 1.0f) / 2.0f + 0.5f;
                UpdateLineRendererPosition();
            }
        }

        public void UpdateLineRendererPosition()
        {
            Vector3 sourcePos = controller.cam.transform.position;
            Vector3 changedPos;
            Quaternion rotation;
            
            // A unit vector from the followed cube to the camera; stepping back along it by 0.34
            // puts the text 0.34 units from the camera, toward the cube.
            Vector3 normal = controller.cam.transform.position - controller.cubeToFollow.transform.position;
            normal = normal.normalized;
            changedPos = sourcePos - normal.normalized * 0.34f;
            
            // Deinit clears the step's object, so placement and arrows are skipped then, while the
            // rotation below still applies.
            if (currentStep.tutorialObject != null)
            {
                InfoTextObject.transform.position = changedPos;
                infoTextObject.transform.localPosition += textobjoffset;
                tutorialarrows.SetupArrows(InfoTextStartArrows, currentStep.tutorialObject.transform);
            }
            rotation = Quaternion.LookRotation(infoTextObject.transform.position - controller.cam.transform.position);
            infoTextObject.transform.rotation = rotation;
        }

        [ContextMenu("End Tutorial")]
        public void DeinitTutorial()
        {
            outlineController.lineIntensity = 0.5f;
            tutorialLineRenderer.gameObject.SetActive(false);
            infoText.gameObject.SetActive(false);
            controller.OnTutorialFinished();
            infoTextObject.SetActive(false);
            // Disabling the component also triggers OnDisable, which hides the line renderer.
            this.enabled = false;
            onTutorialEnd.Invoke();
        }

        private void OnDisable()
        {
            tutorialLineRenderer.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            tutorialLineRenderer.gameObject.SetActive(true);
        }

        public void OnStepFinished(WorkbenchTutorialBaseStep step)
        {
            // With steps A, B, C and objects X, Y, Z, finishing A starts B with Y and leaves the
            // lists as B, C and Y, Z.
            stepsToMake.Remove(step);
            if (stepsToMake.Count > 0)
            {
                currentStep = stepsToMake[0];
                // Dropping the front object keeps it aligned with the step list; this relies on
                // the finished step being the front one.
                tutorialObjects.RemoveAt(0);
                currentStep.Init(controller, infoText, infoText2, notification, tutorialObjects[0], this);
                if (infoTextAnimator != null)
                {
                    // Pulses the info text to mark the start of the new step.
                    infoTextAnimator.SetTrigger("Pulse");
                }
            }
            else
            {
                DeinitTutorial();
            }
        }
    }
}
