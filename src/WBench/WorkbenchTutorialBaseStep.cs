/*
 * Base for tutorial step assets. Init stores the table, texts, notification, object and listener,
 * switches on the object's outline and shows the translated mission texts. Subclasses poll
 * CheckFinishCondition from UpdateStep and call OnStepFinished. That cleans up through Deinit and
 * then reports to the listener, so the next step can start.
 */
using cakeslice;
using UnityEngine;

namespace WBench
{
    public abstract class WorkbenchTutorialBaseStep : ScriptableObject {
        public IWTutorialStep listener;

        [SerializeField] private string stepDescription;
        [SerializeField] private KeyTranslation missionMessage;
        [SerializeField] private KeyTranslation missionMessage2;
        [HideInInspector] public GameObject tutorialObject;

        protected Outline tutorialObjectOutline;

        protected BaseTable controller;
        protected TMPro.TextMeshPro infoText;
        protected TMPro.TextMeshPro infoText2;
        protected NotificationWorkbench notification;
        /// <summary>
        /// The outline color saved in Init and restored in Deinit.
        /// </summary>
        protected int previousOutlineColor;

        public abstract bool CheckFinishCondition();

        public string StepDescription { get { return stepDescription; } }
        public KeyTranslation MissionMessage { get { return missionMessage; } }
        public KeyTranslation MissionMessage2 { get { return missionMessage2; } }

        public virtual void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            this.controller = controller;

            infoText = infoCanvas;
            infoText2 = infoCanvas2;
            this.notification = notification;
            this.tutorialObject = tutorialObject;
            this.listener = listener;
            tutorialObjectOutline = this.tutorialObject.GetComponent<Outline>();

            if (tutorialObjectOutline != null)
            {
                previousOutlineColor = tutorialObjectOutline.color;
                // Color 2 is used while the step is active; the original color is kept in
                // previousOutlineColor.
                tutorialObjectOutline.color = 2;
                tutorialObjectOutline.enabled = true;
            }

            infoText.gameObject.SetActive(true);

            infoText.text = Language.Get(missionMessage);
            infoText2.text = Language.Get(missionMessage2);
        }

        public virtual void UpdateStep() { }

        public virtual void OnStepFinished()
        {
            // Deinit runs before the listener call because the listener may Init the next step.
            // That step shows the same info text again and may save the same outline's color.
            // Reversing the order would hide that text and save color 2 as the original.
            Deinit();
            Debug.Log("Tutorial step finished :: " + stepDescription);
            // listener is still set here because Deinit does not clear it.
            listener.OnStepFinished(this);
        }

        public void Deinit() {
            if (infoText != null)
            {
                infoText.gameObject.SetActive(false);
            }
            controller = null;
            infoText = null;
            notification = null;
            tutorialObject = null;

            if (tutorialObjectOutline != null)
            {
                tutorialObjectOutline.enabled = false;
                tutorialObjectOutline.color = previousOutlineColor;
            }
        }
    }
}
