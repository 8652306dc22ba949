/*
 * Workbench interactable that hands its interactions to a serialized CaseCoverWorkbench, and whose
 * Init passes the CaseWorkbench controller on to that cover.
 */
using UnityEngine;

namespace WBench
{
    public class CoverInteractableWorkbench : BaseInteractableWorkbench
    {
        [SerializeField] private CaseCoverWorkbench caseCover;
        public CaseCoverWorkbench CaseCover { get => caseCover; }

        public void Init(CaseWorkbench controller)
        {
            caseCover.Init(controller);
        }

        public override void Start()
        {
            base.Start();            
        }

        public override void Interact(BaseTable controller)
        {
            base.Interact(controller);
            // caseCover must be assigned in the Inspector for this and Init to work.
            caseCover.OnInteraction();            
        }
    }
}
