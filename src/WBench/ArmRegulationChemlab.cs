/*
 * Moves a burner arm along its local z axis after the player interacts, until E is released. Each
 * frame the arm steps 0.005 units: down in z when it shows above the screen's vertical center, up
 * when below, not at all inside a small dead zone, and always clamped to 0.282–0.475.
 * PhialBurnerChemlab turns this z into a temperature using GetMinZ and GetMaxZ.
 */
using UnityEngine;
using UltimateSurvival;
using DG.Tweening;

namespace WBench
{
    public class ArmRegulationChemlab : BaseInteractableWorkbench
    {
        ChemlabTable currentController => controller as ChemlabTable;
        float maxZ = 0.475f;
        float minZ = 0.282f;
        bool duringProcess;
        public override void Interact(BaseTable controller)
        {
            if(canInteract == false) { return; }
            base.Interact(controller);
            duringProcess = true;
        }
        private void Update()
        {
            if (duringProcess == false) return;
            if(Input.GetKeyUp(KeyCode.E))
            {
                duringProcess = false;
            }
            float screenRaycast = currentController.cam.WorldToScreenPoint(transform.position).y - Screen.height / 2;
            // The dead zone is 4% of half the screen height, which is about 21.6 pixels at a
            // height of 1080. The half uses integer division.
            if(Mathf.Abs(screenRaycast) < Screen.height/2 *0.04f)
            {
                return; 
            }
            // Only the sign of the offset is kept, so the arm moves at a constant 0.005 per frame
            // whatever its distance from the center.
            float finalY = screenRaycast / Mathf.Abs(screenRaycast) * (-0.005f);
            Vector3 v = transform.localPosition;
            v.z = Mathf.Clamp(finalY + v.z, minZ, maxZ);
            transform.localPosition = v;
        }
        
        public float GetMinZ() { return minZ; }
        public float GetMaxZ() { return maxZ; }

        public override void OnRaycastHit()
        {
            base.OnRaycastHit();            
        }

        public override void OnRaycastExit()
        {
            base.OnRaycastExit();
        }
    }
}
