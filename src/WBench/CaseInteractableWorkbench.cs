/*
 * Opens and closes a hinged case by animating its local X rotation between its starting angle and
 * 90 degrees over one second. Interact starts a swing only when none is running. Update then eases
 * the angle with Mathfx.Sinerp and flips isOpen when the swing ends.
 */
using UnityEngine;

namespace WBench
{
    public class CaseInteractableWorkbench : BaseInteractableWorkbench
    {        
        public bool isOpen;
        bool processRotate;
        private float startRot, targetRot , startTime;
        /// <summary>
        /// Swing length in seconds; it divides elapsed time in Update, so it must stay non-zero.
        /// </summary>
        private float duration = 1f;

        public override void Start()
        {
            base.Start();
            isOpen = false;
            startRot = transform.rotation.eulerAngles.x;
            targetRot = 90f;
        }

        public void Update()
        {
            if(processRotate && !isOpen)
            {
                // Normalised progress: 0.5 s into a 1 s swing gives 0.5, and the swing stops on
                // the first frame where this reaches 1.
                float time = (Time.time - startTime) / duration;
                transform.localRotation = Quaternion.Euler(Mathfx.Sinerp(startRot, targetRot, time), 0f, 0f);

                if(time >= 1f)
                {
                    processRotate = false;
                    isOpen = true;
                }
            }
            else if(processRotate && isOpen)
            {
                // Closing runs the same ease in reverse, from 90 degrees back to the start angle.
                float time = (Time.time - startTime) / duration;
                transform.localRotation = Quaternion.Euler(Mathfx.Sinerp(targetRot, startRot, time), 0f, 0f);

                if (time >= 1f)
                {
                    processRotate = false;
                    isOpen = false;
                }
            }
        }

        public override void Interact(BaseTable controller)
        {
            if(processRotate)
            {
                return;
            }

            // Passing the current isOpen keeps the state as is; Update picks the opening or
            // closing branch from it and inverts it when the swing ends.
            ManageCaseState(isOpen);                     
        }

        public void ManageCaseState(bool value)
        {
            isOpen = value;                       
            processRotate = true;           
            startTime = Time.time;
        }
    }
}
