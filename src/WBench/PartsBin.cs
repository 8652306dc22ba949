/*
 * Workbench interactable that overrides both raycast hover hooks and PutPartInBin with empty
 * bodies.
 */
using DG.Tweening;
using WBench;
using UnityEngine;

namespace WBench
{
    public class PartsBin : BaseInteractableWorkbench
    {
        public override void OnRaycastHit()
        {
        }

        public override void OnRaycastExit()
        {
        }

        public void PutPartInBin (VariantPart part)
        {

        }
    }
}
